/*
 * A tab on a crafting station. Interacting with it asks the parent CraftingStation to switch to
 * this tab's index through RpcChangeAction.
 */
using UnityEngine;

public class CraftingStationTab : SubInteractable, IInteractable
{
    [HideInInspector] public int index;
    public TriggeredAction SetAction;

    void Start()
    {
        // Adds a disabled Outline if one is missing, so the highlight can be switched on later.
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }

    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        GetComponentInParent<CraftingStation>().RpcChangeAction(index);
        return null;
    }

    public GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        return null;
    }
}

/*
 * Forwards a click to its inspector-configured TriggerEvent, passing event data whose
 * selectedObject is the parent CargoLift's GameObject, so listeners receive the lift that owns the
 * button. Releasing does nothing, and Start registers the button for outline highlighting.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using static UnityEngine.EventSystems.EventTrigger;

public class CargoButton : SubInteractable, IInteractable
{
    public TriggerEvent TriggeredFunctions;

    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        BaseEventData data = new BaseEventData(EventSystem.current);
        data.selectedObject = GetComponentInParent<CargoLift>().gameObject;

        TriggeredFunctions.Invoke(data);

        return null;
    }

    public GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        return null;
    }

    void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(this.gameObject);
    }
}

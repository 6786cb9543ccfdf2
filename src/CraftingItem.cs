/*
 * Base for networked objects that players can pick up, drop and click on. Start moves every child,
 * inactive ones too, onto the "Interactable" layer. Interact has two paths. With an empty hand,
 * the caller holds this object. With an Item in hand that differs from the Item this object
 * belongs to, the caller's ItemCrafting merges the two. Hold and Drop pass the player to the event
 * actions. Drop also sends a command, so handlers on the server receive OnDroppedServerCallback
 * with this object's identity.
 */
using System;
using Mirror;
using UnityEngine;

public class CraftingItem : NetworkBehaviour, IInteractable, IHoldable
{
    public Action<PlayerControl> OnHold;
    public Action<PlayerControl> OnDropped;
    public Action<PlayerControl, NetworkIdentity> OnDroppedServerCallback;

    public virtual void Start()
    {
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            t.gameObject.layer = LayerMask.NameToLayer("Interactable");
        }
    }

    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        // An empty hand is either a null array or a null first slot; in both cases the object is
        // picked up and returned as the new hold object.
        if (parameters == null || parameters[0] == null)
        {
            caller.GetComponent<PlayerControl>().HoldGameObject(gameObject);
            return gameObject;
        }

        Item held = parameters[0].GetComponent<Item>();
        // Resolves to the Item this object belongs to, so clicking any child part connects to the
        // whole item.
        Item target = GetComponentInParent<Item>();

        // Merging an item into itself is refused, so clicking your own held item returns null.
        if (held && target && held != target)
        {
            return caller.GetComponent<ItemCrafting>().ConnectItems(caller.GetComponent<PlayerControl>(), held, target, clickPoint);
        }

        return null;
    }

    public GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        return null;
    }

    public void Hold(GameObject holder)
    {
        OnHold?.Invoke(holder.GetComponent<PlayerControl>());
    }

    public void Drop(GameObject holder)
    {
        OnDropped?.Invoke(holder.GetComponent<PlayerControl>());
        // Local listeners fire first on this client; the command then repeats the notice on the
        // server.
        CmdDropped(holder.GetComponent<NetworkIdentity>());
    }

    [Command]
    void CmdDropped(NetworkIdentity holder)
    {
        // Runs on the server, where the holder's identity is turned back into its PlayerControl.
        OnDroppedServerCallback?.Invoke(holder.GetComponent<PlayerControl>(), netIdentity);
    }
}

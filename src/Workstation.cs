/*
 * Base for networked interactable stations. Start registers the outline highlight, and Interact
 * and UnInteract return null until a subclass overrides them. The TargetRpc helpers run on a
 * single client's connection to change what that player holds or to play short trail effects.
 */
using Mirror;
using UnityEngine;


public class Workstation : NetworkBehaviour, IInteractable
{
    /// <summary>
    /// Set by SetUser from the user's NetworkIdentity; stays null if that object has none.
    /// </summary>
    protected NetworkIdentity currentUser;

    // Start is called before the first frame update
    public virtual void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }

    // Update is called once per frame
    public virtual void Update()
    {
    }

    public virtual GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = new Vector3())
    {
        return null;
    }

    public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = new Vector3())
    {
        return null;
    }

    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
    }

    public void SetUser(GameObject user) {
        currentUser = user.GetComponent<NetworkIdentity>();
    }

    [TargetRpc]
    public void HoldGameObject(NetworkConnection caller, NetworkIdentity gameObjectIdentity) {
        caller.identity.GetComponent<PlayerControl>().HoldGameObject(gameObjectIdentity.gameObject);
    }

    [TargetRpc]
    public void DropHoldObject(NetworkConnection caller, NetworkIdentity gameObjectIdentity)
    {
        // Throws the player's current hold object with an argument of 0.
        caller.identity.GetComponent<PlayerControl>().ThrowHoldObject(0);
    }

    [TargetRpc]
    public void DestroyHoldObject(NetworkConnection caller)
    {
        caller.identity.GetComponent<PlayerControl>().DestroyHoldObject();
    }

    [TargetRpc]
    public void DestroyObject(NetworkConnection caller)
    {
        caller.identity.GetComponent<PlayerControl>().DestroyHoldObject();
    }

    [TargetRpc]
    public void PlayAnimation(NetworkConnection caller, NetworkIdentity stationIdentity) {
        caller.identity.GetComponent<PlayerControl>().PlayAnimation(stationIdentity);
    }

    [TargetRpc]
    public void PlaceVFX(NetworkConnection caller, NetworkIdentity player, Vector3 targetPoint) {
        // Spawns at the player's hold point and aims the child named Trail at the target; the
        // effect is destroyed after one second.
        GameObject vfx = VFXManager.instance.SpawnVFX("Throw VFX", player.GetComponent<PlayerControl>().targetHoldTransform.position, 0, 0);
        vfx.transform.Find("Trail").LookAt(targetPoint);
        Destroy(vfx, 1f);
    }

    [TargetRpc]
    public void PickupVFX(NetworkConnection caller, Vector3 startPoint, NetworkIdentity player) {
        // Reverse of PlaceVFX: the trail starts at startPoint and is aimed at the player's hold
        // transform.
        GameObject vfx = VFXManager.instance.SpawnVFX("Pickup VFX", startPoint, 0, 0);
        vfx.transform.Find("Trail").LookAt(player.GetComponent<PlayerControl>().targetHoldTransform);
        Destroy(vfx, 1f);
    }
}

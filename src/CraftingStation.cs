/*
 * A networked workstation that holds one input object at a time and turns it into a result through
 * a chosen action. Interact places a held item on the station. A later empty-handed click on that
 * item starts a short timer that fires the chosen tab's event, which can be wired to
 * CraftItemComponent or EnchantItemComponent. Argument is the shared state: it is set on input and
 * cleared on removal, enchanting or when the option wheel closes. TriggeredAction describes one
 * selectable action.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;

public class CraftingStation : Workstation
{
    /// <summary>
    /// The single object currently placed on the station. Null means the station is empty, and
    /// Interact picks its branch from whether this is set.
    /// </summary>
    public GameObject Argument;

    public Transform spawnPosition;
    public Transform materialPosition;

    private GameObject itemComponentPrefab;
    /// <summary>
    /// Seconds between the crafting click and the chosen action's event firing.
    /// </summary>
    public float craftTimer = .25f;

    /// <summary>
    /// Warning texts are assigned in InitializeCraftingStation, and subclasses replace them after
    /// calling the base version.
    /// </summary>
    protected string incorrectInputText;
    protected string emptyInputText;
    protected string emptyHandText;
    protected string proximityText;

    /// <summary>
    /// OptionWheel reads this array and builds one wheel slice per entry.
    /// </summary>
    public TriggeredAction[] Options;
    /// <summary>
    /// The event CraftTimer fires. ChangeAction replaces it with the selected tab's action.
    /// </summary>
    public TriggeredAction ChosenAction;

    public CraftingStationTab[] Tabs;
    public override void Start()
    {
        base.Start();
        // InitializeCraftingStation runs about one frame later through Invoke, so the warning
        // texts and client authority are not set yet when Start returns.
        Invoke("InitializeCraftingStation", Time.deltaTime);
        if(Tabs != null && Tabs.Length > 0)
        {
            for (int i = 0; i < Tabs.Length; i++)
            {
                // Each tab learns its array position and an interact id one higher, which keeps id
                // 0 for the station itself. Interact maps an id back to Tabs[id - 1].
                Tabs[i].index = i;
                Tabs[i].interactId = i + 1;
            }
        
            // The first tab is selected by default, which also sets ChosenAction.
            ChangeAction(0);
        }
    }

    public virtual void InitializeCraftingStation()
    {
        incorrectInputText = $"Incorrect Input!";
        emptyInputText = $"Material is required to craft a component!";
        emptyHandText = $"Hand must be empty to craft!";
        proximityText = $"Click on the material to craft!";

        if (isServer)
        {
            // Only the server assigns authority, and it gives it to the connection of the first
            // room player.
            GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    IEnumerator CraftTimer(BaseEventData eventData)
    {
        // After the delay the chosen action's event receives the data built in Interact, whose
        // selectedObject is this station.
        yield return new WaitForSeconds(craftTimer);
        ChosenAction.TriggeredFunctions.Invoke(eventData);
    }

    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = new Vector3())
    {
        // A nonzero id belongs to a tab, so the tab handles the click and the station logic below
        // is skipped. For example, id 3 goes to Tabs[2].
        if(id != 0)
        {
            return Tabs[id - 1].Interact(caller, parameters, id);
        }

        base.Interact(caller, parameters, id);

        // First branch: the caller holds an item and the station is empty, so the item is checked
        // and placed.
        if (caller != null && parameters != null && parameters[0] != null && Argument == null)
        {
            // The sphere of radius 0.25 starts half a unit above spawnPosition and sweeps 0.5 down
            // to it. Any non-trigger collider it hits that is not part of a crafting station
            // counts as an obstruction.
            Vector3 castOrigin = spawnPosition.position + Vector3.up / 2;
            float castRadius = 0.25f;
            Vector3 castDirection = Vector3.down;
            Vector3 castDistanceDirection = Vector3.up;
            RaycastHit hit;
            if (Physics.SphereCast(castOrigin, castRadius, castDirection, out hit, castDistanceDirection.magnitude / 2, ~0, QueryTriggerInteraction.Ignore))
            {
                if(!hit.collider.GetComponentInParent<CraftingStation>())
                {
                    NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, $"Station is blocked by something!", 1f);
                    return null;
                }
            }

            // The check is virtual, so subclasses decide which inputs are accepted and may adjust
            // incorrectInputText before it is shown.
            if(!VerifyRefinedMaterial(parameters[0]))
            {
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, incorrectInputText, 1f);
                return null;
            }
            Argument = parameters[0];

            // MoveMaterial is registered before the drop so that the drop callback snaps the item
            // onto materialPosition.
            Argument.GetComponent<CraftingItem>().OnDroppedServerCallback += MoveMaterial;
            DropHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient, Argument.GetComponent<NetworkIdentity>());

            PlaceVFX(caller.GetComponent<NetworkIdentity>().connectionToClient, caller.GetComponent<NetworkIdentity>(), materialPosition.position);
        }
        else if(caller != null && parameters == null && Argument != null) // start crafting procedure
        {
            // check position first
            if(Vector3.Distance(clickPoint, Argument.transform.position) > 0.3f)
            {
                // The click must land within 0.3 units of the placed item; otherwise only a hint
                // is shown.
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, proximityText, 1f);
                return null;
            }

            // The caller becomes currentUser, which the craft and enchant methods use for warnings
            // and which CompleteCrafting clears.
            SetUser(caller);
            BaseEventData eventData = new BaseEventData(EventSystem.current);
            eventData.selectedObject = gameObject;

            //Animate
            StartCoroutine(CraftTimer(eventData)); 

            // The animation is requested for the caller's connection while the coroutine is
            // already counting down.
            PlayAnimation(caller.GetComponent<NetworkIdentity>().connectionToClient, netIdentity);
        }
        else if (caller != null && parameters != null && parameters[0] != null && Argument != null)
        {
            // Third branch: the station already holds something and the caller holds another item.
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, emptyHandText, 1f);
        }
        else //insert item in parameter argument
        {
            // Remaining cases, such as an empty hand on an empty station, prompt the player to
            // supply material.
            NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, emptyInputText, 1f);
        }

        return null;
    }

    public override GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = new Vector3())
    {
        // Removal needs an empty hand and a placed object. The object is thrown off with physics
        // on every client, and the station forgets it.
        if (caller != null && parameters == null && Argument != null)
        {
            NetworkCommands.instance.SpawnNetworkVFX("Sparks", spawnPosition.position, 0);

            RpcUndoMaterial(Argument.GetComponent<NetworkIdentity>());

            Argument = null;
        }

        return null;
    }

    [ClientRpc]
    public void RpcUndoMaterial(NetworkIdentity identity)
    {
        Rigidbody rb = identity.GetComponent<Rigidbody>();

        // The impulse is 1.5 up plus the station's forward direction, with a spin mostly around
        // the vertical axis.
        rb.AddForce(Vector3.up * 1.5f + transform.forward, ForceMode.Impulse);
        rb.AddTorque(new Vector3(0, 2, 0) + transform.right, ForceMode.Impulse);
        ChangeLayer(identity.gameObject, 7);
    }

    public virtual bool VerifyRefinedMaterial(GameObject material)
    {
        // Unity's object-to-bool conversion makes this true only when a RefinedMaterial component
        // exists.
        return material.GetComponent<RefinedMaterial>();
    }

    public void MoveMaterial(PlayerControl holder, NetworkIdentity materialIdentity)
    {
        // Unsubscribing first means the callback fires once for each placement.
        materialIdentity.GetComponent<CraftingItem>().OnDroppedServerCallback -= MoveMaterial;
        RpcUpdateMaterial(materialIdentity);
    }

    [ClientRpc]
    public void RpcUpdateMaterial(NetworkIdentity identity)
    {
        // Runs on each client, so the placed object takes the station's rotation and sits at
        // materialPosition on every screen.
        identity.transform.rotation = transform.rotation;
        identity.transform.position = materialPosition.position;
        ChangeLayer(identity.gameObject, 1);
    }

    public void ChangeLayer(GameObject g, int layer)
    {
        // Sets the layer on g and then recursively on every descendant.
        if (null == g)
        {
            return;
        }

        g.layer = layer;
        foreach (Transform child in g.transform)
        {
            if (child == null)
            {
                continue;
            }
            ChangeLayer(child.gameObject, layer);
        }
    }

    public void ClearArgument(PlayerControl holder, NetworkIdentity materialIdentity)
    {
        // The parameters match the drop callback's signature, but only Argument is reset.
        Argument = null;
    }

    public void CraftItemComponent(ComponentType componentType)
    {
        // Fails with a warning and resets currentUser through StopCrafting when nothing is placed
        // or the placed object has no RefinedMaterial.
        if (!Argument || Argument.GetComponent<RefinedMaterial>() == false)
        {
            NetworkCommands.instance.ShowWarningText(currentUser.connectionToClient, $"Requires refined material to make item component", 1);
            StopCrafting(null);
            return;
        }

        ItemGeneration itemgen = NetworkCommands.instance.GetComponent<ItemGeneration>();
        // The prefab is looked up from the requested component type and the placed material's
        // type. A null result means no such combination exists.
        itemComponentPrefab = itemgen.GetItemComponentPrefab(componentType, Argument.GetComponent<RefinedMaterial>().materialType);

        if (itemComponentPrefab != null)
        {
            GenerateResult();
            return;
        }

        NetworkCommands.instance.ShowWarningText(currentUser.connectionToClient, $"No existing item component with that material!", 1);
        StopCrafting(null);
    }

    public void EnchantItemComponent(EnchantmentType enchantmentType)
    {
        // Checks run in order: the input must be an Item, hold at most one component, and not be
        // enchanted yet. Each failure warns and stops crafting.
        if (!Argument || Argument.GetComponent<Item>() == false)
        {
            NetworkCommands.instance.ShowWarningText(currentUser.connectionToClient, $"Only item components can be enchanted", 1);
            StopCrafting(null);
            return;
        }

        if (Argument.GetComponent<Item>().Components.Count > 1)
        {
            NetworkCommands.instance.ShowWarningText(currentUser.connectionToClient, $"Requires only one component to enchant", 1);
            StopCrafting(null);
            return;
        }

        // Only the first ItemComponent found among the children is checked.
        if(Argument.GetComponentInChildren<ItemComponent>().enchantmentType != EnchantmentType.None)
        {
            NetworkCommands.instance.ShowWarningText(currentUser.connectionToClient, $"Item Component already enchanted", 1);
            StopCrafting(null);
            return;
        }

        CmdEnchantItem(Argument.GetComponent<NetworkIdentity>(), enchantmentType);
    }

    public void GenerateResult()
    {
        ItemGeneration itemgen = NetworkCommands.instance.GetComponent<ItemGeneration>();
        // The input is destroyed before the result spawns. CompleteCrafting is subscribed so it
        // runs when ItemGeneration reports the new component.
        NetworkCommands.instance.NetworkDestroy(Argument);

        NetworkCommands.instance.SpawnNetworkVFX("Sparks", spawnPosition.position, 0);
        itemgen.OnItemComponentCrafted += CompleteCrafting;
        // The component spawns at the station's own position, and CompleteCrafting then moves it
        // to spawnPosition.
        itemgen.SpawnItemComponent(itemComponentPrefab.name, transform.position);
    }

    void CompleteCrafting(GameObject g)
    {
        // Unsubscribing here keeps later crafted events from reaching this station until
        // GenerateResult subscribes again.
        NetworkCommands.instance.GetComponent<ItemGeneration>().OnItemComponentCrafted -= CompleteCrafting;

        // A null g, as passed by StopCrafting, skips the statistic, positioning and log and only
        // resets the user.
        if (g != null)
        {
            NetworkCommands.instance.UpdateStatistic(currentUser.connectionToClient, SaveData.instance.playerStats.ComponentsCrafted.ID, 1);
            g.transform.position = spawnPosition.position;

            NetworkCommands.instance.LogMessage($"{currentUser.GetComponent<RoomPlayer>().DisplayName} crafted a {g.GetComponent<Item>().Components[0].GetComponent<ItemComponent>().componentType.ToString()}");
        }
        

        // Clearing currentUser ends the crafting session on both success and failure.
        currentUser = null;
    }

    public void StopCrafting(GameObject g)
    {
        // Cancelling reuses CompleteCrafting with null, so only currentUser is cleared and g is
        // ignored.
        CompleteCrafting(null);
    }

    [Command]
    void CmdEnchantItem(NetworkIdentity item, EnchantmentType enchantment)
    {

        // The station is emptied before every client applies the enchantment.
        Argument = null;
        RpcEnchantItem(item, enchantment);
    }

    [ClientRpc]
    void RpcEnchantItem(NetworkIdentity item, EnchantmentType enchantment)
    {
        item.GetComponentInChildren<ItemComponent>().SetEnchantment(enchantment);
        // The enchanted item is moved to layer 7 along with all its children.
        ChangeLayer(item.gameObject, 7);
    }

    public void ChangeAction(int index)
    {
        // Selecting a tab swaps the event CraftTimer will fire and moves the tab indicator to that
        // tab's local position.
        ChosenAction = Tabs[index].SetAction; // set craftstation actions to specific action

        GetComponentInChildren<CraftingTabs>().ChangeTab(Tabs[index].transform.localPosition);// set interactable tab
    }

    [ClientRpc]
    public void RpcChangeAction(int index)
    {
        // Runs ChangeAction on every client so all of them show the same selected tab.
        ChangeAction(index);
    }

    private void OnDrawGizmos()
    {
        // Draws the sphere-cast radius used by the obstruction check at spawnPosition.
        Gizmos.DrawWireSphere(spawnPosition.position, 0.25f);
    }
}

/// <summary>
/// A serializable description of one selectable action: the wheel's icon, label and background
/// colour, plus the event invoked when it is chosen.
/// </summary>
[System.Serializable]
public class TriggeredAction
{
    public Sprite image;

    public string Text;

    public Color Color = Color.white;

    public EventTrigger.TriggerEvent TriggeredFunctions;
}

/*
 * Runs a tanning station where a player hands over a raw material, waits for it to cure and then
 * collects the refined result. Interact looks the material up in the recipes and destroys the
 * caller's held item. It then starts crafting through a Command that relays a ClientRpc, so each
 * client shows the raw skin and runs its own timer that moves craftingState from Crafting to
 * Finished. A later empty-handed Interact while Finished resets the station everywhere and asks
 * the caller's client to spawn the result. The spawned object then goes into a hand through the
 * CompleteRefining callback. Crafting only starts on a recipe match while the state is Ready.
 */
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class TanningRack : RefiningStation
{
    public GameObject Argument;

    public GameObject LeatherMesh;

    public GameObject VFX;

    public UnityEngine.Material rawDeerSkin;
    public UnityEngine.Material deerSkin;

    /// <summary>
    /// Moves Ready, then Crafting when CraftTimer starts, then Finished after 10 seconds, then back
    /// to Ready in RpcFinishCrafting; each client holds its own copy.
    /// </summary>
    public CraftingState craftingState;

    [System.Serializable]
    public class TanningRecipe
    {
        public RawMaterialType ingredient;
        public RefinedMaterialType result;
    }

    /// <summary>
    /// Scanned in array order, and the first recipe whose ingredient equals the raw material's type
    /// wins.
    /// </summary>
    public TanningRecipe[] recipes;

    /// <summary>
    /// Set on a recipe match and again on every client by RpcInitiateCrafting; its ToString name is
    /// what SpawnLeatherMaterial receives.
    /// </summary>
    public RefinedMaterialType result;

    public override void Start()
    {
        base.Start();
        LeatherMesh.SetActive(false);
        VFX.SetActive(false);
        // Delays InitializeTanningRack by one frame's duration instead of running it inside Start.
        Invoke("InitializeTanningRack", Time.deltaTime);
    }

    void InitializeTanningRack() {
        if (isServer) {
            // On the server only, gives the first room player's connection client authority over
            // this station, which the Cmd methods below are sent under.
            GetComponent<NetworkIdentity>().AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
        }
    }

    public override void OnStartAuthority()
    {
        base.OnStartAuthority();
    }

    public override GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = new Vector3())
    {
        // With an item in parameters[0] this tries to start crafting; with no caller, parameters
        // or item, it can only collect a finished result.
        if(caller != null && parameters != null && parameters[0] != null)
        {
            Argument = parameters[0];

            // A station that is Crafting or Finished rejects any new item.
            if(craftingState != CraftingState.Ready) {
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Must have an empty hand to pick it up", 1f);
                return null;
            }

            if (Argument.GetComponent<RawMaterial>() != null)
            {
                foreach(TanningRecipe recipe in recipes) {
                    if(Argument.GetComponent<RawMaterial>().materialType == recipe.ingredient) {
                        result = recipe.result;
                        // For example, a material matching recipes[1].ingredient sets result to
                        // recipes[1].result, removes the item from the caller's hand, starts
                        // crafting and plays a throw effect toward the mesh.
                        DestroyHoldObject(caller.GetComponent<NetworkIdentity>().connectionToClient);
                        InitiateCrafting(result);
                        UpdateRefiningStat(caller.GetComponent<NetworkIdentity>().connectionToClient);
                        PlaceVFX(caller.GetComponent<NetworkIdentity>().connectionToClient, caller.GetComponent<NetworkIdentity>(), LeatherMesh.transform.position);
                        return null;
                    }
                }
                
                // Reached only when no recipe matched the material.
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "You're not supposed to use that here", 1f);
            }
            else
            {
                NetworkCommands.instance.ShowWarningText(caller.GetComponent<NetworkIdentity>().connectionToClient, "Not a valid material type", 1f);
            }
        }
        else if(craftingState == CraftingState.Finished) {
            FinishCrafting();
            GenerateResult(caller.GetComponent<NetworkIdentity>().connectionToClient);
        }

        return null;
    }

    [TargetRpc]
    public void GenerateResult(NetworkConnection caller) {
        // Subscribes before spawning so CompleteRefining is attached when the generated material
        // is reported.
        caller.identity.GetComponent<ItemGeneration>().OnMaterialGenerated += CompleteRefining;
        caller.identity.GetComponent<ItemGeneration>().SpawnLeatherMaterial(result.ToString(), LeatherMesh.transform.position);
    }

    /// <summary>
    /// Path is client, then Command on the server, then ClientRpc to every client.
    /// </summary>
    public void InitiateCrafting(RefinedMaterialType refinedType) {
        CmdInitiateCrafting(refinedType);
    }

    [Command]
    void CmdInitiateCrafting(RefinedMaterialType refinedType) {
        RpcInitiateCrafting(refinedType);
    }

    [ClientRpc]
    void RpcInitiateCrafting(RefinedMaterialType refinedType) {
        result = refinedType;
        LeatherMesh.SetActive(true);
        LeatherMesh.GetComponent<Renderer>().material = rawDeerSkin;
        StartCoroutine(CraftTimer());
    }

    public void FinishCrafting() {
        CmdFinishCrafting();
    }

    [Command]
    void CmdFinishCrafting() {
        RpcFinishCrafting();
    }

    [ClientRpc]
    void RpcFinishCrafting() {
        LeatherMesh.SetActive(false);
        VFX.SetActive(false);
        craftingState = CraftingState.Ready;
    }

    public void CompleteRefining(GameObject material) {
        // Detaches from the event on NetworkCommands.instance, then has that object's
        // PlayerControl hold the material; a null material is ignored.
        NetworkCommands.instance.GetComponent<ItemGeneration>().OnMaterialGenerated -= CompleteRefining;
        if(material != null)
        {
            NetworkCommands.instance.GetComponent<PlayerControl>().HoldGameObject(material);
        }
    }

    IEnumerator CraftTimer() {
        // Started at t=0, the station reads Crafting until t=10 s, then Finished with the tanned
        // material and the VFX shown.
        craftingState = CraftingState.Crafting;
        yield return new WaitForSeconds(10f);
        craftingState = CraftingState.Finished;
        LeatherMesh.GetComponent<Renderer>().material = deerSkin;
        VFX.SetActive(true);
    }
}

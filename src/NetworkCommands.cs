/*
 * Relays gameplay events between clients through a Mirror server. Each public wrapper on the local
 * player's object calls a Command that runs on the server, and the server then either broadcasts a
 * ClientRpc to every client or sends a TargetRpc to one connection. The client-side effects are
 * handed to singletons such as PopupNotification, VFXManager, HUD, SaveData and GameManager. Level
 * completion takes two round trips, because the completion broadcast makes each client send its
 * own stats back for a second broadcast.
 */
using Mirror;
using System;
using UnityEngine;

public class NetworkCommands : NetworkBehaviour
{
    public static NetworkCommands instance;

    public Action LevelCompleted;

    private void Start()
    {
        // Copies of other players disable themselves before the assignment, so instance is set
        // only by this client's own player object, which is the one permitted to send Commands.
        if (!isLocalPlayer)
        {
            enabled = false;
            return;
        }
        instance = this;
    }

    public void ShowNetworkPopup(string text, float time)
    {
        CmdShowNetworkPopup(text, time);
    }

    [Command]
    void CmdShowNetworkPopup(string text, float time)
    {
        RpcShowNetworkPopup(text, time);
    }

    [ClientRpc]
    void RpcShowNetworkPopup(string text, float time)
    {
        PopupNotification.instance.ShowPopup(text, time);
    }

    /// <summary>
    /// This overload is called on the server with a connection, and only that client shows the
    /// popup.
    /// </summary>
    [TargetRpc]
    public void ShowNetworkPopup(NetworkConnection conn, string text, float time)
    {
        PopupNotification.instance.ShowPopup(text, time);
    }

    [TargetRpc]
    public void ShowWarningText(NetworkConnection conn, string text, float time)
    {
        WarningText.instance.ShowText(text, time);
    }

    public void Ping(Vector3 position, Vector3 offset, Color color, string text, float time = 0)
    {
        CmdPing(position, offset, color, text, time);
    }

    [Command]
    void CmdPing(Vector3 position, Vector3 offset, Color color, string text, float time)
    {
        RpcPing(position, offset, color, text, time);
    }

    [ClientRpc]
    void RpcPing(Vector3 position, Vector3 offset, Color color, string text, float time)
    {
        TargetIndicator indicator = FindObjectOfType<UISpawner>().AddTargetIndicator(position, offset, color, text);
        // When time is 0, which is the default, the indicator stays. Otherwise DestroySelf is
        // invoked by name after time seconds.
        if(time != 0)
        indicator.Invoke("DestroySelf", time);
    }

    public void SpawnNetworkVFX(string name, Vector3 position, float delay = 0)
    {
        CmdSpawnNetworkVFX(name, position, Quaternion.identity, Vector3.one, null, delay);
    }

    public void SpawnNetworkVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, Transform parent = null, float delay = 0)
    {
        // The parent is sent as its NetworkIdentity and turned back into a transform on each
        // client. A parent without that component becomes null, so the effect spawns with no
        // parent.
        CmdSpawnNetworkVFX(name, position, rotation, scale, parent != null ? parent.GetComponent<NetworkIdentity>() : null, delay);
    }

    [Command]
    void CmdSpawnNetworkVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, NetworkIdentity parentid, float delay)
    {
        // The seed is drawn once on the server, so every client passes the same value to SpawnVFX.
        // The int range is non-negative, so the cast to uint cannot wrap.
        RpcSpawnNetworkVFX(name, position, rotation, scale, parentid, delay, (uint)UnityEngine.Random.Range(0, int.MaxValue));
    }

    [ClientRpc]
    void RpcSpawnNetworkVFX(string name, Vector3 position, Quaternion rotation, Vector3 scale, NetworkIdentity parentid, float delay, uint seed)
    {
        VFXManager.instance.SpawnVFX(name, position, rotation, scale, parentid != null ? parentid.transform : null, delay, seed);
    }

    public void LogMessage(string message)
    {
        CmdLogMessage(message);
    }

    [Command]
    void CmdLogMessage(string message)
    {
        RpcLogMessage(message);
    }

    [ClientRpc]
    void RpcLogMessage(string message)
    {
        HUD.instance.chatBox.LogText(message);
    }

    [TargetRpc]
    public void LogMessage(NetworkConnection conn, string message)
    {
        HUD.instance.chatBox.LogText(message);
    }

    [TargetRpc]
    public void UpdateStatistic(NetworkConnection conn, string statisticID, float amount)
    {
        // Adds the amount to the receiving client's own locally saved statistics.
        SaveData.instance.playerStats.UpdateStatistic(statisticID, amount);
    }

    public void NetworkDestroy(GameObject g)
    {
        CmdNetworkDestroy(g.GetComponent<NetworkIdentity>());
    }

    [Command]
    void CmdNetworkDestroy(NetworkIdentity identity)
    {
        RpcNetworkDestroy(identity);
    }

    [ClientRpc]
    void RpcNetworkDestroy(NetworkIdentity identity)
    {
        // This runs on every client that receives the broadcast.
        NetworkServer.UnSpawn(identity.gameObject);
        Destroy(identity.gameObject);
    }

    public void GainAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        CmdSetAuthorityForLocalPlayer(identity);
    }

    [Command]
    void CmdSetAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        if (identity == null)
        {
            return;
        }
        // Any existing owner is removed first, because Mirror's AssignClientAuthority refuses an
        // object that another client already owns. Commands run on the sender's player object, so
        // its connectionToClient is the requesting client.
        identity.RemoveClientAuthority();
        identity.AssignClientAuthority(GetComponent<NetworkIdentity>().connectionToClient);
    }

    public void RemoveAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        CmdRemoveAuthorityForLocalPlayer(identity);
    }

    [Command]
    void CmdRemoveAuthorityForLocalPlayer(NetworkIdentity identity)
    {
        identity.RemoveClientAuthority();
    }

    public void SyncGameToServer()
    {
        CmdSyncGameToServer();
    }

    [Command]
    public void CmdSyncGameToServer()
    {
        // The server pairs each Item's code with its identity by index, and only the requesting
        // connection receives the result.
        Item[] items = FindObjectsOfType<Item>();
        string[] names = new string[items.Length]; 
        NetworkIdentity[] ids = new NetworkIdentity[items.Length];
        for (int i = 0; i < items.Length; i++)
        {
            names[i] = items[i].ItemCode;
            ids[i] = items[i].GetComponent<NetworkIdentity>();
        }
        RpcSyncGameToServer(this.connectionToClient, new ItemData(names, ids));
    }

    #region OnLevelCompleted

    public void InvokeLevelCompleted()
    {
        CmdInvokeLevelCompleted();
    }

    [Command]
    public void CmdInvokeLevelCompleted()
    {
        RpcInvokeLevelCompleted();
    }

    [ClientRpc]
    public void RpcInvokeLevelCompleted()
    {
        // Each client sends through its static local instance rather than this object. This object
        // may belong to the player who triggered completion, and only a client's own player object
        // can send Commands.
        instance.CmdSendPlayerStats(SaveData.instance.playerPrefs.Name, SaveData.instance.playerStats);
        instance.LevelCompleted?.Invoke();
    }

    #endregion

    #region Player Stats

    [Command]
    void CmdSendPlayerStats(string name, PlayerStats stats)
    {
        RpcSendPlayerStats(name, stats);
    }

    [ClientRpc]
    void RpcSendPlayerStats(string name, PlayerStats stats)
    {
        GameManager.instance.UpdatePlayerStats(name, stats);
    }

    #endregion

    [TargetRpc]
    void RpcSyncGameToServer(NetworkConnection target, ItemData itemData)
    {
        // Both arrays were built with the same length on the server, so indexing itemCodes by i
        // stays in range.
        for (int i = 0; i < itemData.itemIdentities.Length; i++)
        {
            Debug.Log(itemData.itemIdentities[i].name + " : " + itemData.itemCodes[i]);
        }
    }
}

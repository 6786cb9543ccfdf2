// Stand-in for Mirror networking in host mode: one process is the server and the one local client.
using System;
using UnityEngine;

namespace Mirror
{
    /// <summary>
    /// In Mirror the weaver turns methods marked with these attributes into network messages. Here
    /// they are plain attributes with no members and nothing in this stub reads them.
    /// </summary>
    public class CommandAttribute : Attribute { }
    public class ClientRpcAttribute : Attribute { }
    public class TargetRpcAttribute : Attribute { }

    public class NetworkConnection
    {
        public NetworkIdentity identity { get; internal set; }
    }

    public static class NetworkServer
    {
        static uint nextNetId = 1;
        static NetworkServer() => Loop.onReset += Shutdown;
        public static bool active { get; private set; }
        public static NetworkConnection localConnection { get; private set; }

        public static void StartHost()
        {
            active = true;
            localConnection = new NetworkConnection();
            foreach (var id in UnityEngine.Object.FindObjectsOfType<NetworkIdentity>()) Spawn(id.gameObject);
        }

        public static void Shutdown() { active = false; localConnection = null; nextNetId = 1; }

        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player)
        {
            var id = player.GetComponent<NetworkIdentity>();
            if (id == null || conn.identity != null) return false;
            conn.identity = id;
            id.connectionToClient = conn;
            Spawn(player);
            if (id.hasAuthority) id.Call(b => b.OnStartAuthority());
            if (id.isLocalPlayer) id.Call(b => b.OnStartLocalPlayer());
            return true;
        }

        /// <summary>
        /// Real Mirror refuses to spawn and logs an error while the server is not active. This stub
        /// has no such check: it assigns a netId and runs the start callbacks even before
        /// StartHost.
        /// </summary>
        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null)
        {
            var id = obj.GetComponent<NetworkIdentity>();
            if (id == null) { Debug.LogError($"Spawn: {obj.name} has no NetworkIdentity"); return; }
            if (id.netId == 0)
            {
                id.netId = nextNetId++;
                id.Call(b => b.OnStartServer());
                id.Call(b => b.OnStartClient());
            }
            if (ownerConnection != null) id.AssignClientAuthority(ownerConnection);
        }

        public static void UnSpawn(GameObject obj)
        {
            var id = obj.GetComponent<NetworkIdentity>();
            if (id == null || id.netId == 0) return;
            bool had = id.hasAuthority;
            id.Call(b => b.OnStopClient());
            if (had) id.Call(b => b.OnStopAuthority());
            id.Call(b => b.OnStopServer());
            id.netId = 0;
            if (id.connectionToClient?.identity != id) id.connectionToClient = null;
        }

        public static void Destroy(GameObject obj)
        {
            UnSpawn(obj);
            UnityEngine.Object.Destroy(obj);
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public uint netId { get; internal set; }
        public bool isLocalPlayer => hasAuthority && connectionToClient.identity == this;
        public bool hasAuthority => connectionToClient != null && connectionToClient == NetworkServer.localConnection;
        public NetworkConnection connectionToClient { get; internal set; }

        internal void Call(Action<NetworkBehaviour> callback)
        {
            foreach (var b in GetComponentsInChildren<NetworkBehaviour>())
                if (b.netIdentity == this)
                    try { callback(b); } catch (Exception e) { Loop.Report(e); }
        }

        public bool AssignClientAuthority(NetworkConnection conn)
        {
            if (conn == null || (connectionToClient != null && connectionToClient != conn))
            {
                Debug.LogError($"AssignClientAuthority for {name}: owner is null or it already has an owner.");
                return false;
            }
            bool had = hasAuthority;
            connectionToClient = conn;
            if (!had && hasAuthority) Call(b => b.OnStartAuthority());
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (connectionToClient?.identity == this) { Debug.LogError("RemoveClientAuthority cannot remove authority for a player object"); return; }
            bool had = hasAuthority;
            connectionToClient = null;
            if (had) Call(b => b.OnStopAuthority());
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkIdentity netIdentity { get { var i = GetComponent<NetworkIdentity>(); return i != null ? i : GetComponentInParent<NetworkIdentity>(); } }
        public bool isServer => NetworkServer.active;
        public bool isLocalPlayer => netIdentity?.isLocalPlayer == true;
        public bool hasAuthority => netIdentity?.hasAuthority == true;
        public NetworkConnection connectionToClient => netIdentity?.connectionToClient;

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }
    }

    public class NetworkAnimator : NetworkBehaviour
    {
        public Animator animator;
        public void SetTrigger(string triggerName) => (animator != null ? animator : GetComponent<Animator>()).SetTrigger(triggerName);
    }
}

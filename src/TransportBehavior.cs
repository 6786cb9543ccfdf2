/*
 * After a delay of Time.deltaTime, the server gives client authority over this networked object to
 * the first room player's connection; clients do nothing.
 */
using Mirror;
using UnityEngine;

public class TransportBehavior : NetworkBehaviour
{
    public virtual void Start()
    {
        Invoke(nameof(InitializeTransport), Time.deltaTime);
    }

    void InitializeTransport()
    {
        if (isServer)
        {
            netIdentity.AssignClientAuthority(GameNetworkManager.instance.RoomPlayers[0].GetComponent<NetworkIdentity>().connectionToClient);
        }
    }
}

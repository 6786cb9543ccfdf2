/*
 * Sets a Rigidbody's kinematic flag at once on this client, then through a command and a client
 * RPC on every client.
 */
using Mirror;
using UnityEngine;

public class NetworkMovable : NetworkBehaviour
{
    public void SetKinematic(bool kinematic)
    {
        GetComponent<Rigidbody>().isKinematic = kinematic;
        CmdSetKinematic(kinematic);
    }

    [Command]
    void CmdSetKinematic(bool kinematic)
    {
        RpcSetKinematic(kinematic);
    }

    [ClientRpc]
    void RpcSetKinematic(bool kinematic)
    {
        GetComponent<Rigidbody>().isKinematic = kinematic;
    }

    public void AddForce(Vector3 force, ForceMode mode)
    {
        // Applies the force on this client only, without a network call.
        GetComponent<Rigidbody>().AddForce(force, mode);
    }
}

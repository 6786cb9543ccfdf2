/*
 * Moves a lift model between the first and last of its target points and carries players standing
 * on it. Direction changes arrive through UpdatePath as a client RPC that sets the target and the
 * moving flag. A repeating UpdateLift then steps the model toward that target and reports each
 * step's displacement to the child TransportCollider. On arrival the instance with authority sends
 * the final position through a command that re-broadcasts it to every client. Riders get a
 * stronger downward base velocity, which is restored when they leave or die.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;
using InteractableOutline;

public class CargoLift : TransportBehavior, IInteractable
{
    public Transform model;

    public List<Transform> targetPoints;

    private Vector3 currentTarget;
    private bool forward = false;
    private bool moving = false;
    public float speed = 5.0f;

    public CargoButton forwardButton;
    public CargoButton backwardButton;

    public override void Start()
    {
        base.Start();
        forward = false;

        // Only index 0 and the last index are ever used as targets, so any intermediate points are
        // ignored.
        currentTarget = targetPoints[forward ? targetPoints.Count-1:0].position;

        GetComponentInChildren<TransportCollider>().OnObjectEnter += UpdatePlayerVelocity;
        GetComponentInChildren<TransportCollider>().OnObjectExit += RemovePlayerVelocity;

        // Steps once per physics interval, starting at time zero; with speed 5 and a 0.02 s step,
        // the model moves 0.1 units per call.
        InvokeRepeating(nameof(UpdateLift), 0, Time.fixedDeltaTime);

        InteractableOutline.Interactable.InitializeHighlight(this.gameObject);
        // These ids match Interact: 1 routes to the forward button and 2 to the backward button.
        forwardButton.interactId = 1;
        backwardButton.interactId = 2;
    }
    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        if(id == 1)
        {
            return forwardButton.Interact(caller, parameters, id);
        }
        if(id == 2)
        {
            return backwardButton.Interact(caller, parameters, id);
        }
        return null;
    }

    public GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    { 
        return null;
    }

    void UpdateLift()
    {
        if(Vector3.Distance(model.transform.position, currentTarget) != 0)
        {
            Vector3 previousPosition = model.transform.position;

            model.transform.position = Vector3.MoveTowards(model.transform.position, currentTarget, speed * Time.fixedDeltaTime);
            GetComponentInChildren<TransportCollider>().UpdateCollider(model.transform.position-previousPosition);
        } 
        else
        {
            if (moving)
            {
                if (hasAuthority)
                {
                    CmdSyncModel(model.transform.position);
                }

                moving = false;
            }
        }
    }

    public void MoveFoward()
    {
        UpdatePath(true);
    }
    public void MoveBackward()
    {
        UpdatePath(false);
    }

    public void UpdatePlayerVelocity(GameObject g)
    {
        if (g.GetComponent<PlayerMovement>())
        {
            // With speed 5 the rider's base vertical velocity becomes -10; this assumes the object
            // also has a PlayerControl.
            g.GetComponent<PlayerMovement>().baseVerticalVelocity = -(speed*2);
            g.GetComponent<PlayerControl>().OnDeath += HandlePlayerDeath;
        }
    }
    public void RemovePlayerVelocity(GameObject g)
    {
        if (g.GetComponent<PlayerMovement>())
        {
            g.GetComponent<PlayerControl>().OnDeath -= HandlePlayerDeath;
            // Caps any leftover downward speed at -2, then restores the -2 base.
            g.GetComponent<PlayerMovement>()._verticalVelocity = Mathf.Clamp(g.GetComponent<PlayerMovement>()._verticalVelocity, -2, 99);
            g.GetComponent<PlayerMovement>().baseVerticalVelocity = -2;
        }
    }

    public void HandlePlayerDeath(PlayerControl pc)
    {
        RemovePlayerVelocity(pc.gameObject);
    }

    #region Networking

    [Command]
    public void CmdSyncModel(Vector3 position)
    {
        RpcSyncModel(position);
    }

    [ClientRpc]
    public void RpcSyncModel(Vector3 position)
    {
        model.transform.position = position;
    }

    public void UpdatePath(bool forward)
    {
        RpcUpdatePath(forward);
    }

    [ClientRpc]
    public void RpcUpdatePath(bool forward)
    {
        // A request is dropped while the lift is still moving or already headed that way, so
        // repeated presses of one button do nothing.
        if(this.forward != forward && !moving)
        {
            this.forward = forward;
            currentTarget = targetPoints[forward ? targetPoints.Count - 1 : 0].position;

            moving = true;
        }
    }
    #endregion
}

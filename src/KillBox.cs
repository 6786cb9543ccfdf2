/*
 * Kills the local player if their solid collider stays inside this trigger for killTime seconds;
 * entering starts a countdown, and leaving clears the stored player and cancels it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class KillBox : MonoBehaviour
{

    public string deathString = "Oh no...";
    public float killTime;
    private PlayerControl playerRef;
    // Update is called once per frame
    void Update(){

    }
    /// <summary>
    /// Waits killTime seconds, then calls Die on the player stored at entry, passing deathString.
    /// </summary>
    public IEnumerator KillTimer(float time){
        yield return new WaitForSeconds(killTime);
        playerRef.Die(deathString, false);
    }
    void OnTriggerEnter(Collider collider){
        PlayerControl hitPlayer = collider.GetComponentInParent<PlayerControl>();
        // Trigger colliders on the player and non-local players are ignored.
        if(hitPlayer && hitPlayer.isLocalPlayer && !collider.isTrigger){
            playerRef = hitPlayer;
            StartCoroutine(KillTimer(killTime));
        }
    }
    void OnTriggerExit(Collider collider){
        PlayerControl hitPlayer = collider.GetComponentInParent<PlayerControl>();
        if(hitPlayer && hitPlayer.isLocalPlayer && !collider.isTrigger){
            playerRef = null;
            // Stops every coroutine on this component, so no pending kill remains.
            StopAllCoroutines();
        }
    }
}

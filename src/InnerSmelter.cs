/*
 * Forwards the root object of anything entering this trigger to the linked smelter.
 */
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using TMPro;

public class InnerSmelter : MonoBehaviour
{
    public Smelter smelter;

    private void OnTriggerEnter(Collider other)
    {
        smelter.InnerColliderCollision(other.transform.root.gameObject);
    }
}

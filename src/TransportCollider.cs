/*
 * Keeps the roots of non-trigger colliders inside this trigger, other than its own root, raising
 * an event once per root on entry and on exit; UpdateCollider shifts each kept root by a delta.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransportCollider : MonoBehaviour
{
    public Action<GameObject> OnObjectEnter, OnObjectExit;
    readonly List<GameObject> objects = new List<GameObject>();

    void OnTriggerEnter(Collider other)
    {
        GameObject g = other.transform.root.gameObject;
        if (other.isTrigger || g == transform.root.gameObject || objects.Contains(g)) return;
        objects.Add(g);
        OnObjectEnter?.Invoke(g);
    }

    void OnTriggerExit(Collider other)
    {
        GameObject g = other.transform.root.gameObject;
        if (!other.isTrigger && objects.Remove(g)) OnObjectExit?.Invoke(g);
    }

    public void UpdateCollider(Vector3 delta)
    {
        // Destroyed roots are dropped first, since moving one would throw.
        objects.RemoveAll(g => !g);
        foreach (GameObject g in objects) g.transform.position += delta;
    }
}

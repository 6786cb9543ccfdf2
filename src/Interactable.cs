/*
 * Static helpers that switch Outline highlights on and off. InitializeHighlight adds a disabled
 * Outline once. ShowHighlight enables the nearest Outline on the object or its parents.
 * ClearHighlight disables every child outline and the nearest parent one.
 */
using UnityEngine;

namespace InteractableOutline
{
    public static class Interactable
    {
        public static void InitializeHighlight(GameObject g)
        {
            // The guard stops a second Outline being added when several scripts on one object
            // initialise the highlight.
            if (!g.GetComponent<Outline>()) g.AddComponent<Outline>().enabled = false;
        }

        public static void ShowHighlight(GameObject g)
        {
            // Searching parents lets a click on a child part light up the whole outlined object.
            Outline outline = g ? g.GetComponentInParent<Outline>() : null;
            if (outline) outline.enabled = true;
        }

        public static void ClearHighlight(GameObject g)
        {
            if (!g) return;
            foreach (Outline outline in g.GetComponentsInChildren<Outline>()) outline.enabled = false;
            Outline parent = g.GetComponentInParent<Outline>();
            if (parent) parent.enabled = false;
        }
    }
}

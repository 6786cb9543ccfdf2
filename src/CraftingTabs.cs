/*
 * Moves a marker transform to a given local position to show the chosen tab.
 */
using UnityEngine;

public class CraftingTabs : MonoBehaviour
{
    public Transform marker;

    public void ChangeTab(Vector3 localPosition)
    {
        marker.localPosition = localPosition;
    }
}

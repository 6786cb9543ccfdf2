/*
 * Holds an integer interactId on a component; it has no behaviour.
 */
using UnityEngine;

public class SubInteractable : MonoBehaviour
{
    public int interactId;
}

/*
 * Contract for objects a player can pick up and drop; each call receives the holder's object.
 */
using UnityEngine;

public interface IHoldable
{
    void Hold(GameObject holder);
    void Drop(GameObject holder);
}

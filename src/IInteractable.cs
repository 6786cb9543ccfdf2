/*
 * Contract for clicks: held objects arrive in parameters, and Interact returns a resulting object
 * or null.
 */
using UnityEngine;

public interface IInteractable
{
    GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default);
    GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default);
}

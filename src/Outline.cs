/*
 * Empty MonoBehaviour whose enabled flag the highlight helpers switch on and off.
 */
using UnityEngine;

namespace InteractableOutline
{
    public class Outline : MonoBehaviour
    {
    }
}

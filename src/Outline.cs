using UnityEngine;

namespace InteractableOutline
{
    public class Outline : MonoBehaviour
    {
        public Color color = Color.white;
    }
}

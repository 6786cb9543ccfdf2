// Stand-in for Unity's UI (UnityEngine Canvas/CanvasGroup, UnityEngine.UI): canvases, graphics, images and buttons.
using System;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// ForceUpdateCanvases has an empty body here. Unity's version runs a layout and graphic
    /// rebuild for every canvas.
    /// </summary>
    public class Canvas : Behaviour { public static void ForceUpdateCanvases() { } }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class RawImage : Graphic { public Texture texture; }

    public class Button : Behaviour
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public bool interactable = true;
    }
}

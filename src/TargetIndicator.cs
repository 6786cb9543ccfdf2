/*
 * A UI marker that keeps a world object or a fixed point in view on screen. All three
 * InitializeIndicator overloads pass to Initialize, which stores the target, point, offset and
 * camera and sets the image colour and label. UpdateIndicator must be called by its owner each
 * frame. It follows the target while it exists, adds the offset and projects the result to the
 * screen. Both destroy methods hand removal to UISpawner.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TargetIndicator : MonoBehaviour
{
    GameObject target;
    Vector3 position, offset;
    Camera cam;

    public void InitializeIndicator(GameObject target, Camera camera, Canvas canvas, Vector3 offset, Color color, Sprite sprite)
    {
        // The sprite overload uses an empty label and then swaps in the image sprite.
        Initialize(target, target.transform.position, camera, offset, color, "");
        GetComponentInChildren<Image>().sprite = sprite;
    }

    public void InitializeIndicator(GameObject target, Camera camera, Canvas canvas, Vector3 offset, Color color, string text)
    {
        Initialize(target, target.transform.position, camera, offset, color, text);
    }

    public void InitializeIndicator(Vector3 position, Camera camera, Canvas canvas, Vector3 offset, Color color, string text)
    {
        // Without a target the indicator stays on this fixed world point.
        Initialize(null, position, camera, offset, color, text);
    }

    void Initialize(GameObject target, Vector3 position, Camera camera, Vector3 offset, Color color, string text)
    {
        this.target = target;
        this.position = position;
        this.offset = offset;
        cam = camera;
        GetComponentInChildren<Image>().color = color;
        GetComponentInChildren<TextMeshProUGUI>().text = text;
    }

    public void UpdateIndicator()
    {
        // A destroyed target compares as false, so the indicator stays at its last known position.
        if (target) position = target.transform.position;
        // WorldToScreenPoint returns pixel coordinates, which become the marker's position.
        transform.position = cam.WorldToScreenPoint(position + offset);
    }

    public void DestroyIndicator()
    {
        UISpawner.instance.RemoveTargetIndicator(this);
    }

    public void DestroySelf()
    {
        // Same effect as DestroyIndicator.
        DestroyIndicator();
    }
}

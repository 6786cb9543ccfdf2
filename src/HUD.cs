/*
 * HUD singleton that shows or hides the whole canvas through a CanvasGroup's alpha, adding the
 * group if none exists.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
    public static HUD instance;

    public ChatBox chatBox;
    public DeathHUD deathHUD;
    public bool Visible = true;
    CanvasGroup group;

    void Awake()
    {
        instance = this;
        group = GetComponent<CanvasGroup>();
        if (!group) group = gameObject.AddComponent<CanvasGroup>();
    }

    public void SetHudVisible(bool visible)
    {
        Visible = visible;
        // Only alpha changes, so the group's raycast and interactable settings stay as they were.
        group.alpha = visible ? 1 : 0;
    }
}

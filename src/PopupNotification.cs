/*
 * Popup singleton that shows a message and clears it after a set number of seconds.
 */
using TMPro;
using UnityEngine;

public class PopupNotification : MonoBehaviour
{
    public static PopupNotification instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowPopup(string text, float seconds)
    {
        GetComponentInChildren<TextMeshProUGUI>().text = text;
        // Cancelling first means a new message gets its full time and is not cleared early by an
        // older timer.
        CancelInvoke();
        Invoke(nameof(Hide), seconds);
    }

    void Hide()
    {
        GetComponentInChildren<TextMeshProUGUI>().text = "";
    }
}

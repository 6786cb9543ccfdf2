/*
 * Shows a message on a child text element and clears it after the given seconds; each new message
 * cancels the earlier pending clear.
 */
using TMPro;
using UnityEngine;

public class WarningText : MonoBehaviour
{
    public static WarningText instance;

    void Awake()
    {
        instance = this;
    }

    public void ShowText(string text, float seconds)
    {
        GetComponentInChildren<TextMeshProUGUI>().text = text;
        CancelInvoke();
        Invoke(nameof(Hide), seconds);
    }

    void Hide()
    {
        GetComponentInChildren<TextMeshProUGUI>().text = "";
    }
}

/*
 * Adds each message as a child entry built from the prefab, fades it out over two seconds, then
 * destroys it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChatBox : MonoBehaviour
{
    public GameObject TextLogPrefab;

    public void LogText(string message)
    {
        GameObject text = Instantiate(TextLogPrefab, transform);
        text.GetComponent<TextMeshProUGUI>().text = message;
        LeanTween.alphaCanvas(text.GetComponent<CanvasGroup>(), 0, 2f);
        Destroy(text, 2);
    }

}

/*
 * Shows one result star with its fill hidden or filled through the Fill trigger; ResultMenu calls
 * PlayAnimation by name through Invoke.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultStar : MonoBehaviour
{
    public Image fillImage;
    public void SetFillImage(bool enabled)
    {
        fillImage.enabled = enabled;
    }

    public void PlayAnimation()
    {
        GetComponent<Animator>().SetTrigger("Fill");
    }
}

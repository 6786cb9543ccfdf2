/*
 * One entry of the option wheel. It shows an action's icon, label and colour and keeps the
 * TriggeredAction that OptionWheel fires when this entry is chosen.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionChoice : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public Image Icon;

    public Image BG;

    public TextMeshProUGUI text;

    public Color color;

    private OptionWheel myOptionWheel;
    public OptionWheel MyOptionWheel
    {
        get
        {
            // Falls back to the nearest OptionWheel among the parents when none has been assigned.
            if (!myOptionWheel)
            {
                myOptionWheel = GetComponentInParent<OptionWheel>();
            }
            return myOptionWheel;
        }
        set
        {
            myOptionWheel = value;
        }
    }

    public TriggeredAction Option;

    public void SetOption(Sprite icon, string txt, Color color, TriggeredAction opt)
    {
        Icon.sprite = icon;
        text.text = txt;
        this.color = color;
        // The given colour tints the background immediately. OptionWheel later overrides BG.color
        // while highlighting.
        BG.color = this.color;
        Option = opt;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }
}

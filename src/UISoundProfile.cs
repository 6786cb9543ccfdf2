using AK.Wwise;
using UnityEngine;
using Event = AK.Wwise.Event;

[CreateAssetMenuAttribute(menuName = "Audio/UISoundProfile")]
public class UISoundProfile : SoundProfile
{
    public UIType UIType;

    public Event PositiveUIEvent;
    public Event NeutralUIEvent;
    public Event NegativeUIEvent;

    /// <summary>
    /// Keys must match the strings passed to PlaySoundEvent. Repeated calls set the same keys
    /// again.
    /// </summary>
    public override void ConstructDictionary()
    {
        EventDict["positive"] = PositiveUIEvent;
        EventDict["neutral"] = NeutralUIEvent;
        EventDict["negative"] = NegativeUIEvent;
    }
}

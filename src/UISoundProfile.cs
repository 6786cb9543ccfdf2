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
    /// Keys must match the strings passed to PlaySoundEvent. Repeated calls throw on duplicate
    /// keys.
    /// </summary>
    public override void ConstructDictionary()
    {
        EventDict.Add("positive", PositiveUIEvent);
        EventDict.Add("neutral", NeutralUIEvent);
        EventDict.Add("negative", NegativeUIEvent);
    }
}

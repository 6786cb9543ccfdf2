using AK.Wwise;
using UnityEngine;
using Event = AK.Wwise.Event;

[CreateAssetMenu(menuName="Audio/MaterialSoundProfile")]
public class MaterialSoundProfile : SoundProfile
{
    public RefinedMaterialType materialType;

    public Event ImpactEvent;
    public Event GrabEvent;
    public Event CraftEvent;

    /// <summary>
    /// Keys must match the strings passed to PlaySoundEvent. Dictionary.Add throws on repeats, so
    /// this runs once per instance.
    /// </summary>
    public override void ConstructDictionary()
    {
        EventDict.Add("impact", ImpactEvent);
        EventDict.Add("grab", GrabEvent);
        EventDict.Add("craft", CraftEvent);
    }
}

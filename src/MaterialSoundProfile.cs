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
    /// Keys must match the strings passed to PlaySoundEvent. A repeated call sets the same keys
    /// again.
    /// </summary>
    public override void ConstructDictionary()
    {
        EventDict["impact"] = ImpactEvent;
        EventDict["grab"] = GrabEvent;
        EventDict["craft"] = CraftEvent;
    }
}

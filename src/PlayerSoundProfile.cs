/*
 * Maps the walk and run footstep keys to Wwise events for one PlayerType; any unset event falls
 * back to the manager's default profile.
 */
using AK.Wwise;
using UnityEngine;
using Event = AK.Wwise.Event;

[CreateAssetMenuAttribute(menuName = "Audio/PlayerSoundProfile")]
public class PlayerSoundProfile : SoundProfile
{
    public PlayerType PlayerType;

    public Event WalkFootstepEvent;
    public Event RunFootstepEvent;

    public override void ConstructDictionary()
    {
        EventDict["walk"] = WalkFootstepEvent;
        EventDict["run"] = RunFootstepEvent;
    }
}

/*
 * Plays Wwise events for items, UI and characters by looking up a profile for the material, UI or
 * player type and falling back to a default profile. Awake publishes the static instance and
 * builds every profile's key map and type table, so lookups work only after it runs. Item and
 * character events post on their own GameObjects, while UI events post on the manager's.
 */
using AK.Wwise;
using System.Collections.Generic;
using UnityEngine;
using Event = AK.Wwise.Event;

public class SoundProfileManager : MonoBehaviour
{
    public static SoundProfileManager instance;

    [Header("Profiles")]
    public MaterialSoundProfile DefaultMaterialSoundProfile;
    public List<MaterialSoundProfile> MaterialSoundProfiles = new List<MaterialSoundProfile>();
    /// <summary>
    /// Filled in Awake from the list; two profiles with the same material type make Add throw.
    /// </summary>
    Dictionary<RefinedMaterialType, MaterialSoundProfile> MaterialSoundProfileDictionary = new Dictionary<RefinedMaterialType, MaterialSoundProfile>();

    public UISoundProfile DefaultUISoundProfile;
    public List<UISoundProfile> UISoundProfiles = new List<UISoundProfile>();
    Dictionary<UIType, UISoundProfile> UISoundProfileDictionary = new Dictionary<UIType, UISoundProfile>();

    public PlayerSoundProfile DefaultPlayerSoundProfile;
    public List<PlayerSoundProfile> PlayerSoundProfiles = new List<PlayerSoundProfile>();
    Dictionary<PlayerType, PlayerSoundProfile> PlayerSoundProfileDictionary = new Dictionary<PlayerType, PlayerSoundProfile>();

    [Header("Impact Parameters")]
    public float minVelocity = 3;
    public float maxVelocity = 20;

    void Awake()
    {
        // Set before building, and overwrites any manager published earlier.
        instance = this;
        // The defaults are not in the lists and must be assigned, since Awake calls into them
        // directly.
        DefaultMaterialSoundProfile.ConstructDictionary();
        foreach (MaterialSoundProfile profile in MaterialSoundProfiles)
        {
            profile.ConstructDictionary();
            MaterialSoundProfileDictionary.Add(profile.materialType, profile);
        }

        DefaultUISoundProfile.ConstructDictionary();
        foreach (UISoundProfile profile in UISoundProfiles)
        {
            profile.ConstructDictionary();
            UISoundProfileDictionary.Add(profile.UIType, profile);
        }

        DefaultPlayerSoundProfile.ConstructDictionary();
        foreach(PlayerSoundProfile profile in PlayerSoundProfiles)
        {
            profile.ConstructDictionary();
            PlayerSoundProfileDictionary.Add(profile.PlayerType, profile);
        }
    }

    /// <summary>
    /// Tries the material's own profile, then the default profile, and returns null when neither
    /// has a set event for the key; for example, a known material without a grab event still plays
    /// the default grab.
    /// </summary>
    Event GetSoundEvent(RefinedMaterialType materialType, string key)
    {
        Event soundEvent = null;
        if (MaterialSoundProfileDictionary.ContainsKey(materialType))
        {
            if (!MaterialSoundProfileDictionary[materialType].TryGetEvent(key, out soundEvent))
            {
                DefaultMaterialSoundProfile.TryGetEvent(key, out soundEvent);
            }
        }
        else
        {
            DefaultMaterialSoundProfile.TryGetEvent(key, out soundEvent);
        }

        return soundEvent;
    }

    /// <summary>
    /// Same two-step fallback as the material lookup, keyed by UI type.
    /// </summary>
    Event GetSoundEvent(UIType uiType, string key)
    {
        Event soundEvent = null;
        if (UISoundProfileDictionary.ContainsKey(uiType))
        {
            if (!UISoundProfileDictionary[uiType].TryGetEvent(key, out soundEvent))
            {
                DefaultUISoundProfile.TryGetEvent(key, out soundEvent);
            }
        }
        else
        {
            DefaultUISoundProfile.TryGetEvent(key, out soundEvent);
        }

        return soundEvent;
    }

    /// <summary>
    /// Same two-step fallback, keyed by player type.
    /// </summary>
    Event GetSoundEvent(PlayerType playerType, string key)
    {
        Event soundEvent = null;
        if (PlayerSoundProfileDictionary.ContainsKey(playerType))
        {
            if (!PlayerSoundProfileDictionary[playerType].TryGetEvent(key, out soundEvent))
            {
                DefaultPlayerSoundProfile.TryGetEvent(key, out soundEvent);
            }
        }
        else
        {
            DefaultPlayerSoundProfile.TryGetEvent(key, out soundEvent);
        }

        return soundEvent;
    }

    /// <summary>
    /// Plays nothing when no event resolves; otherwise the item's GameObject gets the event.
    /// </summary>
    public void PlaySoundEvent(ItemComponent item, string key)
    {
        Event soundEvent = GetSoundEvent(item.materialType, key);
        
        if (soundEvent != null)
        {
            soundEvent.Post(item.gameObject);
        }
    }

    public void PlaySoundEvent(UIType type, string key)
    {
        Event soundEvent = GetSoundEvent(type, key);

        if (soundEvent != null)
        {
            soundEvent.Post(gameObject);
        }
    }

    public void PlaySoundEvent(CharacterAnimMovementSounds character, string key)
    {
        // The profile is picked by the component's PlayerType field, not by the key string.
        Event soundEvent = GetSoundEvent(character.type, key);

        if (soundEvent != null)
        {
            soundEvent.Post(character.gameObject);
        }
    }
}

/*
 * Base for audio profiles that map string keys to Wwise events; TryGetEvent finds nothing until a
 * subclass's ConstructDictionary has run.
 */
using AK.Wwise;
using System.Collections.Generic;
using UnityEngine;
using Event = AK.Wwise.Event;

public abstract class SoundProfile : ScriptableObject
{
    protected Dictionary<string, Event> EventDict = new Dictionary<string, Event>();

    public abstract void ConstructDictionary();

    public bool TryGetEvent(string key, out Event soundEvent)
    {
        // A key mapped to an unset event counts as missing, which lets callers fall back to a
        // default.
        if(EventDict.ContainsKey(key) && EventDict[key] != null)
        {
            soundEvent = EventDict[key];
            return true;
        }
        soundEvent = null;
        return false;
    }
}

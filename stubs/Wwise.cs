// Stand-in for Wwise sound events (AK.Wwise): a post is logged and kept instead of played.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AK.Wwise
{
    [Serializable]
    public class Event
    {
        public static readonly List<(string Name, GameObject GameObject)> Posts = new List<(string, GameObject)>();
        public string Name;

        public Event() { }
        public Event(string name) { Name = name; }

        public uint Post(GameObject gameObject)
        {
            Console.WriteLine($"posted {Name} on {gameObject?.name}");
            Posts.Add((Name, gameObject));
            return (uint)Posts.Count;
        }
    }
}

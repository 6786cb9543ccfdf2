/*
 * Scene singleton holding this player's statistics and preferences; the name defaults to "Player".
 */
using System;
using UnityEngine;

public class SaveData : MonoBehaviour
{
    public static SaveData instance;

    [Serializable]
    public class Prefs
    {
        public string Name = "Player";
    }

    public PlayerStats playerStats = new PlayerStats();
    public Prefs playerPrefs = new Prefs();

    void Awake()
    {
        instance = this;
    }
}

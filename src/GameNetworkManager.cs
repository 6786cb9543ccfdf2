/*
 * Scene singleton holding the list of room players and the name-to-prefab table that spawning code
 * reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameNetworkManager : MonoBehaviour
{
    public static GameNetworkManager instance;

    public List<RoomPlayer> RoomPlayers = new List<RoomPlayer>();
    public Dictionary<string, GameObject> spawnablePrefabs = new Dictionary<string, GameObject>();

    void Awake()
    {
        instance = this;
    }
}

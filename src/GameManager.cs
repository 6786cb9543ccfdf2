/*
 * Scene singleton holding level state: points, game flags and each player's stats by name. Start
 * snapshots the statistics' start values. Update links to NetworkCommands.LevelCompleted as soon
 * as that instance appears or changes. OnDestroy removes the link. On level completion the result
 * menu opens after resultDelay, and its return action loads the Lobby scene. CalculateResult turns
 * points into a star count.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several managers wake, the last one wins.
    /// </summary>
    public static GameManager instance;

    public LevelData levelData;
    public Transform[] SpawnLocations;
    public GameObject optionsMenu;
    public ResultMenu resultMenu;
    public float resultDelay = 2;

    public float points;
    public bool GameStarted, CanStartGame, InOptions, ReturningToLobby;
    public Dictionary<string, PlayerStats> allPlayerStats = new Dictionary<string, PlayerStats>();
    NetworkCommands commands;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        SaveData.instance.playerStats.SetStartValues();
        CanStartGame = true;
    }

    void Update()
    {
        // NetworkCommands.instance is set in the local player's Start, which can come later.
        if (NetworkCommands.instance != null && commands != NetworkCommands.instance)
        {
            commands = NetworkCommands.instance;
            commands.LevelCompleted += OnLevelCompleted;
        }
    }

    void OnDestroy()
    {
        // Unsubscribes so the destroyed manager is not called when a later level completes.
        if (commands != null) commands.LevelCompleted -= OnLevelCompleted;
    }

    public void StartGame()
    {
        GameStarted = true;
    }

    public void SetOptions(bool open)
    {
        InOptions = open;
        if (optionsMenu) optionsMenu.SetActive(open);
    }

    /// <summary>
    /// Counts the thresholds reached. Example: with 100, 200 and 300 and 250 points, the result is
    /// 2. The cap keeps the result at 3 even if more thresholds are listed.
    /// </summary>
    public int CalculateResult()
    {
        int stars = 0;
        foreach (float threshold in levelData.starThresholds)
        {
            if (points >= threshold) stars++;
        }
        return Mathf.Min(stars, 3);
    }

    public void UpdatePlayerStats(string name, PlayerStats stats)
    {
        // A repeated name replaces the earlier entry.
        allPlayerStats[name] = stats;
    }

    void OnLevelCompleted()
    {
        resultMenu.ReturnAction = ReturnToLobby;
        // Passes whether this instance is running as server or host, along with the delay before
        // the menu opens.
        StartCoroutine(resultMenu.OpenResultMenu(NetworkServer.active, resultDelay));
    }

    void ReturnToLobby(ResultMenu menu)
    {
        ReturningToLobby = true;
        // Flag set before loading, so other code can tell that the scene change is a return to the
        // lobby.
        SceneManager.LoadScene("Lobby");
    }
}

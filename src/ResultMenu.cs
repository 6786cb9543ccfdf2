/*
 * Shows the end-of-game results after a delay: stars from GameManager's result, a difficulty label
 * from the room's player count, a points counter easing toward the final score, and a best-player
 * line per statistic. When isServer is false the return button is disabled; otherwise
 * InvokeReturnAction disables it and runs ReturnAction if one is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ResultMenu : MonoBehaviour
{
    public GameObject Panel;

    public Transform StarContainer;
    public GameObject StarPrefab;

    public Button returnButton;

    public TextMeshProUGUI TitleText;
    public TextMeshProUGUI PointsText;
    public TextMeshProUGUI DifficultyText;
    float points = 0;

    [Space]
    public TextMeshProUGUI ReceptionistText;
    public TextMeshProUGUI CrafterText;
    public TextMeshProUGUI RefinerText;
    public TextMeshProUGUI GathererText;
    public TextMeshProUGUI AssemblerText;
    public TextMeshProUGUI FaintsText;

    public Action<ResultMenu> ReturnAction;

    void Awake()
    {
        Panel.SetActive(false);
    }

    void Start()
    {
    }

    void Update()
    {
        if (Panel.activeSelf)
        {
            // Each frame closes 10% of the remaining gap, so counting from 0 toward 100 shows 10,
            // then 19, then 27.
            points = Mathf.Lerp(points, GameManager.instance.points, .1f);
            // Snaps to the total once within one point, since the lerp alone only approaches it; a
            // total below the shown value gives a negative gap and also snaps at once.
            points = (GameManager.instance.points - points) < 1 ? GameManager.instance.points : points;
            PointsText.text = ((int)points).ToString();
        }
    }

    public IEnumerator OpenResultMenu(bool isServer, float delay)
    {
        // This is a coroutine, so the caller must start it with StartCoroutine; nothing is shown
        // until the delay passes.
        yield return new WaitForSeconds(delay);
        Cursor.lockState = CursorLockMode.None;
        Panel.SetActive(true);

        int result = GameManager.instance.CalculateResult();
        // Zero stars changes the title; other results keep the title already set on the panel.
        if (result == 0)
        {
            TitleText.text = "Oh No...";
        }
        int playerCount = GameNetworkManager.instance.RoomPlayers.Count;
        // Four or more players gives Party, two or three gives Band, and one or none gives Solo.
        if (playerCount > 3)
        {
            DifficultyText.text = "Party";
        }
        else if (playerCount > 1)
        {
            DifficultyText.text = "Band";
        }
        else
        {
            DifficultyText.text = "Solo";
        }

        // Three stars are always built; a result of 2 animates the first two at 0.2s and 0.5s and
        // leaves the third unfilled.
        for (int i = 0; i < 3; i++)
        {
            GameObject star = Instantiate(StarPrefab, StarContainer);
            if (result > i)
            {
                star.GetComponent<ResultStar>().Invoke("PlayAnimation", .2f + i * 0.3f);
            }
            else
            {
                star.GetComponent<ResultStar>().SetFillImage(false);
            }
        }

        // Each role line names whoever gained most of one statistic, matched to SaveData's
        // statistic by ID.
        KeyValuePair<string, float> ReceptionistMax = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.OrdersManaged);
        SetStatText(ReceptionistText, ReceptionistMax.Key, "Receptionist", "Orders Managed", ReceptionistMax.Value);
        KeyValuePair<string, float> CrafterMax = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.ComponentsCrafted);
        SetStatText(CrafterText, CrafterMax.Key, "Crafter", "Components Crafted", CrafterMax.Value);
        KeyValuePair<string, float> RefinerMax = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.MaterialsRefined);
        SetStatText(RefinerText, RefinerMax.Key, "Refiner", "Materials Refined", RefinerMax.Value);
        KeyValuePair<string, float> GathererMax = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.RawMaterialsGathered);
        SetStatText(GathererText, GathererMax.Key, "Gatherer", "Materials Gathered", GathererMax.Value);
        KeyValuePair<string, float> AssemblerMax = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.ComponentsConnected);
        SetStatText(AssemblerText, AssemblerMax.Key, "Assembler", "Connections", AssemblerMax.Value);
        KeyValuePair<string, float> FaintMax = GetMaxValue(GameManager.instance.allPlayerStats, SaveData.instance.playerStats.Faints);
        SetStatText(FaintsText, FaintMax.Key, "Most Clumsy", "Faints", FaintMax.Value);

        // Clients see a disabled waiting button, while on the host the button keeps its state.
        if(!isServer)
        {
            SetReturnButton("Waiting on host", false);
        }
    }

    public void InvokeReturnAction()
    {
        SetReturnButton("Returning...", false);
        ReturnAction?.Invoke(this);
    }

    void SetReturnButton(string text, bool interactable)
    {
        returnButton.GetComponentInChildren<TextMeshProUGUI>().text = text;
        returnButton.interactable = interactable;
    }

    /// <summary>
    /// Returns the player whose matching statistic grew most above its start value, with that gain;
    /// for example, gains of 3 and 5 pick the second player with 5. Ties keep the first player
    /// found, and a gain of 0 still beats the starting -1. An empty dictionary gives an empty name
    /// with -1.
    /// </summary>
    public KeyValuePair<string, float> GetMaxValue(Dictionary<string, PlayerStats> stats, PlayerStats.PlayerStatistic targetStatistic)
    {
        string entityWithMaxScore = "";
        float maxScore = -1;

        foreach (var entity in stats)
        {
            foreach (var stat in entity.Value.PackPlayerStats())
            {
                if ((stat.Value.ID == targetStatistic.ID) && (stat.Value.value - stat.Value.GetStartValue() > maxScore))
                {
                    Debug.Log(stat.Value.value.ToString() + " | " + stat.Value.GetStartValue().ToString());
                    maxScore = stat.Value.value - stat.Value.GetStartValue();
                    entityWithMaxScore = entity.Key;
                    // Stops scanning this player's statistics after the first match that sets a
                    // new maximum.
                    break; // Assuming each entity can only have one instance of the specified statistic
                }
            }
        }

        return new KeyValuePair<string, float>(entityWithMaxScore, maxScore);
    }

    void SetStatText(TextMeshProUGUI statText, string playerName, string title, string achievementString, float value)
    {
        statText.text = title + " - " + playerName;
        statText.transform.GetChild(0).GetComponentInChildren<TextMeshProUGUI>().text = value.ToString() + " " + achievementString;
    }
}

/*
 * A serializable set of seven named player statistics. Each one keeps an ID, a running value and a
 * start value copied by SetStartValues. UpdateStatistic adds to every statistic whose ID matches
 * and ignores unknown IDs. PackPlayerStats maps IDs to the same statistic objects.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerStats
{
    [Serializable]
    public class PlayerStatistic
    {
        public string ID;
        public float value;
        public float startValue;

        public float GetStartValue()
        {
            return startValue;
        }
    }

    public PlayerStatistic OrdersManaged = New("OrdersManaged");
    public PlayerStatistic ComponentsCrafted = New("ComponentsCrafted");
    public PlayerStatistic MaterialsRefined = New("MaterialsRefined");
    public PlayerStatistic RawMaterialsGathered = New("RawMaterialsGathered");
    public PlayerStatistic ComponentsConnected = New("ComponentsConnected");
    public PlayerStatistic Faints = New("Faints");
    public PlayerStatistic Throws = New("Throws");

    static PlayerStatistic New(string id)
    {
        return new PlayerStatistic { ID = id };
    }

    /// <summary>
    /// A new array is built on each access from the current field values.
    /// </summary>
    PlayerStatistic[] All => new[] { OrdersManaged, ComponentsCrafted, MaterialsRefined, RawMaterialsGathered, ComponentsConnected, Faints, Throws };

    // Called when a level begins, so gains are measured from there.
    public void SetStartValues()
    {
        foreach (PlayerStatistic s in All) s.startValue = s.value;
    }

    public void UpdateStatistic(string id, float amount)
    {
        foreach (PlayerStatistic s in All)
        {
            // The loop does not stop at a match, so every statistic sharing the ID is updated.
            if (s.ID == id) s.value += amount;
        }
    }

    public void UpdateStatistic(PlayerStatistic statistic, float amount)
    {
        UpdateStatistic(statistic.ID, amount);
    }

    public Dictionary<string, PlayerStatistic> PackPlayerStats()
    {
        Dictionary<string, PlayerStatistic> stats = new Dictionary<string, PlayerStatistic>();
        // Holds references, so later updates show through the returned dictionary.
        foreach (PlayerStatistic s in All) stats[s.ID] = s;
        return stats;
    }
}

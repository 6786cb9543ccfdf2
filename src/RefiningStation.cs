/*
 * Workstation base that adds one to a player's MaterialsRefined statistic through NetworkCommands.
 */
using Mirror;

public class RefiningStation : Workstation
{
    public void UpdateRefiningStat(NetworkConnection conn)
    {
        NetworkCommands.instance.UpdateStatistic(conn, SaveData.instance.playerStats.MaterialsRefined.ID, 1);
    }
}

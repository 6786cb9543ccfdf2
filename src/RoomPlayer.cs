/*
 * Networked lobby player with a display name, an in-game flag and an index.
 */
using Mirror;

public class RoomPlayer : NetworkBehaviour
{
    public string DisplayName;
    public bool InGame;
    public int playerIndex;
}

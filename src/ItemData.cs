/*
 * Holds an array of item codes and an array of network identities, stored as the constructor
 * receives them.
 */
using Mirror;

public struct ItemData
{
    public string[] itemCodes;
    public NetworkIdentity[] itemIdentities;

    public ItemData(string[] itemCodes, NetworkIdentity[] itemIdentities)
    {
        this.itemCodes = itemCodes;
        this.itemIdentities = itemIdentities;
    }
}

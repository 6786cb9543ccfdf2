/*
 * Order asset whose itemPrefab sets the component set that a delivered item must match.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Orders/CustomOrder")]
public class CustomOrder : Order
{
    public GameObject itemPrefab;
}

/*
 * Spawns orders on the server at a fixed interval. Start picks the server-side OrderManager.
 * Update counts elapsed time and, once the level's interval is reached, resets the timer and
 * spawns a random normal order if the game has started.
 */
using UnityEngine;
using Mirror;

public class OrderStation : NetworkBehaviour
{
    public float currentTimer = 0.0f;
    public OrderManager manager;

    public GameObject customerPrefab;

    public Transform enterPoint;
    public Transform waitPoint;
    public Transform pickupPoint;
    public Transform exitPoint;



    void Start()
    {
        if (!isServer) return;

        foreach(OrderManager orderManager in FindObjectsOfType<OrderManager>())
        {
            if (orderManager.isServer)
            {
                manager = orderManager;
                return;
            }
        }
    }

    void Update()
    {
        if (!isServer) return;

        currentTimer += Time.deltaTime;
        if (currentTimer >= GameManager.instance.levelData.interval)
        {
            // Resetting to zero drops any overshoot, and the timer resets even before the game
            // starts.
            currentTimer = 0.0f;
            if (GameManager.instance.GameStarted) manager.SpawnOrder(GameManager.instance.levelData.GetNormalOrders()[Random.Range(0, GameManager.instance.levelData.GetNormalOrders().Count)].order);
        }
    }
}

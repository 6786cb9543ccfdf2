/*
 * A networked customer who waits at the station with one order, then walks out. Initialize must
 * run before the object is used. It stores the order, paper and route, starts the timer and
 * subscribes to the paper's OnHold, so picking the paper up raises OnOrderTaken once. Update moves
 * toward the current target. On the server it fails the order when time runs out. Interact checks
 * a held item against the order and, on a match, awards points, updates the statistic and removes
 * the held object. CompleteOrder points the customer at the exit, and Update destroys the customer
 * on arrival.
 */
using System;
using System.Linq;
using Mirror;
using UnityEngine;

public class Customer : NetworkBehaviour, IInteractable
{
    public float speed = 2;
    /// <summary>
    /// x is the start time, y the seconds allowed and z the start minus now, so z is zero or
    /// negative. Example: start 10, allowed 60; at time 40 z is -30 and y+z is 30 seconds left; at
    /// time 70 y+z reaches 0 and the order fails.
    /// </summary>
    public Vector3 orderTimes;
    public Action<Customer, OrderData> OnOrderTaken, OnOrderCompleted;

    OrderData orderData;
    OrderPaper paper;
    Transform target, exitPoint;
    bool leaving;

    public void Initialize(OrderData data, OrderPaper orderPaper, Transform waitPoint, Transform exit)
    {
        orderData = data;
        paper = orderPaper;
        target = waitPoint;
        exitPoint = exit;
        orderTimes = new Vector3(Time.time, data.baseOrder.GivenTime, 0);
        // Paired with the removals in TakeOrder and CompleteOrder, so the handler fires at most
        // once.
        paper.OnHold += TakeOrder;
    }

    void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
    }

    void Update()
    {
        // Before Initialize, target is null and the customer neither moves nor times out.
        if (!target) return;
        transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);

        if (leaving)
        {
            // Exact equality is reached because MoveTowards returns the target itself once it is
            // within one step.
            if (transform.position == target.position) NetworkServer.Destroy(gameObject);
            return;
        }

        orderTimes.z = orderTimes.x - Time.time;
        // Only the server judges the timeout, so a failed order is completed once and not on every
        // client.
        if (isServer && orderTimes.y + orderTimes.z <= 0) CompleteOrder(false);
    }

    void TakeOrder(PlayerControl player)
    {
        // Unsubscribes first, so later pickups of the same paper do not raise OnOrderTaken again.
        paper.OnHold -= TakeOrder;
        OnOrderTaken?.Invoke(this, orderData);
    }

    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        // A leaving customer or an empty hand is ignored; parameters[0] is the held object.
        if (leaving || orderData == null || parameters == null || !parameters[0]) return null;

        // The caller's client connection is used to send the warning, the statistic and the hold
        // removal to that player only.
        NetworkConnection conn = caller.GetComponent<NetworkIdentity>().connectionToClient;
        Item item = parameters[0].GetComponent<Item>();
        if (!item || !MeetsOrder(item))
        {
            NetworkCommands.instance.ShowWarningText(conn, "That's not what I ordered!", 1f);
            return null;
        }

        // Example: an order of size 3 adds 30 points.
        GameManager.instance.points += orderData.size * 10;
        NetworkCommands.instance.UpdateStatistic(conn, SaveData.instance.playerStats.OrdersManaged.ID, 1);
        // The held object is removed on the delivering player's client before the order closes.
        DestroyHoldObject(conn);
        CompleteOrder(true);
        return null;
    }

    public GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        return null;
    }

    bool MeetsOrder(Item item)
    {
        // Custom orders compare ItemCodes, which are sorted part strings, so the parts must be the
        // same but their child order does not matter.
        if (orderData.orderType == OrderType.Custom) return item.ItemCode == orderData.referenceItem.GetComponent<Item>().ItemCode;

        GenericRequirements requirements = orderData.genericOrder.requirements;
        // Generic orders need at least size parts, and each requirement must be met by at least
        // amount parts. A Specific flag set to false makes that field match anything. Example:
        // with amount 2, MaterialSpecific Iron and the other flags off, an iron sword and an iron
        // handle pass.
        return item.Components.Count >= requirements.size && requirements.componentRequirements.All(r => item.Components.Count(g =>
        {
            ItemComponent c = g.GetComponent<ItemComponent>();
            return (!r.MaterialSpecific || c.materialType == r.materialtype) && (!r.ComponentSpecific || c.componentType == r.componentType)
                && (!r.EnchantmentSpecific || c.enchantmentType == r.enchantmentType);
        }) >= r.amount);
    }

    void CompleteOrder(bool completed)
    {
        // Set first, so Update stops the timer and Interact refuses further items.
        leaving = true;
        target = exitPoint;
        paper.OnHold -= TakeOrder;
        // Runs for success and timeout alike.
        OnOrderCompleted?.Invoke(this, orderData);
        if (paper) NetworkServer.Destroy(paper.gameObject);
        // Only custom orders carry a reference item, the hidden copy that ItemCode is compared
        // against.
        if (orderData.referenceItem) Destroy(orderData.referenceItem);
        NetworkCommands.instance.LogMessage(completed ? $"{name}'s order #{orderData.baseOrder.orderNumber} is complete!" : $"{name} left without order #{orderData.baseOrder.orderNumber}");
    }

    [TargetRpc]
    void DestroyHoldObject(NetworkConnection conn)
    {
        conn.identity.GetComponent<PlayerControl>().DestroyHoldObject();
    }
}

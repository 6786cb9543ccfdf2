/*
 * Level asset holding the order interval, orders with a per-level key flag, and the points needed
 * for each star.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelData : ScriptableObject
{
    [Serializable]
    public class LevelOrder
    {
        public Order order;
        public bool keyOrder;
    }

    public float interval = 30;
    public List<LevelOrder> orders = new List<LevelOrder>();
    public float[] starThresholds = { 100, 200, 300 };

    public List<LevelOrder> GetNormalOrders()
    {
        // An order is normal only if neither the level entry nor the order asset marks it as key.
        return orders.FindAll(o => !o.keyOrder && !o.order.KeyOrder);
    }
}

/*
 * Packages an order with its reference item, size and customer name, placing it in the generic or
 * custom slot according to its runtime type.
 */
using UnityEngine;

[System.Serializable]

public class OrderData
{
    public bool keyOrder;

    public Order baseOrder;
    public CustomOrder customOrder;
    public GenericOrder genericOrder;

    public GameObject referenceItem;
    public OrderType orderType;

    public int size;
    public string customerName;

    public OrderData() { }
    public OrderData(Order order, GameObject referenceItem, int size, string customerName)
    {
        this.referenceItem = referenceItem;
        this.size = size;
        this.customerName = customerName;

        if(order is GenericOrder)
        {
            orderType = OrderType.Generic;
            genericOrder = order as GenericOrder;
        }
        else if(order is CustomOrder)
        {
            orderType = OrderType.Custom;
            customOrder = order as CustomOrder;
        }

        // For a missing order, Unity's null check leaves baseOrder null and keyOrder false; an
        // order of neither subtype keeps the default orderType.
        if (order)
        {
            baseOrder = order;
            keyOrder = order.KeyOrder;
        }
    }
}

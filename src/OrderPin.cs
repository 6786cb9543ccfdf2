/*
 * Shows a pinned order's number, customer, key icon and live countdown, and ties the visibility of
 * a 'Model' child to customer events. Taking the order shows the model once. Completing it hides
 * the model, removes both handlers and clears the stored customer, so Update stops refreshing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OrderPin : MonoBehaviour
{
    public TextMeshProUGUI OrderNumber;
    public TextMeshProUGUI Name;
    public TextMeshProUGUI Time;

    public GameObject KeyIcon;

    public bool Subsribed;

    private Customer customerRef;
    private Color timeColor;

    private void Awake()
    {
        // The Time field shadows UnityEngine.Time here; its starting colour is cached so each new
        // subscription undoes the red warning.
        timeColor = Time.color;
    }

    public void SubsribeToOrder(Customer customer, OrderData orderData)
    {
        Subsribed = true;

        OrderNumber.text = "Order #" + orderData.baseOrder.orderNumber;
        Name.text = customer.name;
        Time.text = (customer.orderTimes.y + customer.orderTimes.z) + "";
        Time.color = timeColor;

        KeyIcon.SetActive(orderData.keyOrder);

        customerRef = customer;
        customer.OnOrderTaken += TurnOnOrder;
        customer.OnOrderCompleted += UnsubsribeToOrder;
    }

    public void TurnOnOrder(Customer customer, OrderData orderData)
    {
        customer.OnOrderTaken -= TurnOnOrder;
        transform.Find("Model").gameObject.SetActive(true);
    }
    public void UnsubsribeToOrder(Customer customer, OrderData orderData)
    {
        Subsribed = false;
        customer.OnOrderTaken -= TurnOnOrder;
        transform.Find("Model").gameObject.SetActive(false);
        customer.OnOrderCompleted -= UnsubsribeToOrder;
        customerRef = null;
    }

    private void Update()
    {
        if (customerRef)
        {
            // Remaining time is orderTimes.y plus z, truncated; at 20 or less the text turns red
            // until the next subscription resets it.
            int currentTime = (int)(customerRef.orderTimes.y + customerRef.orderTimes.z);
            Time.text = currentTime + "";

            if(currentTime <= 20)
            {
                Time.color = new Color(.96f, .4f, .4f, 1);
            }
        }
    }
}

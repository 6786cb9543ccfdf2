/*
 * Fills in an order slip from its OrderData. For a custom order it creates a render texture shown
 * on a child RawImage, plus a camera that frames the target item. For a generic order it writes
 * one line for the minimum size and one per requirement, then resizes and tilts each line. Both
 * paths then write the order number and customer name, set the key-order icon and register the
 * highlight. Initialize expects orderData and Id to be set first, and target as well when a custom
 * order is to be framed.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OrderPaper : CraftingItem
{
    [HideInInspector] public GameObject target;
    [HideInInspector] public RenderTexture renderTexture;
    public GameObject cameraPrefab;
    [HideInInspector] public Camera itemCamera;

    public OrderType orderType;

    [HideInInspector] public OrderData orderData;
    [HideInInspector] public int Id;

    public TextMeshProUGUI orderText;
    public TextMeshProUGUI orderTypeText;
    public TextMeshProUGUI orderTimeText;
    
    public GameObject customOrderImage;

    public Transform genericOrderContainer;
    public GameObject TextElementPrefab;

    public GameObject KeyOrderIcon;

    public void Initialize()
    {
        if (orderData != null) orderType = orderData.orderType;
       
        switch (orderType)
        {
            case OrderType.Custom:
                customOrderImage.SetActive(true);

                // A 256x256 colour target with a 16-bit depth buffer that the item camera renders
                // into.
                renderTexture = new RenderTexture(256, 256, 16, RenderTextureFormat.ARGB32);
                renderTexture.Create();
                renderTexture.name = "TempRenderTexture";

                GetComponentInChildren<RawImage>().texture = renderTexture;

                // Set the camera to look at the target
                itemCamera = Instantiate(cameraPrefab, transform).GetComponent<Camera>();
                itemCamera.targetTexture = renderTexture;


            if (target)
            {
                Item item = target.GetComponent<Item>();
                // Move the camera to the photo position
                item.bounds = new Bounds(item.transform.position + item.midpoint,item.bounds.size);

                // Calculate the appropriate zoom distance based on the bounds of the object
                float zoomOutFactor = 1.0f; // Adjust this factor to control the zoom out distance
                Vector3 boundsSize = item.bounds.size;
                float maxDimension = Mathf.Max(boundsSize.x, boundsSize.y, boundsSize.z);
                float heightAtUnitDistance = 2f * Mathf.Tan(0.5f * Mathf.Deg2Rad * itemCamera.fieldOfView);
                // Gives the distance at which the largest dimension fills the vertical view. With
                // a 60 degree field of view the unit-distance height is about 1.155, so a size of
                // 2 gives about 1.73, and the half-size added next brings it to about 2.73.
                float zoomDistance = zoomOutFactor * maxDimension / heightAtUnitDistance;

                // Add some extra distance to account for the object's size
                zoomDistance += 0.5f * maxDimension;

                // Places the camera zoomDistance units along the target's negative forward axis.
                itemCamera.transform.position = target.transform.position - zoomDistance * target.transform.forward;

                // Set the rotation of the camera to always look at the target
                itemCamera.transform.LookAt(target.transform, target.transform.up);
                // After parenting, localPosition is relative to the item, so the offset below is
                // applied along the item's local axes.
                itemCamera.transform.parent = item.transform;
                Vector3 centerOffset = Vector3.zero;

                // Scales the offset on the shorter axis by the ratio of the two sizes: for a size
                // of 1 by 2, fractionX is 0.5 and fractionY is 1.
                float fractionX = boundsSize.x < boundsSize.y ? boundsSize.x / boundsSize.y : 1;
                float fractionY = boundsSize.y < boundsSize.x ? boundsSize.y / boundsSize.x : 1;
                centerOffset = new Vector3((item.bounds.center.x - item.transform.position.x) * fractionX, (item.bounds.center.y - item.transform.position.y) * fractionY, 0);

                itemCamera.transform.localPosition += centerOffset;
            }
                break;
            case OrderType.Generic:
                genericOrderContainer.gameObject.SetActive(true);
                // This branch reads orderData.genericOrder directly, so orderData must be present.
                GenericOrder orderRequest = orderData.genericOrder;

                // Initialize the requirement size
                GameObject reqText = Instantiate(TextElementPrefab, genericOrderContainer);
                TextMeshProUGUI sizeText = reqText.GetComponent<TextMeshProUGUI>();
                sizeText.text = "- At least " + orderRequest.requirements.size + " components";


                foreach (GenericRequirements.GenericRequirement requirement in orderRequest.requirements.componentRequirements)
                {
                    // Initialize the component requirements

                    GameObject reqListElem = Instantiate(TextElementPrefab, genericOrderContainer);
                    string baseText = "- ";
                    baseText += requirement.amount + " ";

                    // Builds text such as '- 2 Iron Swords' for amount 2, material Iron and
                    // component Sword. Without a component type the word is Component or
                    // Components, and enchantment None adds nothing.
                    if (requirement.MaterialSpecific)
                    {
                        baseText += AddSpaces(requirement.materialtype.ToString()) + " ";
                    }
                    if (requirement.EnchantmentSpecific)
                    {
                        if(requirement.enchantmentType != EnchantmentType.None)
                        {
                            baseText += requirement.enchantmentType.ToString() + " ";
                        }
                    }
                    if (requirement.ComponentSpecific)
                    {
                        baseText += AddSpaces( requirement.componentType.ToString()) + AddS(requirement.amount);
                    }
                    else
                    {
                        baseText += "Component" + AddS(requirement.amount);
                    }

                    baseText = baseText.TrimEnd();
                    reqListElem.GetComponent<TextMeshProUGUI>().text = baseText;
                }
                // We don't always get the accurate width and height of our text elements, so it's important to force update our canvases
                Canvas.ForceUpdateCanvases();

                foreach(Transform child in genericOrderContainer)
                {
                    TextMeshProUGUI text = child.GetComponent<TextMeshProUGUI>();
                    // Each line's height becomes its text bounds height plus this 0.15 padding;
                    // the width is kept.
                    float offset = .15f;
                    // Make it smaller/bigger dependent on the amount of lines
                    text.rectTransform.sizeDelta = new Vector2(text.rectTransform.sizeDelta.x, text.textBounds.size.y + offset);
                    
                    // Integer Random.Range excludes the upper bound, so the tilt is -2, -1, 0 or 1
                    // degrees.
                    text.rectTransform.localEulerAngles = new Vector3(0, 0, Random.Range(-2,2));
                }

                break;
            default:
                break;
        }
        orderText.text = "ORDER #" + Id;
        orderTypeText.text = orderData.customerName;

        KeyOrderIcon.SetActive(orderData.keyOrder);

        InteractableOutline.Interactable.InitializeHighlight(this.gameObject);
    }
    
    public string AddSpaces(string line)
    {
        // Expects a non-empty string and puts a space before each later uppercase letter, so
        // 'IronBar' becomes 'Iron Bar'.
        string newLine = line[0].ToString();
        for (int i = 1; i < line.Length; i++)
        {
            if (char.IsUpper(line[i])) newLine += " ";

            newLine += line[i];
        }

        return newLine;
    }

    public string AddS(int amount)
    {
        // An amount of 1 or less gives no suffix, so 1 reads 'Sword' and 3 reads 'Swords'.
        if (amount <= 1) return "";
        return "s";
    }

    private void LateUpdate()
    {
    }
}

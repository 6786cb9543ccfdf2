using System.Collections.Generic;
using UnityEngine;

// Mono behaviour class for spawning UI stuff in game
public class UISpawner : MonoBehaviour
{
    public static UISpawner instance;
    // Prefab game objects for UI
    public GameObject WheelPrefab;

    public GameObject WarningIndicatorPrefab;

    public GameObject OrderUIPrefab;
    
    List<TargetIndicator> targetIndicators = new List<TargetIndicator>();

    private void Awake()
    {
        if(instance == null) {
            instance = this;
        }
        else {
            Destroy(this);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if(targetIndicators.Count > 0) {
            foreach(TargetIndicator t in targetIndicators) {
                t.UpdateIndicator();
            }
        }
    }

    // Function for spawning an option selection wheel
    public GameObject SpawnOptionsWheel(CraftingStation ws, GameObject argument, GameObject caller)
    {
        // Instantiate the option wheel in the worktable's "Canvas" component
        GameObject ow = Instantiate(WheelPrefab, ws.transform.Find("Canvas").transform);
        OptionWheel wheel = ow.GetComponent<OptionWheel>();

        // Moves the work table's UI canvas to the point the player is looking at
        ws.transform.Find("Canvas").transform.position = caller.GetComponent<PlayerControl>().hit.point;

        // Scales the option wheel
        RectTransform optionRectTransform = wheel.GetComponent<RectTransform>();
        optionRectTransform.localScale = optionRectTransform.localScale * 0.003f;

        Transform canvasT = ws.transform.Find("Canvas").transform;
        canvasT.LookAt(2 * canvasT.position - caller.GetComponent<PlayerMovement>().Head.transform.position);
        wheel.SpawnButtons(ws, argument, caller);

        // returns the instantiated prefabs (option wheel)
        return ow;
    }

    public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, Sprite sprite = null) {
        TargetIndicator t = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
        t.transform.localPosition += new Vector3(-5000, -5000);
        t.InitializeIndicator(target, Camera.main, GetComponent<Canvas>(), offset, color, sprite);

        targetIndicators.Add(t);

        return t;
    }

    public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, string text)
    {
        TargetIndicator t = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
        t.transform.localPosition += new Vector3(-5000, -5000);
        t.InitializeIndicator(target, Camera.main, GetComponent<Canvas>(), offset, color, text);

        targetIndicators.Add(t);

        return t;
    }

    public TargetIndicator AddTargetIndicator(Vector3 position, Vector3 offset, Color color, string text)
    {
        TargetIndicator t = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
        t.transform.localPosition += new Vector3(-5000, -5000);
        t.InitializeIndicator(position, Camera.main, GetComponent<Canvas>(), offset, color, text);

        targetIndicators.Add(t);

        return t;
    }

    public void RemoveTargetIndicator(TargetIndicator indicator) {
        targetIndicators.Remove(indicator);
        Destroy(indicator.gameObject);
    }
}

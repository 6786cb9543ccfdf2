/*
 * Scene-wide spawner for UI, reached through the static instance. It builds option wheels on a
 * station's own canvas, which it moves to the point the player's view hits and turns relative to
 * the player's head. It also creates target indicators under its own Canvas, keeps them in a list,
 * refreshes each one every frame and destroys them on request.
 */
using System.Collections.Generic;
using UnityEngine;

// Mono behaviour class for spawning UI stuff in game
public class UISpawner : MonoBehaviour
{
    /// <summary>
    /// The first UISpawner to run Awake keeps this; any later one removes its own component.
    /// </summary>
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
            // Indicators stay here, and are updated each frame, until RemoveTargetIndicator takes
            // them out.
            foreach(TargetIndicator indicator in targetIndicators) {
                indicator.UpdateIndicator();
            }
        }
    }

    // Function for spawning an option selection wheel
    public GameObject SpawnOptionsWheel(CraftingStation station, GameObject argument, GameObject caller)
    {
        // Instantiate the option wheel in the worktable's "Canvas" component
        GameObject wheelObject = Instantiate(WheelPrefab, station.transform.Find("Canvas"));
        OptionWheel wheel = wheelObject.GetComponent<OptionWheel>();

        // Moves the work table's UI canvas to the point the player is looking at
        station.transform.Find("Canvas").position = caller.GetComponent<PlayerControl>().hit.point;

        // Scales the option wheel
        RectTransform optionRectTransform = wheel.GetComponent<RectTransform>();
        // A prefab at scale 1 ends at 0.003, shrinking canvas-sized UI to world-space size.
        optionRectTransform.localScale = optionRectTransform.localScale * 0.003f;

        Transform canvas = station.transform.Find("Canvas");
        // Looks at the head position mirrored through the canvas, so the canvas's forward axis
        // points away from the head; with the canvas at (0,0,2) and the head at (0,0,0) it looks
        // at (0,0,4).
        canvas.LookAt(2 * canvas.position - caller.GetComponent<PlayerMovement>().Head.transform.position);
        wheel.SpawnButtons(station, argument, caller);

        // returns the instantiated prefabs (option wheel)
        return wheelObject;
    }

    /// <summary>
    /// The three overloads differ only in target, an object or a fixed position, and in label, a
    /// sprite or text; all use this Canvas and Camera.main and register the indicator.
    /// </summary>
    public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, Sprite sprite = null) {
        TargetIndicator indicator = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
        // Starts the new indicator 5000 units left of and below its spawn point before
        // InitializeIndicator runs.
        indicator.transform.localPosition += new Vector3(-5000, -5000);
        indicator.InitializeIndicator(target, Camera.main, GetComponent<Canvas>(), offset, color, sprite);

        targetIndicators.Add(indicator);

        return indicator;
    }

    public TargetIndicator AddTargetIndicator(GameObject target, Vector3 offset, Color color, string text)
    {
        TargetIndicator indicator = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
        indicator.transform.localPosition += new Vector3(-5000, -5000);
        indicator.InitializeIndicator(target, Camera.main, GetComponent<Canvas>(), offset, color, text);

        targetIndicators.Add(indicator);

        return indicator;
    }

    public TargetIndicator AddTargetIndicator(Vector3 position, Vector3 offset, Color color, string text)
    {
        TargetIndicator indicator = Instantiate(WarningIndicatorPrefab, GetComponent<Canvas>().transform).GetComponent<TargetIndicator>();
        indicator.transform.localPosition += new Vector3(-5000, -5000);
        indicator.InitializeIndicator(position, Camera.main, GetComponent<Canvas>(), offset, color, text);

        targetIndicators.Add(indicator);

        return indicator;
    }

    public void RemoveTargetIndicator(TargetIndicator indicator) {
        // Taken out of the list before destruction so Update no longer calls it.
        targetIndicators.Remove(indicator);
        Destroy(indicator.gameObject);
    }
}

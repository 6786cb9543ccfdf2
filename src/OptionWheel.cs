/*
 * A radial menu built around a crafting station's options. SpawnButtons creates one slice and one
 * OptionChoice per option and places the input on the station. Every frame, Update turns the
 * cursor's angle around the menu centre into a selected slice and animates the highlight.
 * Releasing the left mouse button or losing window focus ends the menu, either firing the selected
 * option's event or stopping the station's crafting, and the wheel then destroys itself.
 * SpawnButtons must run before the first Update, since Update reads workstation and user.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptionWheel : MonoBehaviour
{
    public OptionChoice OptionPrefab;
    public GameObject CirclePart;
    List<GameObject> CircleParts;

    public OptionChoice SelectedOption;
    public List<OptionChoice> Options;

    public GameObject Argument;
    GameObject user;

    public CraftingStation workstation;

    public void SpawnButtons(CraftingStation station, GameObject argument, GameObject caller)
    {
        CircleParts = new List<GameObject>();
        for (int i = 0; i < station.Options.Length; i++)
        {
            // Options go clockwise from the top. With four options, sliceAngle is π/2 and option 1
            // sits at rad π/2, placed at (100, 0) right of centre. Each background ring fills 1/n
            // of a circle and is rotated so its slice is centred on its option.
            float sliceAngle = 2 * Mathf.PI / station.Options.Length;
            float rad = sliceAngle * i;
            GameObject circlePart = Instantiate(CirclePart, transform);
            circlePart.transform.Find("BG").GetComponent<Image>().fillAmount = (1.0f / station.Options.Length);
            circlePart.transform.localEulerAngles = new Vector3(0, 0, (-rad + sliceAngle/2) * 180 / Mathf.PI);
            CircleParts.Add(circlePart);
            OptionChoice option = Instantiate(OptionPrefab, transform);
            option.transform.localPosition = new Vector3(Mathf.Sin(rad), Mathf.Cos(rad)) * 100;
            option.SetOption(station.Options[i].image, station.Options[i].Text, station.Options[i].Color, station.Options[i]);
            option.MyOptionWheel = this;
            Options.Add(option);
        }

        // The argument is also written onto the station, and ClickEnd clears it there again.
        station.Argument = argument;
        this.Argument = argument;
        workstation = station;
        user = caller;
    }

    void Update()
    {
        Transform canvas = workstation.transform.Find("Canvas");
        // Turns the canvas so its forward axis points directly away from the user's head.
        canvas.LookAt(2 * canvas.position - user.GetComponent<PlayerMovement>().Head.transform.position);
        Vector2 point = Camera.main.WorldToScreenPoint(canvas.position);
        Vector2 cursorPosition = Input.mousePosition;
        float sliceAngle = 2 * Mathf.PI / Options.Count;
        float halfSlice = sliceAngle / 2;
        // π minus the cursor angle turns the counterclockwise screen angle into a clockwise one.
        // Shifting by a quarter turn puts 0 at the top, and adding half a slice centres each
        // option in its range. With four options, a cursor straight up gives π/2, then 0, then
        // π/4, so index 0; a cursor to the right gives π, then π/2, then 3π/4, so index 1.
        float rad = 2 * Mathf.PI - (Mathf.Atan2(cursorPosition.y - point.y, cursorPosition.x - point.x) + Mathf.PI);
        rad += -(Mathf.PI/ 2) + halfSlice;
        if (rad < 0) rad += 2 * Mathf.PI;
        if (rad >= 2 * Mathf.PI) rad -= 2 * Mathf.PI;

        int selectedIndex = (int)(rad / sliceAngle);

        // if mouse is in middle
        if (Vector2.Distance(point, cursorPosition) * Vector3.Distance(user.GetComponent<PlayerMovement>().Head.transform.position, canvas.position) < 70)
        {
            // The screen distance is multiplied by the head-to-canvas distance, so the size of
            // this dead zone depends on how far the viewer stands.
            selectedIndex = -1;
        }

        if(selectedIndex == -1)
        {
            SelectedOption = null;
        }

        for (int i = 0; i < Options.Count; i++)
        {
            if(i == selectedIndex)
            {
                SelectedOption = Options[i];
                Options[i].BG.color = Color.white;
                // Lerping by 0.1 each frame eases the chosen option toward 1.25 scale and its
                // slice toward 1.5. Other options ease back to 1.
                Options[i].transform.localScale = Vector3.Lerp(Options[i].transform.localScale, new Vector3(1.25f, 1.25f, 1.25f), 0.1f);
                CircleParts[i].transform.Find("BG").GetComponent<Image>().color = new Color(0, 0, 0, 0.8f);
                CircleParts[i].transform.Find("BG").localScale = Vector3.Lerp(CircleParts[i].transform.Find("BG").localScale, new Vector3(1.5f, 1.5f, 1.5f), 0.1f);
            }
            else
            {
                Options[i].BG.color = new Color(1, 1, 1, 0.3f);
                Options[i].transform.localScale = Vector3.Lerp(Options[i].transform.localScale, Vector3.one, 0.1f);
                CircleParts[i].transform.Find("BG").GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
                CircleParts[i].transform.Find("BG").localScale = Vector3.Lerp(CircleParts[i].transform.Find("BG").localScale, Vector3.one, 0.1f);
            }
        }

        if(Input.GetMouseButtonUp(0))
        {
            ClickEnd();
        }
    }

    void OnApplicationFocus(bool focus)
    {
        if(!focus)
        {
            // Losing focus ends the wheel the same way a release does.
            ClickEnd();
        }
    }

    private void OnEnable()
    {
        
    }

    private void OnDisable()
    {
        
    }

    public void Click()
    {
        Debug.Log("Start");
    }

    public void ClickEnd(bool cancelled = false)
    {
        // Without a selection, or when cancelled, the station's crafting is stopped instead of
        // firing an event.
        if (SelectedOption && !cancelled)
        {
            BaseEventData eventData = new BaseEventData(EventSystem.current);
            eventData.selectedObject = gameObject;

            SelectedOption.Option.TriggeredFunctions.Invoke(eventData);
        }
        else
        {
            // Cancel crafting
            workstation.StopCrafting(null);
        }

        // The station is cleared in both cases, and the wheel removes itself.
        workstation.Argument = null;
        enabled = false;
        Destroy(gameObject);
    }
}

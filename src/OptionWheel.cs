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

    public void SpawnButtons(CraftingStation ws, GameObject argument, GameObject caller)
    {
        CircleParts = new List<GameObject>();
        for (int i = 0; i < ws.Options.Length; i++)
        {
            float t2 = 2 * Mathf.PI / ws.Options.Length;
            float rad = t2 * i;
            GameObject cp = Instantiate(CirclePart, transform);
            cp.transform.Find("BG").GetComponent<Image>().fillAmount = (1.0f / ws.Options.Length);
            cp.transform.localEulerAngles = new Vector3(0, 0, (-rad + t2/2) * 180 / Mathf.PI);
            CircleParts.Add(cp);
            OptionChoice op = Instantiate(OptionPrefab, transform);
            op.transform.localPosition = new Vector3(Mathf.Sin(rad), Mathf.Cos(rad)) * 100;
            op.SetOption(ws.Options[i].image, ws.Options[i].Text, ws.Options[i].Color, ws.Options[i]);
            op.MyOptionWheel = this;
            Options.Add(op);
        }

        ws.Argument = argument;
        this.Argument = argument;
        workstation = ws;
        user = caller;
    }

    void Update()
    {
        Transform t1 = workstation.transform.Find("Canvas").transform;
        t1.LookAt(2 * t1.position - user.GetComponent<PlayerMovement>().Head.transform.position);
        Vector2 point = Camera.main.WorldToScreenPoint(t1.position);
        Vector2 cpos = Input.mousePosition;
        float t2 = 2 * Mathf.PI / Options.Count;
        float pad = t2 / 2;
        float rad = 2 * Mathf.PI - (Mathf.Atan2(cpos.y - point.y, cpos.x - point.x) + Mathf.PI);
        rad += -(Mathf.PI/ 2) + pad;
        if (rad < 0) rad += 2 * Mathf.PI;
        if (rad >= 2 * Mathf.PI) rad -= 2 * Mathf.PI;

        int selectedIndex = (int)(rad / t2);

        // if mouse is in middle
        if (Vector2.Distance(point, cpos) * Vector3.Distance(user.GetComponent<PlayerMovement>().Head.transform.position, t1.position) < 70)
        {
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
                Options[i].BG.color = new Color(1, 1, 1, 1);
                Options[i].transform.localScale = Vector3.Lerp(Options[i].transform.localScale, new Vector3(1.25f, 1.25f, 1.25f), 0.1f);
                CircleParts[i].transform.Find("BG").GetComponent<Image>().color = new Color(0, 0, 0, 0.8f);
                CircleParts[i].transform.Find("BG").localScale = Vector3.Lerp(CircleParts[i].transform.Find("BG").localScale, new Vector3(1.5f, 1.5f, 1.5f), 0.1f);
            }
            else
            {
                Options[i].BG.color = new Color(1, 1, 1, 0.3f);
                Options[i].transform.localScale = Vector3.Lerp(Options[i].transform.localScale, new Vector3(1, 1, 1), 0.1f);
                CircleParts[i].transform.Find("BG").GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
                CircleParts[i].transform.Find("BG").localScale = Vector3.Lerp(CircleParts[i].transform.Find("BG").localScale, new Vector3(1, 1, 1), 0.1f);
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

        workstation.Argument = null;
        enabled = false;
        Destroy(gameObject);
    }
}

/*
 * Shows a death panel with a message and a countdown read each frame from the given
 * PlayerControl's deathTime, hiding the panel once that time reaches zero.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DeathHUD : MonoBehaviour
{
    public GameObject Panel;
    public TextMeshProUGUI DeathText;
    public TextMeshProUGUI DeathTimer;
    PlayerControl pc;
    bool Dead;

    public void SetDeathHUD(string text, bool knockedout, PlayerControl pc)
    {
        DeathText.text = text;
        this.pc = pc;
        Dead = true;
        Panel.SetActive(true);
        // The BG child is shown only for a full death, not for a knockout.
        Panel.transform.Find("BG").gameObject.SetActive(!knockedout);
    }

    void Update()
    {
        if (Dead)
        {
            DeathTimer.text = ((int)pc.deathTime).ToString();
            if(pc.deathTime <= 0)
            {
                Panel.SetActive(false);
                Dead = false;
            }
        }
    }
}

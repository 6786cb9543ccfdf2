/*
 * Runs a held tutorial book whose pages stay in sync over the network. Holding it records the
 * holder and refreshes the page pictures. Once this client gains authority, the book opens and the
 * holder's left and right cycle inputs flip pages. Each flip or close runs locally and goes
 * through a Command to a ClientRpc that non-authority clients replay; dropping the book closes it
 * and unsubscribes those inputs.
 */
using AK.Wwise;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Event = AK.Wwise.Event;

public class TutorialBook : CraftingItem
{
    public NetworkAnimator animator;
    public AutoFlip autoFlip;
    private PlayerControl pc;
    public SpriteRenderer leftPicture;
    public SpriteRenderer rightPicture;

    public Canvas bookCanvas;
    public Event PageTurnEventSFX;

    /// <summary>
    /// Set on hold and cleared once authority arrives and the book opens, carrying the hold across
    /// to OnStartAuthority.
    /// </summary>
    bool OpeningBook = false;

    public override void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
        OnHold += PrepareToOpenBook;
        OnDropped += CloseBook;
        base.Start();
    }

    public void PrepareToOpenBook(PlayerControl pc)
    {
        this.pc = pc;
        UpdatePageImages();
        OpeningBook = true;
    }

    public override void OnStartAuthority()
    {
        if (OpeningBook)
        {
            CmdUpdatePageImages();
            OpenBook(pc);
            OpeningBook = false;
        }
        base.OnStartAuthority();
    }

    public void OpenBook(PlayerControl pc)
    {
        pc.OnLeftCycle += FlipPageLeft;
        pc.OnRightCycle += FlipPageRight;
        animator.SetTrigger("Open");
        PageTurnEventSFX?.Post(gameObject);
    }

    public void CloseBook(PlayerControl pc)
    {
        UpdatePageImages();
        CmdUpdatePageImages();
        pc.OnLeftCycle -= FlipPageLeft;
        pc.OnRightCycle -= FlipPageRight;
        animator.SetTrigger("Close");
        PageTurnEventSFX?.Post(gameObject);
    }

    public void UpdatePageImages()
    {
        int currentPage = autoFlip.ControledBook.currentPage;
        Sprite[] pages = autoFlip.ControledBook.bookPages;

        // The left picture is the page before the current one and the right picture is the current
        // one, with the background past either end; for example, page 0 shows the background on
        // the left and page 0 on the right.
        leftPicture.sprite = currentPage == 0 ? autoFlip.ControledBook.background : pages[currentPage - 1];
        rightPicture.sprite = currentPage == pages.Length ? autoFlip.ControledBook.background : pages[currentPage];
    }

    [Command]
    public void CmdUpdatePageImages()
    {
        RpcUpdatePageImages();
    }

    [ClientRpc]
    public void RpcUpdatePageImages()
    {
        // The authority client already updated its own pictures, so only the other clients redo
        // it.
        if (!hasAuthority)
        {
            UpdatePageImages();
        }
    }

    public void SetCanvas(int enabled)
    {
        // The canvas and the sprite pictures swap: 1 enables the canvas and hides both pictures,
        // and any other value does the reverse.
        bookCanvas.enabled = enabled == 1;
        SetImages(enabled == 1 ? 0 : 1);
    }

    public void SetImages(int enabled)
    {
        leftPicture.enabled = enabled == 1;
        rightPicture.enabled = enabled == 1;
    }

    public void FlipPageRight()
    {
        // While the flip component is inactive, nothing flips, no command is sent and no sound
        // plays.
        if (autoFlip.isActiveAndEnabled)
        {
            autoFlip.FlipRightPage();
            CmdFlipPage(true);
            PageTurnEventSFX?.Post(gameObject);
        }
    }

    public void FlipPageLeft()
    {
        if (autoFlip.isActiveAndEnabled)
        {
            autoFlip.FlipLeftPage();
            CmdFlipPage(false);
            PageTurnEventSFX?.Post(gameObject);
        }
    }

    [Command]
    public void CmdFlipPage(bool right)
    {
        RpcFlipPage(right);
    }

    [ClientRpc]
    public void RpcFlipPage(bool right)
    {
        if(!hasAuthority)
        {
            if(right)
            {
                autoFlip.FlipRightPage();
            }
            else
            {
                autoFlip.FlipLeftPage();
            }
        }
    }


    void OnDestroy()
    {
        OnHold -= PrepareToOpenBook;
        OnDropped -= CloseBook;
    }

}

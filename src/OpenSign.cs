/*
 * Drives an in-world sign that starts the game. On the server, the first interaction before the
 * game starts flips the sign, starts the game, tells clients to remove the hint indicator and
 * shows a popup. Without an AutoHosting object, the indicator appears ten seconds after start and
 * hides after fifteen. While one exists, it comes back twenty seconds later, until the RPC cancels
 * pending Invoke calls and removes it for good.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OpenSign : NetworkBehaviour, IInteractable
{
    TargetIndicator indicator;

    public GameObject Interact(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        if(isServer && !GameManager.instance.GameStarted)
        {
            GetComponent<NetworkAnimator>().SetTrigger("Flip");
            GameManager.instance.StartGame();
            RpcDestroyIndicator();
            NetworkCommands.instance.ShowNetworkPopup("Shop Opened!", 1);
        }
        return null;
    }

    public virtual GameObject UnInteract(GameObject caller, GameObject[] parameters, int id = 0, Vector3 clickPoint = default)
    {
        return null;
    }

    void Start()
    {
        InteractableOutline.Interactable.InitializeHighlight(gameObject);
        if (GameObject.FindObjectOfType<AutoHosting>() == null)
        {
            Invoke("SpawnIndicator", 10);
        }
    }

    public void SpawnIndicator()
    {
        indicator = GameObject.FindObjectOfType<UISpawner>().AddTargetIndicator(gameObject, new Vector3(0, .5f, 0), Color.white, "Open the shop when you're ready!");
        Invoke("HideIndicator", 15);
    }

    void HideIndicator() => DestroyIndicator(false);
    public void DestroyIndicator(bool permanent)
    {
        if(indicator != null)
        {
            indicator.DestroyIndicator();
            if (!permanent)
            {
                Invoke("SpawnIndicator", 20);
            }
        }
    }

    [ClientRpc]
    public void RpcDestroyIndicator()
    {
        // Cancelling first keeps a pending SpawnIndicator or HideIndicator call from bringing the
        // indicator back.
        CancelInvoke();
        DestroyIndicator(true);
    }

    void Update()
    {
        
    }
}

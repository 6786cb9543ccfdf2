/*
 * Drives the local player in a Mirror-networked first-person game, turning Input System callbacks
 * into movement, object sensing, interaction, throwing, pinging and the options menu, and running
 * the death and revive sequence. Looking calls SenseObjects, which records the object under the
 * cursor in sensedGameObject and hit; Update, OnThrow and item previews then read that state. A
 * held object is set locally, relayed through the server to other clients, pinned to a
 * camera-child hold point each frame, and released by ThrowHoldObject. Death flows from Die
 * through CmdDie and RpcDie to a ragdoll, and LateUpdate counts deathTime down until Revive runs
 * CmdRevive and RpcRevive. OnStartAuthority must run before any input handler, because it assigns
 * playerMovement, itemCrafting and the hold transform.
 */
using System;
using Mirror;
using System.Linq;
using UnityEngine;
using UnityEngine.Animations;
using UnityEngine.SceneManagement;
using UnityEngine.InputSystem;

public class PlayerControl : NetworkBehaviour
{
    /// <summary>
    /// Assigned only in OnStartAuthority, so it stays null on instances without authority; the
    /// input handlers reach it only after ValidateControl or isLocalPlayer checks.
    /// </summary>
    private PlayerMovement playerMovement;

    [HideInInspector]
    public Transform targetHoldTransform;

    public Animator firstPersonAnimator;

    private ItemCrafting itemCrafting;

    [Header("Mouse Cursor Settings")]
    public bool cursorLocked = true;
    public bool cursorInputForLook = true;

    /// <summary>
    /// Resting local position of the hold point; charge offsets are always added to this value, so
    /// they never accumulate from frame to frame.
    /// </summary>
    private Vector3 originHoldPosition = Vector3.zero;

    public GameObject HoldObject;

    /// <summary>
    /// True while the interact button is held; CatchItem only catches during that window.
    /// </summary>
    private bool isInteracting;

    /// <summary>
    /// Time.time of the last interact press; CatchItem ignores items arriving within 0.1 seconds of
    /// it.
    /// </summary>
    private float interactTime;

    private bool isThrowing;

    /// <summary>
    /// Time.time when the throw button went down; how long it has been held drives the throw curve.
    /// </summary>
    private float throwTime;

    public Action<GameObject> OnThrowStart;
    /// <summary>
    /// Invoked locally after a throw or drop, whereas OnThrowHoldObjectCallback is invoked on the
    /// server by CmdServerThrowCallback.
    /// </summary>
    public Action<GameObject> OnThrowHoldObject;

    public Action<GameObject> OnThrowHoldObjectCallback;

    public Action<PlayerControl> OnDeath;

    public Action OnRightCycle;

    public Action OnLeftCycle;

    [HideInInspector]
    public float deathTime = 0;

    [HideInInspector]
    public bool knockedout;

    private GameObject ragDoll;

    [HideInInspector]
    public GameObject sensedGameObject;

    [HideInInspector]
    public RaycastHit hit;

    /// <summary>
    /// Point the body eases toward while dead, fixed in Die from the camera's pose at that moment.
    /// </summary>
    private Vector3 targetDeathCameraPos;

    public AnimationCurve throwCurve;

    /// <summary>
    /// The Shift+G debug key spawns this only when it is a CustomOrder.
    /// </summary>
    public Order testOrder;

    private bool lockCursor;

    [HideInInspector]
    public bool isCrafting;

    private TargetIndicator pingIndicator;

    private void Start()
    {
        // Keeps the player across scene loads, which is why scene changes are handled through the
        // sceneLoaded subscription.
        DontDestroyOnLoad(gameObject);
    }

    public void InitializeLevel()
    {
        LockCursor(true);
        // ShadowsOnly stops the body mesh from being drawn while it still casts a shadow.
        GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.ShadowsOnly;
    }

    public void DeinitializeLevel()
    {
        // Passing true for authoritive lets the cursor unlock even when RoomPlayer.InGame is
        // false.
        LockCursor(false, true);
        GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
    }

    public override void OnStartAuthority()
    {
        PlayerInput input = GetComponent<PlayerInput>();

        playerMovement = GetComponent<PlayerMovement>();

        itemCrafting = GetComponent<ItemCrafting>();

        LockCursor(true);

        // Caps the frame rate at the current monitor refresh rate.
        Application.targetFrameRate = Screen.currentResolution.refreshRate;

        targetHoldTransform = playerMovement._Camera.transform.Find("Target Hold Position");

        // Captured after the hold transform is found; a missing "Target Hold Position" child would
        // leave targetHoldTransform null and fail here.
        originHoldPosition = targetHoldTransform.localPosition;

        // Removed again in OnStopClient so the persistent object does not keep a stale handler.
        SceneManager.sceneLoaded += OnSceneChanged;

        // Defers hooking AutoCatch by about one frame's duration.
        Invoke(nameof(LateAuthorityStart), Time.deltaTime);

        base.OnStartAuthority();
    }

    public void LateAuthorityStart()
    {
        // Each item AutoCatch reports goes to CatchItem, which decides whether to grab it.
        GetComponentInChildren<AutoCatch>().OnItemEntered += CatchItem;
    }

    private void Update()
    {
        // Runs before the local-player check so every instance calls it, but UpdateHoldObject only
        // acts when this client has authority over the held object.
        UpdateHoldObject();
        //Dont update if not local player or not in game while local player
        if (!isLocalPlayer || (GameManager.instance != null && !GameManager.instance.CanStartGame))
        {
            return;
        }

        //Debug keys work while holding the "Shift key down" when pressing them.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            // One unit in front of the player and two units up.
            Vector3 spawnPosition = transform.position + transform.forward * 1.0f + transform.up * 2.0f;

            //Spawn Random Item Component
            if (Input.GetKeyDown(KeyCode.E))
            {
                // The flag passed is whether LeftAlt is also held.
                GetComponent<ItemGeneration>().SpawnRandomItemComponent(Input.GetKey(KeyCode.LeftAlt));
            }

            //Spawn Random Leather Material
            if (Input.GetKeyDown(KeyCode.R))
            {
                GetComponent<ItemGeneration>().SpawnLeatherMaterial("DeerLeather", spawnPosition);
                GetComponent<ItemGeneration>().SpawnIngotMaterial("Iron", spawnPosition);
            }

            //Spawn Generic Ore and Hide
            if (Input.GetKeyDown(KeyCode.T))
            {
                GetComponent<ItemGeneration>().SpawnOre("IronOre", spawnPosition);
                GetComponent<ItemGeneration>().SpawnOre("CopperOre", spawnPosition);
                GetComponent<ItemGeneration>().SpawnRawHide("RawDeerLeather", spawnPosition);
            }

            //Log Compare Sensed Item
            if (Input.GetKeyDown(KeyCode.V) && sensedGameObject && sensedGameObject.GetComponentInParent<Item>() != null && HoldObject && HoldObject.GetComponentInParent<Item>() != null)
            {
                GetComponent<ItemCrafting>().CompareItems(sensedGameObject.GetComponentInParent<Item>(), HoldObject.GetComponentInParent<Item>());
            }

            //Spawn Custom Order
            if (Input.GetKeyDown(KeyCode.G) && testOrder is CustomOrder)
            {
                GetComponent<OrderManager>().SpawnOrder(testOrder);
            }

            if (Input.GetKeyDown(KeyCode.H))
            {
                // Toggles HUD visibility; the null-conditional guards only the first lookup.
                FindObjectOfType<HUD>()?.SetHudVisible(!FindObjectOfType<HUD>().Visible);
            }

            if (Input.GetKeyDown(KeyCode.O) && isServer)
            {
                // Integer Random.Range excludes the maximum, so the index falls in 0..Count-1.
                Order debugOrder = GameManager.instance.levelData.GetNormalOrders()[UnityEngine.Random.Range(0, GameManager.instance.levelData.GetNormalOrders().Count)].order;
                GetComponent<OrderManager>().SpawnOrder(debugOrder);
            }

            // Server only, like the O key above.
            if (Input.GetKeyDown(KeyCode.L) && isServer)
            {
                NetworkCommands.instance.InvokeLevelCompleted();

            }

            if (Input.GetKeyDown(KeyCode.K))
            {
                Die("Oh No...");
            }
        }

        // A left click re-locks the cursor and restores look input, unless the options menu is
        // open, the game is returning to the lobby or the player is crafting.
        if (Input.GetMouseButtonDown(0) && ValidateControl() && GameManager.instance && !GameManager.instance.ReturningToLobby)
        {
            if (!isCrafting)
            {
                LockCursor(true);
                cursorInputForLook = true;
            }
        }

        // Called every frame with the current sensed object, held object and last hit.
        GetComponent<ItemCrafting>().ShowItemPreview(sensedGameObject, HoldObject, hit);
    }

    private void LateUpdate()
    {
        // Only the owning client moves its body toward the death camera point; the lerp factor
        // 0.9*deltaTime makes the approach gradual.
        if (deathTime > 0 && hasAuthority)
        {
            transform.position = Vector3.Lerp(transform.position, targetDeathCameraPos, 0.9f * Time.deltaTime);

            deathTime -= Time.deltaTime;

            // Revives once less than two frames' worth of time remains; at 60 fps that is 0.033 s,
            // about five seconds after Die. Setting -1 stops this from running again.
            if (deathTime <= Time.deltaTime * 2)
            {
                Revive();
                deathTime = -1;
            }
        }
    }

    public void OnSceneChanged(Scene newScene, LoadSceneMode loadSceneMode)
    {
        // The event fires on every copy of this persistent object, but only the local player
        // adjusts the cursor and shadows.
        if (!isLocalPlayer) { return; }

        // Every scene not named "Lobby" is treated as a level.
        if (newScene.name != "Lobby")
        {
            InitializeLevel();
        }
        else
        {
            DeinitializeLevel();
        }
    }

    private void OnMove(InputValue value)
    {
        if (!ValidateControl()) { return; }

        playerMovement.move = value.Get<Vector2>();
    }

    private void OnLook(InputValue value)
    {
        if (!ValidateControl()) { return; }

        // Look input is dropped while cursorInputForLook is false, but sensing still runs on every
        // look event.
        if (cursorInputForLook)
        {
            playerMovement.look = value.Get<Vector2>();
        }

        SenseObjects();
    }

    private void SenseObjects()
    {
        if (!ValidateControl()) { return; }

        (bool successful, RaycastHit hit) = RayCastFromCamera(LayerMask.GetMask("Interactable"));

        //If hit something interactable
        if (successful)
        {
            //If we were sensing an old game object, check if we are somehow going to sense a new game object
            if (sensedGameObject != null)
            {
                // The object counts as new when the collider belongs to a different IInteractable,
                // or when the old sensed object is part of an Item and the collider changed, so
                // highlights move between pieces of one item.
                bool sensingNewObject = ((hit.collider.GetComponentInParent<IInteractable>()) != (sensedGameObject.GetComponentInParent<IInteractable>()))

                    //If the player is holding an item, and we are sensing a new item instead of the workstation
                    || (sensedGameObject != hit.collider.gameObject && sensedGameObject.GetComponentInParent<Item>());

                if (sensingNewObject)
                {
                    // The old highlight is cleared before the sensed object is replaced.
                    InteractableOutline.Interactable.ClearHighlight(sensedGameObject);
                }
            }

            sensedGameObject = hit.collider.gameObject;

            // Skips highlighting only when the player holds an Item and looks at part of another
            // Item.
            if(HoldObject == null || !HoldObject.GetComponent<Item>() || sensedGameObject.GetComponentInParent<Item>() == null)
            {
                InteractableOutline.Interactable.ShowHighlight(sensedGameObject);
            }

            // Cached only on success, for ShowItemPreview in Update.
            this.hit = hit;
        }
        else
        {
            if (sensedGameObject != null)
            {
                InteractableOutline.Interactable.ClearHighlight(sensedGameObject);
            }
            sensedGameObject = null;
        }
    }

    private void OnInteract(InputValue value)
    {
        // A dead player cannot start interactions.
        if(!ValidateControl() || deathTime > 0) { return; }

        if (value.isPressed)
        {
            // Stamped so CatchItem can require a short delay after the press.
            interactTime = Time.time;
            isInteracting = true;

            (bool successful, RaycastHit hit) = RayCastFromCamera(LayerMask.GetMask("Interactable"));
            if (successful && hit.collider.GetComponentInParent<IInteractable>() != null)
            {
                //Interact with held item if we are interacting with an item
                if (hit.collider.GetComponentInParent<IHoldable>() != null)
                {
                    // Holdables are handled locally: the held object is passed with id 0. Any
                    // object returned is then given to this player's authority.
                    GameObject obj = hit.collider.GetComponentInParent<IInteractable>().Interact(gameObject, new GameObject[] { HoldObject }, 0, hit.point);

                    if (obj)
                        NetworkCommands.instance.GainAuthorityForLocalPlayer(obj.GetComponent<NetworkIdentity>());
                }
                else
                {
                    //Get the id from the sub interactable, else just use 0
                    int id = hit.collider.GetComponentInParent<SubInteractable>() ? hit.collider.GetComponentInParent<SubInteractable>().interactId : 0;

                    // Non-holdables go through the server; with nothing held, a null identity is
                    // sent.
                    CmdInteract(GetComponent<NetworkIdentity>(), hit.collider.GetComponentInParent<NetworkIdentity>(), HoldObject != null ? HoldObject.GetComponent<NetworkIdentity>() : null, id, hit.point);
                }
            }
        }
        else
        {
            //Get stop interacting
            isInteracting = false;
        }
    }

    /// <summary>
    /// The default mask 1 &lt;&lt; 7 selects layer 7 only. A sphere cast with a 0.03 radius runs
    /// from the mouse position up to distance, and a hit is then rejected if Default-layer geometry
    /// lies within 2 units of the hit point toward the camera.
    /// </summary>
    public Tuple<bool, RaycastHit> RayCastFromCamera(int layerMask = 1 << 7, float distance = 3.0f ,QueryTriggerInteraction interaction = QueryTriggerInteraction.Collide)
    {
        bool hitSomething = Physics.SphereCast(Camera.main.ScreenPointToRay(Input.mousePosition), 0.03f, out RaycastHit hit, distance, layerMask, interaction);

        if (hitSomething)
        {
            if(Physics.Raycast(hit.point, Camera.main.transform.position - hit.point, 2, LayerMask.GetMask("Default"), QueryTriggerInteraction.Ignore))
            {
                hitSomething = false;
            }
        }

        // Callers deconstruct the Tuple into (successful, hit); on a miss, hit still holds the
        // cast's output.
        return new Tuple<bool, RaycastHit>(hitSomething, hit);
    }

    private void OnCycleRight(InputValue value)
    {
        // Cycling is forwarded without a ValidateControl check.
        OnRightCycle?.Invoke();
    }

    private void OnCycleLeft(InputValue value)
    {
        OnLeftCycle?.Invoke();
    }

    [Command]
    private void CmdInteract(NetworkIdentity caller, NetworkIdentity targetObject, NetworkIdentity parameter,int id, Vector3 clickPoint)
    {
        // Runs on the server: the target's first IInteractable in children receives this player's
        // object, the held object as a one-element array or null, the sub-id and the click point.
        targetObject.GetComponentInChildren<IInteractable>().Interact(gameObject, (parameter) ? new GameObject[] { parameter.gameObject } : null, id, clickPoint);
    }

    private void OnThrow(InputValue value)
    {
        if (!ValidateControl()) { return; }

        //Holding Item
        if (HoldObject != null)
        {
            // Pressing starts the charge; releasing throws only if a charge was started while
            // holding.
            if (value.isPressed)
            {
                OnThrowStart?.Invoke(HoldObject);

                //Sets throw pressed to down
                isThrowing = true;
                throwTime = Time.time;
            }
            else if (isThrowing)
            {
                ThrowHoldObject();
            }
        }
        else
        {
            //Not holding an object but is sensing a component on a Item
            if (HoldObject == null && sensedGameObject != null && sensedGameObject.GetComponentInParent<ItemComponent>() && value.isPressed)
            {
                InteractableOutline.Interactable.ClearHighlight(sensedGameObject.transform.root.gameObject);
                itemCrafting.DisconnectComponent(sensedGameObject.GetComponentInParent<ItemComponent>());
            }
            else
            {
                if (value.isPressed)
                {
                    //Check if we hit something interactable
                    (bool successful, RaycastHit hit) = RayCastFromCamera();

                    if (successful && hit.collider.GetComponentInParent<IInteractable>() != null)
                    {
                        // This branch runs only with nothing held, so the parameter sent is always
                        // null.
                        CmdUnInteract(GetComponent<NetworkIdentity>(), hit.collider.GetComponentInParent<NetworkIdentity>(), HoldObject != null ? HoldObject.GetComponent<NetworkIdentity>() : null);
                    }
                }
            }
        }
    }

    [Command]
    private void CmdUnInteract(NetworkIdentity caller, NetworkIdentity targetObject, NetworkIdentity parameter)
    {
        targetObject.GetComponentInChildren<IInteractable>().UnInteract(gameObject, (parameter) ? new GameObject[] { parameter.gameObject } : null);
    }

    private void OnZoom(InputValue value)
    {
        if(!ValidateControl()) { return; }

        float input = value.Get<float>();

        // Positive scroll zooms in, negative zooms out, and zero leaves zoom unchanged.
        if (input > 0)
        {
            playerMovement.zoom = true;
        }
        else if(input < 0)
        {
            playerMovement.zoom = false;
        }
    }

    private void OnUtility(InputValue value)
    {
        if (!ValidateControl()) { return; }

        if (value.isPressed)
        {
            (bool successful, RaycastHit hit) = RayCastFromCamera(-1, 100f, QueryTriggerInteraction.Ignore);

            if (successful)
            {
                // The marker sits 0.25 units above the hit point.
                NetworkCommands.instance.Ping(hit.point, new Vector3(0, 0.25f, 0), Color.white, "!");
            }
        }
    }

    /// <summary>
    /// False for remote players and while options are open; true when no GameManager exists.
    /// </summary>
    public bool ValidateControl()
    {
        if(!isLocalPlayer || (GameManager.instance != null && GameManager.instance.InOptions))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A modifier of 0 drops the object with zero force; Die and DestroyHoldObject use it that way.
    /// Removing the ParentConstraint and clearing kinematic hands the object back to physics from
    /// rest.
    /// </summary>
    public void ThrowHoldObject(float modifier = 1.0f)
    {
        if (HoldObject == null || GameManager.instance.InOptions) { return; }

        Destroy(HoldObject.GetComponent<ParentConstraint>());

        HoldObject.GetComponent<NetworkMovable>().SetKinematic(false);
        HoldObject.GetComponent<Rigidbody>().velocity = Vector3.zero;

        Vector3 force = Vector3.zero;

        if (modifier != 0)
        {
            Vector3 direction = CalculateThrowDirection();

            // The held duration is clamped to the time of the curve's last key; with a last key at
            // 1 s, a 2.5 s hold evaluates at 1 s.
            float buildUp = throwCurve.Evaluate(Mathf.Clamp(Time.time - throwTime, 0, throwCurve.keys[throwCurve.keys.Length - 1].time));

            if (buildUp >= 0.35f && modifier != 0)
            {
                // Only throws charged to at least 0.35 count toward the Throws statistic.
                SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.Throws, 1);
            }

            // The aim direction times 10, plus camera up, is scaled by the charge, and half the
            // character's velocity is added. For a standing player at full charge (1), aiming
            // level, the impulse is about 10 forward and 1 up.
            force = (direction * 10 + playerMovement._Camera.transform.up) * buildUp + playerMovement.controller.velocity / 2.0f;

            // Throw VFX appear only above 0.8 charge and are destroyed after one second.
            if (buildUp > 0.8f)
            {
                GameObject throwVFX = VFXManager.instance.SpawnVFX("Throw VFX", HoldObject.transform.position);

                throwVFX.transform.Find("Trail").LookAt(HoldObject.transform.position + direction);

                Destroy(throwVFX, 1f);
            }
        }

        HoldObject.GetComponent<NetworkMovable>().AddForce(force * modifier, ForceMode.Impulse);

        // Drop and the local event run first, and the server callback reads HoldObject, so
        // HoldObject must stay set until after CmdServerThrowCallback.
        HoldObject.GetComponent<IHoldable>().Drop(gameObject);

        OnThrowHoldObject?.Invoke(HoldObject);

        CmdServerThrowCallback(HoldObject.GetComponent<NetworkIdentity>());

        HoldObject = null;

        // Tells other clients that nothing is held any more.
        CmdUpdateHoldObject(null);

        isThrowing = false;
    }

    /// <summary>
    /// Casts 30 units from the cursor. On a hit, the direction from the held object to the hit
    /// point is blended with camera forward by clamp(distance*4, 4, 30)/30. At 2 units that blend
    /// is 8/30, about 0.27; from 7.5 units on it aims straight at the point. On a miss, it aims at
    /// a spot 15 units ahead of the camera.
    /// </summary>
    public Vector3 CalculateThrowDirection()
    {
        //Predicts where we should aim throw at
        bool successful = Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit prediction, 30, -1, QueryTriggerInteraction.Ignore);

        Vector3 direction = Camera.main.transform.forward;

        if (successful)
        {
            direction = (prediction.point - HoldObject.transform.position).normalized;
            direction = Vector3.Lerp(playerMovement._Camera.transform.forward, direction, Mathf.Clamp(prediction.distance * 4.0f, 4.0f, 30.0f) / 30.0f);
        }
        else
        {
            direction = ((Camera.main.transform.position + Camera.main.transform.forward * 15) - HoldObject.transform.position).normalized;
        }

        return direction;
    }

    private void OnJump(InputValue value)
    {
        // Jump and sprint check only isLocalPlayer, so they still work with options open.
        if(!isLocalPlayer) { return; }

        playerMovement.jump = value.isPressed;
    }

    private void OnSprint(InputValue value)
    {
        if(!isLocalPlayer) { return; }

        playerMovement.sprint = value.isPressed;
    }

    private void OnOptions(InputValue value)
    {
        // The menu toggles only in game and when not returning to the lobby.
        if (!isLocalPlayer || !GameManager.instance.CanStartGame || GameManager.instance.ReturningToLobby) { return; }

        // Shift plus the options key only disables look input and leaves the menu unchanged.
        if (Input.GetKey(KeyCode.LeftShift))
        {
            cursorInputForLook = false;
            return;
        }

        GameManager.instance.SetOptions(!GameManager.instance.InOptions);

        if (GameManager.instance.InOptions)
        {
            // Both branches pass authoritive, so the cursor follows the menu even when
            // RoomPlayer.InGame is false.
            LockCursor(false, true);
            cursorInputForLook = false;
        }
        else
        {
            LockCursor(true, true);
            cursorInputForLook = true;
        }
    }

    /// <summary>
    /// The lock state changes only when in game or forced, and never while LeftShift is held.
    /// </summary>
    private void LockCursor(bool locked, bool authoritive = false)
    {
        if((GetComponent<RoomPlayer>().InGame || authoritive) && !Input.GetKey(KeyCode.LeftShift))
        {
            Cursor.lockState = locked ? CursorLockMode.Locked : CursorLockMode.None;
        }
    }

    /// <summary>
    /// Only the client holding authority over the object positions it. The charge pulls the hold
    /// point down by buildUp/40 and back by buildUp/10; at buildUp 1 that is 0.025 down and 0.1
    /// back.
    /// </summary>
    public void UpdateHoldObject()
    {
        if (HoldObject != null && HoldObject.GetComponent<NetworkIdentity>().hasAuthority)
        {
            float buildUp = throwCurve.Evaluate(Mathf.Clamp(Time.time - throwTime, 0, throwCurve.keys[throwCurve.keys.Length - 1].time));

            float targetBuildUp = (isThrowing) ? buildUp: 0;

            targetHoldTransform.localPosition = originHoldPosition + new Vector3(0, -targetBuildUp / 40, -targetBuildUp / 10);

            HoldObject.transform.position = targetHoldTransform.position;

            // The constraint is added once per hold and destroyed by ThrowHoldObject, and the
            // object is kept kinematic while held.
            if (HoldObject.GetComponent<ParentConstraint>() == null)
            {
                HoldObject.transform.position = targetHoldTransform.position;
                //Sets Object Parent To Hold Position
                ParentConstraint constraint = HoldObject.AddComponent<ParentConstraint>();
                constraint.AddSource(new ConstraintSource() { sourceTransform = targetHoldTransform, weight = 1 });
                constraint.constraintActive = true;
            }

            if (!HoldObject.GetComponentInChildren<Rigidbody>().isKinematic)
            {
                HoldObject.GetComponent<NetworkMovable>().SetKinematic(true);
            }
        }
    }

    public void DestroyHoldObject()
    {
        if (HoldObject == null) { return; }

        // The reference is kept because ThrowHoldObject sets HoldObject to null.
        GameObject holdObject = HoldObject;

        ThrowHoldObject(0);

        NetworkCommands.instance.NetworkDestroy(holdObject);
    }

    public void HoldGameObject(GameObject g)
    {
        // Only the root object is checked for IHoldable.
        if(g.GetComponent<IHoldable>() != null)
        {
            GameObject pickupVFX = VFXManager.instance.SpawnVFX("Pickup VFX", g.transform.position);

            pickupVFX.transform.Find("Trail").LookAt(targetHoldTransform);

            Destroy(pickupVFX, 1f);

            g.GetComponent<IHoldable>().Hold(gameObject);

            SetHoldObject(g);

            // Authority is needed because UpdateHoldObject only moves objects this client has
            // authority over.
            NetworkCommands.instance.GainAuthorityForLocalPlayer(g.GetComponent<NetworkIdentity>());
        }
        else
        {
            Debug.LogError("GameObject must contain IHoldable and NetworkIdentity to be able to be held");
        }
    }

    public void SetHoldObject(GameObject g)
    {
        HoldObject = g;

        // Sets the value locally, then relays it through the server to other clients.
        CmdUpdateHoldObject(HoldObject != null ? HoldObject.GetComponent<NetworkIdentity>() : null);
    }

    [Command]
    public void CmdUpdateHoldObject(NetworkIdentity identity)
    {
        RpcUpdateHoldObject(identity);
    }

    [ClientRpc]
    public void RpcUpdateHoldObject(NetworkIdentity identity)
    {
        //Manually sync holding object incase hook failed to sync
        if(identity != null && !isLocalPlayer)
        {
            HoldObject = identity.gameObject;
        }
        else if(identity == null && !isLocalPlayer)
        {
            HoldObject = null;
        }
    }

    [Command]
    public void CmdServerThrowCallback(NetworkIdentity identity)
    {
        // Runs on the server copy, so server-side subscribers see every throw.
        OnThrowHoldObjectCallback?.Invoke(identity.gameObject);
    }

    private void CatchItem(CraftingItem item)
    {
        // The item is caught only when hands are empty, interact is held, the item is on the
        // Interactable layer and more than 0.1 s has passed since the press. For a press at 10.00,
        // an item arriving at 10.05 is ignored and one arriving at 10.20 is caught.
        if (HoldObject == null && isInteracting && item.gameObject.layer == LayerMask.NameToLayer("Interactable") && Time.time - interactTime > 0.1f)
        {
            HoldGameObject(item.gameObject);
        }
    }

    public void Die(string deathText, bool knockedout = false)
    {
        HUD.instance.deathHUD.SetDeathHUD(deathText, knockedout, this);

        ThrowHoldObject(0);

        // One unit behind the camera and a quarter unit below it.
        targetDeathCameraPos = transform.position + -Camera.main.transform.forward - Camera.main.transform.up / 4.0f;

        // Starts the five-second countdown that LateUpdate runs down to Revive.
        deathTime = 5;

        // The current velocity is sent so the ragdoll keeps the motion.
        CmdDie(deathText, playerMovement.controller.velocity, knockedout);

        NetworkCommands.instance.ShowNetworkPopup(GetComponent<RoomPlayer>().DisplayName + " Fainted!", 1.0f);

        SaveData.instance.playerStats.UpdateStatistic(SaveData.instance.playerStats.Faints, 1);
    }

    [Command]
    public void CmdDie(string deathText, Vector3 velocity, bool knockedout)
    {
        // The server spawns the ragdoll at the player's pose and disables the server copy's
        // controller.
        GameObject ragdoll = Instantiate(GameNetworkManager.instance.spawnablePrefabs["Ragdoll"], transform.position, transform.rotation);

        NetworkServer.Spawn(ragdoll);

        GetComponent<CharacterController>().enabled = false;

        RpcDie(deathText, ragdoll.GetComponent<NetworkIdentity>(), velocity, knockedout);
    }

    [ClientRpc]
    public void RpcDie(string deathText, NetworkIdentity ragDollIdentity, Vector3 velocity, bool knockedout)
    {
        GetComponentInChildren<SkinnedMeshRenderer>().enabled = false;
        GetComponent<CharacterController>().enabled = false;

        foreach(Rigidbody rigidbody in ragDollIdentity.GetComponentsInChildren<Rigidbody>())
        {
            // Every ragdoll rigidbody gets 75% of the player's velocity, so 8 m/s becomes 6 m/s.
            rigidbody.velocity = velocity * 0.75f;
        }

        ragDoll = ragDollIdentity.gameObject;

        transform.Find("Name Tag").gameObject.SetActive(false);

        // A knockout tries to stand up after two seconds; a plain death clears the flag so Revive
        // uses a spawn point.
        if (knockedout)
        {
            Invoke(nameof(GetUp), 2);
        }
        else
        {
            this.knockedout = false;
        }
    }

    public void GetUp()
    {

        // Casts down 1 unit from the hips. With no ground found, it returns and leaves knockedout
        // unchanged.
        if(Physics.SphereCast(ragDoll.transform.Find("Skeleton").Find("Hips").position,0.05f, -Vector3.up, out RaycastHit hit, 1.0f, -1, QueryTriggerInteraction.Ignore))
        {
            knockedout = true;

            ragDoll.transform.position = hit.point;
        }
        else { return; }
        ragDoll.GetComponent<Animator>().enabled = true;

        CharacterJoint[] joints = ragDoll.GetComponentsInChildren<CharacterJoint>();

        // Joints are removed before rigidbodies because a CharacterJoint requires its Rigidbody;
        // DestroyImmediate clears both before the GetUp trigger fires in the same frame.
        for (int i = joints.Length - 1; i >= 0; i--)
        {
            DestroyImmediate(joints[i]);
        }


        Rigidbody[] rigidbodies = ragDoll.GetComponentsInChildren<Rigidbody>();

        for (int i = rigidbodies.Length - 1; i >= 0; i--)
        {
            DestroyImmediate(rigidbodies[i].GetComponent<Collider>());

            DestroyImmediate(rigidbodies[i]);
        }

        ragDoll.GetComponent<Animator>().SetTrigger("GetUp");
    }

    public void Revive()
    {
        // A knockout revives one unit below the ragdoll; otherwise the player returns to the spawn
        // point for their playerIndex.
        transform.position = knockedout ? ragDoll.transform.position + Vector3.down : GameManager.instance.SpawnLocations[GetComponent<RoomPlayer>().playerIndex].position;

        CmdRevive();
    }

    [Command]
    private void CmdRevive()
    {
        if (ragDoll)
        {
            NetworkServer.Destroy(ragDoll);
        }

        // The ragdoll is destroyed on the server before every client restores the body.
        RpcRevive();
    }

    [ClientRpc]
    private void RpcRevive()
    {
        GetComponent<CharacterController>().enabled = true;
        GetComponentInChildren<SkinnedMeshRenderer>().enabled = true;

        ragDoll =  null;

        transform.Find("Name Tag").gameObject.SetActive(true);

        // Subscribers are told only at the end of revival, after the controller, mesh and name tag
        // are back.
        OnDeath?.Invoke(this);
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Only the owning client judges hits to its own player.
        if(!hasAuthority) { return; }

        if (collision.relativeVelocity.magnitude > 9.0f)
        {
            // A hit at more than 9 units/s relative speed, landing within 0.2 of the head while
            // alive, knocks the player out; a 10 units/s hit at 0.15 qualifies.
            if (deathTime <= 0 && Vector3.Distance(collision.GetContact(0).point, playerMovement.Head.transform.position) <= 0.2)
            {
                Die("Watch out for flying objects!", true);
            }
        }
    }

    public void PlayAnimation(NetworkIdentity stationIdentity)
    {
        // The anvil check runs first; a workstation with neither component plays nothing.
        Workstation station = stationIdentity.GetComponent<Workstation>();

        if (station.GetComponent<AnvilCraftingStation>())
        {
            firstPersonAnimator.SetTrigger("Hammer");
        }
        else if (station.GetComponent<WorkCraftingStation>())
        {
            firstPersonAnimator.SetTrigger("Scissors");
        }
    }

    /// <summary>
    /// When players load into the workshop level, they will sometimes front-load their loading screen and run into each other with kinematic objects and siginifcantly change their position.
    /// <para> To fix this, we will remove all authority from all networked objects that we already have authority over.
    /// This gives no authority to kinematic objects, and thus will eliminate any desyinc issues on the kinematic object. </para>
    /// <para>
    /// We will later gain authority again over any held items to avoid kinematic <c>IHoldable</c> items that are being held from desyincing from their holder.
    /// </para>
    /// </summary>
    public void RemoveAllAuthority()
    {
        //Iterate over all network objects, and remove all authority for those objects that have authority
        foreach (NetworkIdentity identity in GameObject.FindObjectsOfType<NetworkIdentity>())
        {
            // The player's own identity is skipped.
            if (identity.hasAuthority && identity != GetComponent<NetworkIdentity>())
            {
                NetworkCommands.instance.RemoveAuthorityForLocalPlayer(identity);
            }
        }
    }

    public override void OnStopClient()
    {
        // Undoes the sceneLoaded subscription made in OnStartAuthority.
        SceneManager.sceneLoaded -= OnSceneChanged;
        base.OnStopClient();
    }
}

// The host's part: what the Unity scene, its prefabs and the inspector's wiring would give, built in
// code with blank placeholder objects, then a host session with one local player.
using System;
using System.Collections.Generic;
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static UnityEngine.EventSystems.EventTrigger;
using Event = AK.Wwise.Event;
using Object = UnityEngine.Object;

public partial class Workshop
{
    /// <summary>
    /// Set by BuildScene and read by Run, Find, Look and Screen.
    /// </summary>
    public GameObject Player;
    public PlayerControl Control;
    public PlayerInput Input;
    /// <summary>
    /// The name lookup Find tries first. It holds every root, every station tab, both lift buttons
    /// and the order pins; a later entry with the same name replaces the earlier one.
    /// </summary>
    public Dictionary<string, GameObject> Named = new Dictionary<string, GameObject>();
    /// <summary>
    /// Every root object, all activated together in one pass at the end of BuildScene.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// An inactive container for templates, so the components on them never wake while they sit
    /// here. It is not a root, so the final activation pass leaves it off.
    /// </summary>
    GameObject prefabs;

    /// <summary>
    /// Resets the loop and clears the recorded event posts before building, so each Build starts
    /// from an empty record.
    /// </summary>
    public static Workshop Build()
    {
        Loop.Reset();
        Event.Posts.Clear();
        Workshop w = new Workshop();
        w.BuildScene();
        return w;
    }

    /// <summary>
    /// The object is made inactive at once. Unity then holds back Awake and OnEnable for components
    /// added later until the final activation pass. The object is also recorded in roots and Named.
    /// </summary>
    GameObject Root(string name, Vector3 pos = default, int layer = 0)
    {
        GameObject g = new GameObject(name);
        g.SetActive(false);
        g.transform.position = pos;
        g.layer = layer;
        roots.Add(g);
        Named[name] = g;
        return g;
    }

    /// <summary>
    /// SetParent keeps local coordinates, so `local` is relative to the parent. The default layer
    /// of -1 takes the parent's layer.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 local = default, int layer = -1)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent.transform, false);
        g.transform.localPosition = local;
        g.layer = layer < 0 ? parent.layer : layer;
        return g;
    }

    static BoxCollider Box(GameObject g, Vector3 size, bool trigger = false)
    {
        BoxCollider b = g.AddComponent<BoxCollider>();
        b.size = size;
        // Lifts the centre by half the height so the box stands on the pivot: a height of 1 puts
        // the centre at y 0.5. Callers that want a centred box reset the centre afterwards, as
        // Ground, the hips and the lift do.
        b.center = new Vector3(0, size.y / 2, 0);
        b.isTrigger = trigger;
        return b;
    }

    static TextMeshProUGUI Text(GameObject parent, string name, string text = "")
    {
        TextMeshProUGUI t = Child(parent, name).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// A layer 7 template with a network identity, a rigidbody, NetworkMovable and a box. When
    /// spawnable it is registered under its name, and a later template with the same name replaces
    /// it.
    /// </summary>
    GameObject Prefab(string name, Vector3 size, bool spawnable = true)
    {
        GameObject g = Child(prefabs, name, default, 7);
        g.AddComponent<NetworkIdentity>();
        g.AddComponent<Rigidbody>();
        g.AddComponent<NetworkMovable>();
        Box(g, size);
        if (spawnable) GameNetworkManager.instance.spawnablePrefabs[name] = g;
        return g;
    }

    T Material<T>(string name, Vector3 size) where T : Component
    {
        return Prefab(name, size).AddComponent<T>();
    }

    /// <summary>
    /// Each part becomes a child named after its component type, carrying an ItemComponent and its
    /// own box. Item is added last, once the parts exist.
    /// </summary>
    GameObject ItemPrefab(string name, bool spawnable, params (ComponentType type, RefinedMaterialType material, Vector3 size, Vector3 at)[] parts)
    {
        GameObject g = Child(prefabs, name, default, 7);
        g.AddComponent<NetworkIdentity>();
        g.AddComponent<Rigidbody>();
        g.AddComponent<NetworkMovable>();
        foreach (var p in parts)
        {
            GameObject c = Child(g, p.type.ToString(), p.at);
            ItemComponent ic = c.AddComponent<ItemComponent>();
            ic.componentType = p.type;
            ic.materialType = p.material;
            Box(c, p.size);
        }
        g.AddComponent<Item>();
        if (spawnable) GameNetworkManager.instance.spawnablePrefabs[name] = g;
        return g;
    }

    static GameObject Effect(GameObject parent, string name)
    {
        GameObject g = Child(parent, name);
        Child(g, "Trail");
        return g;
    }

    /// <summary>
    /// Wraps a call as the only listener of a fresh TriggerEvent, with new text and a new sprite.
    /// </summary>
    static TriggeredAction Action(string text, UnityEngine.Events.UnityAction<BaseEventData> call)
    {
        TriggeredAction a = new TriggeredAction { Text = text, image = new Sprite(), TriggeredFunctions = new TriggerEvent() };
        a.TriggeredFunctions.AddListener(call);
        return a;
    }

    /// <summary>
    /// Builds a station root on layer 7 with spawn and material positions, a canvas and a tab bar.
    /// Each tab gets a collider, a CraftingStationTab whose action the factory builds, and a Named
    /// entry, so "look HandleTab" can find it. Options repeats the tabs' actions in the same order.
    /// </summary>
    T Station<T>(string name, Vector3 pos, params (string name, Func<T, TriggeredAction> action)[] tabs) where T : CraftingStation
    {
        GameObject g = Root(name, pos, 7);
        // Faces the world origin: a station at (2.3, 0, 0) looks along -X, toward the spawn point.
        g.transform.rotation = Quaternion.LookRotation(new Vector3(-pos.x, 0, -pos.z));
        g.AddComponent<NetworkIdentity>();
        Box(g, new Vector3(1.2f, 1, 0.8f));
        T s = g.AddComponent<T>();
        s.spawnPosition = Child(g, "Spawn Position", new Vector3(0.3f, 1, -0.1f)).transform;
        s.materialPosition = Child(g, "Material Position", new Vector3(-0.3f, 1, -0.1f)).transform;
        Child(g, "Canvas", new Vector3(0, 1.5f, 0)).AddComponent<Canvas>();
        CraftingTabs tabBar = Child(g, "Tabs").AddComponent<CraftingTabs>();
        tabBar.marker = Child(tabBar.gameObject, "Marker").transform;
        s.Tabs = new CraftingStationTab[tabs.Length];
        for (int i = 0; i < tabs.Length; i++)
        {
            // Tabs are spaced 0.3 apart from x -0.45, so tab i sits at -0.45 + 0.3i: -0.45, then
            // -0.15, then 0.15.
            GameObject t = Child(g, tabs[i].name, new Vector3(-0.45f + 0.3f * i, 1.3f, -0.4f));
            Box(t, new Vector3(0.2f, 0.1f, 0.1f));
            s.Tabs[i] = t.AddComponent<CraftingStationTab>();
            // The factory is handed the station so its lambda can call that station's own methods.
            s.Tabs[i].SetAction = tabs[i].action(s);
            Named[tabs[i].name] = t;
        }
        s.Options = s.Tabs.Select(t => t.SetAction).ToArray();
        return s;
    }

    void BuildScene()
    {
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);

        // A 60 × 60 ground whose box is lowered half a unit, so its top face lies at y 0.
        Box(Root("Ground"), new Vector3(60, 1, 60)).center = new Vector3(0, -0.5f, 0);
        // The spawn point at the origin. It becomes the game's only spawn location and the
        // player's starting position.
        Transform spawn = Root("Spawn 0").transform;
        Root("EventSystem").AddComponent<EventSystem>();
        // SaveData and GameNetworkManager are activated at once, ahead of the other roots. Later
        // steps in this build read SaveData.instance and GameNetworkManager.instance.
        Root("SaveData").AddComponent<SaveData>().gameObject.SetActive(true);
        Root("GameNetworkManager").AddComponent<GameNetworkManager>().gameObject.SetActive(true);

        // Prefabs: materials, item components, ragdoll, order paper, customer.
        Material<Leather>("DeerLeather", new Vector3(0.5f, 0.12f, 0.5f));
        Material<RefinedMaterial>("Iron", new Vector3(0.3f, 0.08f, 0.15f));
        Material<RefinedMaterial>("Copper", new Vector3(0.3f, 0.08f, 0.15f));
        Material<Ore>("IronOre", new Vector3(0.25f, 0.2f, 0.25f));
        Material<Ore>("CopperOre", new Vector3(0.25f, 0.2f, 0.25f));
        Material<RawHide>("RawDeerLeather", new Vector3(0.6f, 0.1f, 0.6f));
        Vector3 blade = new Vector3(0.1f, 0.1f, 0.8f), grip = new Vector3(0.1f, 0.1f, 0.3f), guard = new Vector3(0.3f, 0.1f, 0.1f);
        ItemPrefab("IronSword", true, (ComponentType.Sword, RefinedMaterialType.Iron, blade, Vector3.zero));
        ItemPrefab("CopperSword", true, (ComponentType.Sword, RefinedMaterialType.Copper, blade, Vector3.zero));
        ItemPrefab("DeerLeatherHandle", true, (ComponentType.Handle, RefinedMaterialType.DeerLeather, grip, Vector3.zero));
        ItemPrefab("DeerLeatherExtension", true, (ComponentType.Extension, RefinedMaterialType.DeerLeather, guard, Vector3.zero));
        // Not spawnable. It is used only as the test custom order's item, with the iron blade 0.55
        // ahead of the leather grip.
        GameObject customItem = ItemPrefab("IronSwordWithHandle", false, (ComponentType.Sword, RefinedMaterialType.Iron, blade, new Vector3(0, 0, 0.55f)),
            (ComponentType.Handle, RefinedMaterialType.DeerLeather, grip, Vector3.zero));

        // The ragdoll is not made by Prefab, so it is registered as spawnable by hand. Its hips
        // box is centred on the hips.
        GameObject ragdoll = Child(prefabs, "Ragdoll");
        ragdoll.AddComponent<NetworkIdentity>();
        ragdoll.AddComponent<Animator>();
        GameObject hips = Child(Child(ragdoll, "Skeleton"), "Hips", new Vector3(0, 0.5f, 0));
        hips.AddComponent<Rigidbody>();
        Box(hips, new Vector3(0.4f, 0.3f, 0.3f)).center = Vector3.zero;
        hips.AddComponent<CharacterJoint>();
        GameNetworkManager.instance.spawnablePrefabs["Ragdoll"] = ragdoll;

        GameObject paperObject = Prefab("OrderPaper", new Vector3(0.3f, 0.02f, 0.4f));
        OrderPaper paper = paperObject.AddComponent<OrderPaper>();
        paper.orderText = Text(paperObject, "Order Text");
        paper.orderTypeText = Text(paperObject, "Customer Text");
        paper.orderTimeText = Text(paperObject, "Time Text");
        paper.customOrderImage = Child(paperObject, "Custom Image");
        Child(paper.customOrderImage, "Picture").AddComponent<RawImage>();
        // The picture and the requirement list start hidden. Screen reports the order picture only
        // when customOrderImage is active.
        paper.customOrderImage.SetActive(false);
        paper.genericOrderContainer = Child(paperObject, "Requirements").transform;
        paper.genericOrderContainer.gameObject.SetActive(false);
        paper.TextElementPrefab = Text(prefabs, "Requirement Text").gameObject;
        paper.KeyOrderIcon = Child(paperObject, "Key Icon");
        paper.cameraPrefab = Child(prefabs, "Item Camera");
        paper.cameraPrefab.AddComponent<Camera>();

        // Not registered as spawnable. It reaches the game only as OrderStation's customerPrefab.
        GameObject customer = Child(prefabs, "Customer", default, 7);
        customer.AddComponent<NetworkIdentity>();
        Box(customer, new Vector3(0.6f, 1.8f, 0.6f));
        customer.AddComponent<Customer>();

        // Managers and UI.
        VFXManager vfx = Root("VFXManager").AddComponent<VFXManager>();
        vfx.effects = new List<GameObject> { Effect(prefabs, "Sparks"), Effect(prefabs, "Throw VFX"), Effect(prefabs, "Pickup VFX") };

        SoundProfileManager sounds = Root("SoundProfileManager").AddComponent<SoundProfileManager>();
        sounds.DefaultMaterialSoundProfile = ScriptableObject.CreateInstance<MaterialSoundProfile>();
        // The default profile has impact, grab and craft events. The iron profile below sets only
        // impact and craft.
        sounds.DefaultMaterialSoundProfile.ImpactEvent = new Event("Impact_Default");
        sounds.DefaultMaterialSoundProfile.GrabEvent = new Event("Grab_Default");
        sounds.DefaultMaterialSoundProfile.CraftEvent = new Event("Craft_Default");
        MaterialSoundProfile iron = ScriptableObject.CreateInstance<MaterialSoundProfile>();
        iron.materialType = RefinedMaterialType.Iron;
        iron.ImpactEvent = new Event("Impact_Iron");
        iron.CraftEvent = new Event("Craft_Iron");
        sounds.MaterialSoundProfiles.Add(iron);
        sounds.DefaultUISoundProfile = ScriptableObject.CreateInstance<UISoundProfile>();
        sounds.DefaultUISoundProfile.PositiveUIEvent = new Event("UI_Positive");
        sounds.DefaultUISoundProfile.NegativeUIEvent = new Event("UI_Negative");
        sounds.DefaultPlayerSoundProfile = ScriptableObject.CreateInstance<PlayerSoundProfile>();
        sounds.DefaultPlayerSoundProfile.WalkFootstepEvent = new Event("Footstep_Walk");
        sounds.DefaultPlayerSoundProfile.RunFootstepEvent = new Event("Footstep_Run");

        GameObject hudObject = Root("HUD");
        hudObject.AddComponent<Canvas>();
        HUD hud = hudObject.AddComponent<HUD>();
        hud.chatBox = Child(hudObject, "ChatBox").AddComponent<ChatBox>();
        GameObject line = Text(prefabs, "Chat Line").gameObject;
        line.AddComponent<CanvasGroup>();
        hud.chatBox.TextLogPrefab = line;
        hud.deathHUD = Child(hudObject, "DeathHUD").AddComponent<DeathHUD>();
        hud.deathHUD.Panel = Child(hud.deathHUD.gameObject, "Panel");
        Child(hud.deathHUD.Panel, "BG").AddComponent<Image>();
        hud.deathHUD.DeathText = Text(hud.deathHUD.Panel, "Death Text");
        hud.deathHUD.DeathTimer = Text(hud.deathHUD.Panel, "Death Timer");
        // The death panel starts hidden, so Screen's "fainted" line appears only once something
        // activates it.
        hud.deathHUD.Panel.SetActive(false);
        Text(hudObject, "Warning").gameObject.AddComponent<WarningText>();
        Text(hudObject, "Popup").gameObject.AddComponent<PopupNotification>();

        GameObject uiObject = Root("UI");
        uiObject.AddComponent<Canvas>();
        UISpawner ui = uiObject.AddComponent<UISpawner>();
        GameObject wheel = Child(prefabs, "Option Wheel");
        wheel.AddComponent<RectTransform>();
        OptionWheel optionWheel = wheel.AddComponent<OptionWheel>();
        optionWheel.Options = new List<OptionChoice>();
        GameObject choice = Child(prefabs, "Option");
        optionWheel.OptionPrefab = choice.AddComponent<OptionChoice>();
        optionWheel.OptionPrefab.Icon = Child(choice, "Icon").AddComponent<Image>();
        optionWheel.OptionPrefab.BG = Child(choice, "BG").AddComponent<Image>();
        optionWheel.OptionPrefab.text = Text(choice, "Text");
        optionWheel.CirclePart = Child(prefabs, "Circle Part");
        Child(optionWheel.CirclePart, "BG").AddComponent<Image>();
        ui.WheelPrefab = wheel;
        GameObject indicator = Child(prefabs, "Indicator");
        indicator.AddComponent<TargetIndicator>();
        Child(indicator, "Icon").AddComponent<Image>();
        Text(indicator, "Text");
        ui.WarningIndicatorPrefab = indicator;

        GameObject menuObject = Root("ResultMenu");
        ResultMenu menu = menuObject.AddComponent<ResultMenu>();
        menu.Panel = Child(menuObject, "Panel");
        menu.StarContainer = Child(menu.Panel, "Stars").transform;
        GameObject star = Child(prefabs, "Star");
        star.AddComponent<Animator>();
        star.AddComponent<ResultStar>().fillImage = Child(star, "Fill").AddComponent<Image>();
        menu.StarPrefab = star;
        menu.returnButton = Child(menu.Panel, "Return").AddComponent<Button>();
        Text(menu.returnButton.gameObject, "Label", "Return to Lobby");
        // This listener is what "click Return" reaches through Run.
        menu.returnButton.onClick.AddListener(menu.InvokeReturnAction);
        menu.TitleText = Text(menu.Panel, "Title", "Well Done!");
        menu.PointsText = Text(menu.Panel, "Points");
        menu.DifficultyText = Text(menu.Panel, "Difficulty");
        // Each role label gets a child "Value" that holds its own "Text".
        TextMeshProUGUI Role(string name)
        {
            TextMeshProUGUI t = Text(menu.Panel, name);
            Text(Child(t.gameObject, "Value"), "Text");
            return t;
        }
        menu.ReceptionistText = Role("Receptionist");
        menu.CrafterText = Role("Crafter");
        menu.RefinerText = Role("Refiner");
        menu.GathererText = Role("Gatherer");
        menu.AssemblerText = Role("Assembler");
        menu.FaintsText = Role("Faints");

        GameManager game = Root("GameManager").AddComponent<GameManager>();
        game.levelData = ScriptableObject.CreateInstance<LevelData>();
        GenericOrder procedural = ScriptableObject.CreateInstance<GenericOrder>();
        procedural.ProcedurallyGenerated = true;
        // Both material flags are combined, allowing iron and deer leather.
        procedural.allowedMaterials = ValidMaterials.Iron | ValidMaterials.DeerLeather;
        GenericOrder fixedOrder = ScriptableObject.CreateInstance<GenericOrder>();
        // A fixed order of size 2 with one component-specific requirement of amount 2.
        fixedOrder.requirements.size = 2;
        fixedOrder.requirements.componentRequirements.Add(new GenericRequirements.GenericRequirement { ComponentSpecific = true, amount = 2 });
        GenericOrder keyOrder = ScriptableObject.CreateInstance<GenericOrder>();
        keyOrder.KeyOrder = true;
        keyOrder.ProcedurallyGenerated = true;
        game.levelData.orders.Add(new LevelData.LevelOrder { order = procedural });
        game.levelData.orders.Add(new LevelData.LevelOrder { order = fixedOrder });
        // The key order is marked as key both on the order itself and on its level entry.
        game.levelData.orders.Add(new LevelData.LevelOrder { order = keyOrder, keyOrder = true });
        game.SpawnLocations = new[] { spawn };
        game.resultMenu = menu;
        // The options menu hangs under the HUD and starts hidden.
        game.optionsMenu = Child(hudObject, "Options Menu");
        game.optionsMenu.SetActive(false);

        // Stations, around the spawn point.
        Station<WorkCraftingStation>("WorkBench", new Vector3(1.6f, 0, 1.6f),
            ("HandleTab", s => Action("Handle", e => s.CraftHandle())), ("ExtensionTab", s => Action("Extension", e => s.CraftExtension())));
        // The stations stand about 2.3 from the spawn point: (1.6, 0, 1.6) has length √5.12 ≈
        // 2.26.
        Station<AnvilCraftingStation>("Anvil", new Vector3(2.3f, 0, 0),
            ("SwordTab", s => Action("Sword", e => s.CraftItemComponent(ComponentType.Sword))));
        Station<EnchantingStation>("EnchantingTable", new Vector3(1.6f, 0, -1.6f),
            ("FireTab", s => Action("Fire", e => s.EnchantFire())), ("IceTab", s => Action("Ice", e => s.EnchantIce())));

        GameObject rackObject = Root("TanningRack", new Vector3(0, 0, -2.3f), 7);
        rackObject.AddComponent<NetworkIdentity>();
        Box(rackObject, new Vector3(1.2f, 1.2f, 0.3f));
        TanningRack rack = rackObject.AddComponent<TanningRack>();
        rack.LeatherMesh = Child(rackObject, "Leather Mesh", new Vector3(0, 0.8f, 0.2f));
        rack.LeatherMesh.AddComponent<MeshRenderer>();
        rack.VFX = Child(rackObject, "VFX");
        rack.rawDeerSkin = new UnityEngine.Material { name = "Raw Deer Skin" };
        rack.deerSkin = new UnityEngine.Material { name = "Deer Skin" };
        // One recipe: raw deer leather tans into deer leather.
        rack.recipes = new[] { new TanningRack.TanningRecipe { ingredient = RawMaterialType.RawDeerLeather, result = RefinedMaterialType.DeerLeather } };

        GameObject smelterObject = Root("Smelter", new Vector3(-1.6f, 0, -1.6f), 7);
        smelterObject.AddComponent<NetworkIdentity>();
        Box(smelterObject, new Vector3(1, 1.2f, 1));
        Smelter smelter = smelterObject.AddComponent<Smelter>();
        smelter.output = Child(smelterObject, "Output", new Vector3(0.8f, 0.3f, 0.8f)).transform;
        // The smelter reuses the tanning recipe type to map iron ore to iron and copper ore to
        // copper.
        smelter.recipes = new[] {
            new TanningRack.TanningRecipe { ingredient = RawMaterialType.IronOre, result = RefinedMaterialType.Iron },
            new TanningRack.TanningRecipe { ingredient = RawMaterialType.CopperOre, result = RefinedMaterialType.Copper } };
        // A trigger on top of the smelter, on layer 0 unlike its parent's layer 7, linked back to
        // the smelter.
        GameObject inner = Child(smelterObject, "Inner", new Vector3(0, 1.2f, 0), 0);
        Box(inner, new Vector3(0.8f, 0.5f, 0.8f), true);
        inner.AddComponent<InnerSmelter>().smelter = smelter;

        GameObject liftObject = Root("CargoLift", new Vector3(-3.4f, 0, 0));
        liftObject.AddComponent<NetworkIdentity>();
        CargoLift lift = liftObject.AddComponent<CargoLift>();
        lift.model = Child(liftObject, "Lift").transform;
        // The platform box is lowered 0.1 so its top face lies at the model's origin.
        Box(lift.model.gameObject, new Vector3(2, 0.2f, 2)).center = new Vector3(0, -0.1f, 0);
        GameObject rider = Child(lift.model.gameObject, "Rider", new Vector3(0, 0.05f, 0)); // clear of the ground, which it would carry
        Box(rider, new Vector3(2, 2, 2), true);
        rider.AddComponent<TransportCollider>();
        // Two stops: the bottom at the lift's height and the top 3 units above it.
        lift.targetPoints = new List<Transform> { Child(liftObject, "Bottom").transform, Child(liftObject, "Top", new Vector3(0, 3, 0)).transform };
        CargoButton LiftButton(string name, float z, UnityEngine.Events.UnityAction<BaseEventData> call)
        {
            // The buttons are children of the moving model, so they ride with it. They are on
            // layer 7 and entered in Named so "look LiftUp" can find them.
            GameObject b = Child(lift.model.gameObject, name, new Vector3(0.9f, 1.2f, z), 7);
            Box(b, new Vector3(0.15f, 0.15f, 0.15f));
            CargoButton button = b.AddComponent<CargoButton>();
            button.TriggeredFunctions = new TriggerEvent();
            button.TriggeredFunctions.AddListener(call);
            Named[name] = b;
            return button;
        }
        lift.forwardButton = LiftButton("LiftUp", 0.3f, e => lift.MoveFoward());
        lift.backwardButton = LiftButton("LiftDown", -0.3f, e => lift.MoveBackward());

        GameObject killObject = Root("KillBox", new Vector3(0, 0, -8));
        // A trigger 8 units behind the spawn with a one-second kill time and its own death
        // message.
        Box(killObject, new Vector3(3, 2, 3), true);
        KillBox kill = killObject.AddComponent<KillBox>();
        kill.killTime = 1;
        kill.deathString = "You fell in the pit!";

        GameObject signObject = Root("OpenSign", new Vector3(0, 1, 2.3f), 7);
        signObject.AddComponent<NetworkIdentity>();
        Box(signObject, new Vector3(0.8f, 0.5f, 0.1f));
        signObject.AddComponent<Animator>();
        signObject.AddComponent<NetworkAnimator>();
        signObject.AddComponent<OpenSign>();

        GameObject stationObject = Root("OrderStation", new Vector3(-1.7f, 0, 1.7f));
        stationObject.AddComponent<NetworkIdentity>();
        OrderStation orders = stationObject.AddComponent<OrderStation>();
        orders.customerPrefab = customer;
        orders.enterPoint = Child(stationObject, "Enter", new Vector3(-6, 0, 4)).transform;
        orders.waitPoint = Child(stationObject, "Wait", new Vector3(-0.3f, 0, 0.6f)).transform;
        orders.exitPoint = Child(stationObject, "Exit", new Vector3(4, 0, 6)).transform;
        GameObject counter = Child(stationObject, "Counter", new Vector3(0.7f, 0, -0.2f));
        Box(counter, new Vector3(0.6f, 0.9f, 0.6f));
        orders.pickupPoint = Child(counter, "Pickup", new Vector3(0, 1, 0)).transform;
        for (int i = 0; i < 2; i++)
        {
            // Two pins, OrderPin1 and OrderPin2, at x -1 and -0.5. Each has its key icon and model
            // hidden.
            GameObject pinObject = Child(stationObject, "OrderPin" + (i + 1), new Vector3(-1 + i * 0.5f, 2, 0.5f));
            OrderPin pin = pinObject.AddComponent<OrderPin>();
            pin.OrderNumber = Text(pinObject, "Number");
            pin.Name = Text(pinObject, "Name");
            pin.Time = Text(pinObject, "Time");
            pin.KeyIcon = Child(pinObject, "Key Icon");
            pin.KeyIcon.SetActive(false);
            Child(pinObject, "Model").SetActive(false);
            Named[pinObject.name] = pinObject;
        }

        GameObject bookObject = Root("TutorialBook", new Vector3(-0.9f, 0, 0.9f), 7);
        bookObject.AddComponent<NetworkIdentity>();
        bookObject.AddComponent<Rigidbody>();
        bookObject.AddComponent<NetworkMovable>();
        Box(bookObject, new Vector3(0.3f, 0.06f, 0.4f));
        bookObject.AddComponent<Animator>();
        TutorialBook book = bookObject.AddComponent<TutorialBook>();
        book.animator = bookObject.AddComponent<NetworkAnimator>();
        GameObject pages = Child(bookObject, "Pages");
        book.autoFlip = pages.AddComponent<AutoFlip>();
        book.autoFlip.ControledBook = pages.AddComponent<Book>();
        book.autoFlip.ControledBook.background = new Sprite { name = "Background" };
        // Four page sprites, named "Page 1" through "Page 4".
        book.autoFlip.ControledBook.bookPages = Enumerable.Range(1, 4).Select(i => new Sprite { name = "Page " + i }).ToArray();
        book.leftPicture = Child(bookObject, "Left Picture").AddComponent<SpriteRenderer>();
        book.rightPicture = Child(bookObject, "Right Picture").AddComponent<SpriteRenderer>();
        book.bookCanvas = Child(bookObject, "Canvas").AddComponent<Canvas>();
        book.PageTurnEventSFX = new Event("Page_Turn");

        // The player.
        Player = Root("Player", spawn.position, 2);
        Player.AddComponent<NetworkIdentity>();
        Player.AddComponent<CharacterController>();
        Input = Player.AddComponent<PlayerInput>();
        PlayerMovement movement = Player.AddComponent<PlayerMovement>();
        Control = Player.AddComponent<PlayerControl>();
        RoomPlayer room = Player.AddComponent<RoomPlayer>();
        // The display name comes from saved preferences and is reused for the name tag.
        room.DisplayName = SaveData.instance.playerPrefs.Name;
        room.InGame = true;
        Player.AddComponent<NetworkCommands>();
        Player.AddComponent<ItemGeneration>();
        // Preview is a root, so it sits in Named and roots, but the final activation pass leaves
        // it inactive.
        Player.AddComponent<ItemCrafting>().preview = Root("Preview");
        Player.AddComponent<OrderManager>();
        Player.AddComponent<Animator>();
        Player.AddComponent<CharacterAnimMovementSounds>();
        Child(Player, "Body").AddComponent<SkinnedMeshRenderer>();
        Text(Player, "Name Tag", room.DisplayName);
        GameObject autoCatch = Child(Player, "AutoCatch", new Vector3(0, 0.6f, 0.6f));
        Box(autoCatch, new Vector3(1, 1.2f, 1), true);
        autoCatch.AddComponent<AutoCatch>();
        movement.Head = Child(Player, "Head", new Vector3(0, 1.6f, 0));
        movement._Camera = Child(movement.Head, "Camera");
        movement._Camera.AddComponent<Camera>();
        Control.firstPersonAnimator = Child(movement._Camera, "Arms").AddComponent<Animator>();
        // The hold point sits under the camera, so it follows both yaw and pitch.
        Child(movement._Camera, "Target Hold Position", new Vector3(0.3f, -0.3f, 0.7f));
        // A linear throw curve, 0 at the start and 1 at the end.
        Control.throwCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        CustomOrder test = ScriptableObject.CreateInstance<CustomOrder>();
        test.itemPrefab = customItem;
        Control.testOrder = test;
        GameNetworkManager.instance.RoomPlayers.Add(room);

        // Scene loaded: wake everything, then the host starts with its local player.
        foreach (GameObject g in roots) g.SetActive(g != Named["Preview"]);
        // The host starts only after the scene objects are awake. The player is then attached to
        // the local connection, the scene is loaded by name and 0.1 s passes before Build returns.
        NetworkServer.StartHost();
        NetworkServer.AddPlayerForConnection(NetworkServer.localConnection, Player);
        SceneManager.LoadScene("Workshop");
        Loop.Run(0.1f);
    }
}

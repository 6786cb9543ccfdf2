/*
 * Drives a player through a freshly built Workshop in each test, using text commands (Run), raw
 * input (Input) and direct calls, then checks transforms, SaveData stats, objects found by name
 * prefix and captured console output. Spawn creates items through NetworkCommands' ItemGeneration
 * and runs one frame before looking them up. Each test ends with Ok, so any exception recorded in
 * Loop.exceptions during the test fails it.
 */
using System;
using System.IO;
using System.Linq;
using Mirror;
using UnityEngine;
using Xunit;
using static UnityEngine.Object;

public class PlayerTests
{
    /// <summary>
    /// Counts OnStartAuthority calls, so Network can assert that the first authority grant raised
    /// it exactly once.
    /// </summary>
    class Probe : NetworkBehaviour { public int n; public override void OnStartAuthority() => n++; }
    static PlayerStats S => SaveData.instance.playerStats;
    /// <summary>
    /// y comes last, but the position is built as (x, y, z). Hold therefore passes p.x, p.z, p.y to
    /// place an item at a 3D point. With several matches, the last Item whose name starts with n is
    /// returned.
    /// </summary>
    static GameObject Spawn(string n, float x, float z, float y = 0)
    {
        NetworkCommands.instance.GetComponent<ItemGeneration>().SpawnItemComponent(n, new Vector3(x, y, z));
        Loop.Frame();
        return FindObjectsOfType<Item>().Last(i => i.name.StartsWith(n)).gameObject;
    }
    /// <summary>
    /// Runs the commands in order and joins their outputs, so Assert.Contains can match text
    /// produced by any step.
    /// </summary>
    static string Run(Workshop w, params string[] l) => string.Concat(l.Select(w.Run));
    /// <summary>
    /// Matches by name prefix over every Transform, so clone names such as "Iron(Clone)" also
    /// count.
    /// </summary>
    static bool Has(string n) => FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(n));
    static string Log(Action a)
    {
        // Swaps Console.Out for a StringWriter while a runs, then puts the previous writer back
        // and returns what was written.
        var o = Console.Out; var s = new StringWriter(); Console.SetOut(s); a(); Console.SetOut(o); return s + "";
    }
    static void Ok() => Assert.Empty(Loop.exceptions);
    /// <summary>
    /// Reads the enabled flag of the nearest Outline on g or its parents, which shows whether g is
    /// highlighted.
    /// </summary>
    static bool Lit(GameObject g) => g.GetComponentInParent<InteractableOutline.Outline>().enabled;

    [Fact]
    public void Move()
    {
        var w = Workshop.Build(); var m = w.Player.GetComponent<PlayerMovement>(); var t = w.Player.transform;
        w.Run("move 0 1"); float z = t.position.z;
        // The sprint step must cover more than 1.3 times the walked distance. For example, if
        // walking reached z = 0.5, the sprint step must add more than 0.65.
        w.Run("press sprint"); Assert.True(t.position.z - z > z * 1.3f && z > 0.3f);
        Run(w, "release sprint", "move 0 0", "press jump");
        Assert.True(t.position.y > 0.3f && m._verticalVelocity > 0);
        w.Run("wait 1");
        // After landing, vertical velocity must be within 0.5 below baseVerticalVelocity.
        Assert.Equal(0, t.position.y, 3); Assert.InRange(m._verticalVelocity, m.baseVerticalVelocity - 0.5f, m.baseVerticalVelocity);
        w.Input.Send("Look", new Vector2(30, 10)); Loop.Frame();
        // A look input of (30, 10) gives a yaw of 30 and a camera pitch of 350, which is -10
        // wrapped into the 0–360 range.
        Assert.Equal(30, t.eulerAngles.y, 1); Assert.Equal(350, m._Camera.transform.localEulerAngles.x, 1);
        var c = m._Camera.GetComponent<Camera>();
        w.Run("press zoom"); w.Run("wait 1"); Assert.InRange(c.fieldOfView, 30, 31);
        w.Run("release zoom"); w.Run("wait 1"); Assert.InRange(c.fieldOfView, 59, 60);
        Ok();
    }

    [Fact] // a wall hides an item
    public void Aim()
    {
        var w = Workshop.Build(); var s = Spawn("IronSword", 0, 1.5f);
        Assert.Contains("aiming at: Sword", Run(w, "look IronSword"));
        Assert.True(Lit(s));
        w.Run("look OpenSign");
        Assert.False(Lit(s)); Assert.True(Lit(w.Named["OpenSign"]));
        // The wall sits at z = 1, between the player and the sword at z = 1.5. Its 2×4×0.1 box
        // blocks sensing, so nothing is sensed and the sword's outline stays off.
        var wall = new GameObject("Wall"); wall.transform.position = new Vector3(0, 0, 1);
        wall.AddComponent<BoxCollider>().size = new Vector3(2, 4, 0.1f);
        w.Run("look IronSword");
        Assert.Null(w.Control.sensedGameObject); Assert.False(Lit(s));
        Ok();
    }

    [Fact]
    public void Hold()
    {
        var w = Workshop.Build(); var s = Spawn("IronSword", 0, 1.5f);
        Assert.Contains("holding: IronSword", Run(w, "look IronSword", "press interact", "release interact"));
        Assert.True(Has("Pickup VFX"));
        Run(w, "move 1 0", "wait 0.3", "move 0 0");
        Assert.Equal(w.Control.targetHoldTransform.position, s.transform.position);
        Assert.True(s.GetComponent<Rigidbody>().isKinematic);
        w.Control.ThrowHoldObject(0);
        // Interact is held on Ground for 0.2 s with an empty hand, then an item appears 1 up and
        // 0.6 ahead in player space and becomes the held object. Rules shows an item at a
        // different spot not being caught when no wait is run.
        Run(w, "look Ground", "press interact", "wait 0.2");
        var p = w.Player.transform.TransformPoint(new Vector3(0, 1, 0.6f));
        Assert.Equal(Spawn("DeerLeatherHandle", p.x, p.z, p.y), w.Control.HoldObject);
        Ok();
    }

    [Fact] // then an empty hand un-interacts a station
    public void Throw()
    {
        var w = Workshop.Build(); var s = Spawn("IronSword", 0, 1.5f); var i = s.GetComponent<Item>(); int d = 0;
        // Both the local and the server drop callbacks increment d, so d == 2 means each fired
        // once.
        i.OnDropped += p => d++; i.OnDroppedServerCallback += (p, n) => d++;
        Run(w, "look IronSword", "press interact", "release interact");
        var hp = w.Control.targetHoldTransform; float z = hp.localPosition.z;
        Run(w, "press throw", "wait 1");
        // Holding throw for 1 s pulls the hold point back by more than 0.09 along local z.
        Assert.True(hp.localPosition.z < z - 0.09f);
        w.Run("release throw");
        var rb = s.GetComponent<Rigidbody>();
        Assert.True(!w.Control.HoldObject && d == 2 && S.Throws.value == 1 && !rb.isKinematic && rb.velocity.z > 5 && Has("Throw VFX"));
        // LeftShift R spawns materials (DebugKeys checks "Iron("). An Iron is then picked up and
        // placed on the Anvil.
        Run(w, "key LeftShift R", "wait 1", "look Iron", "press interact", "release interact", "look Anvil", "press interact", "release interact");
        var a = w.Named["Anvil"].GetComponent<CraftingStation>(); w.Look(a.Argument);
        // A throw with an empty hand while looking at the anvil's argument takes it off the
        // station and makes Sparks.
        Run(w, "press throw", "release throw");
        Assert.Null(a.Argument); Assert.True(Has("Sparks"));
        Ok();
    }

    [Fact]
    public void Assemble()
    {
        var w = Workshop.Build(); var s = Spawn("IronSword", 0, 1.5f); Spawn("DeerLeatherHandle", 0.6f, 1.5f);
        var p = w.Named["Preview"];
        Run(w, "look DeerLeatherHandle", "press interact", "release interact", "look IronSword");
        // While a handle is held and the sword is aimed at, the preview is active and sits at the
        // hit point. The connected handle must later land within 1e-3 of that spot.
        Assert.True(p.activeSelf && w.Control.hit.point == p.transform.position);
        var at = p.transform.position;
        Run(w, "press interact", "release interact");
        var i = s.GetComponent<Item>();
        Assert.True(i.Components.Count == 2 && S.ComponentsConnected.value == 1 && !p.activeSelf && !Has("DeerLeatherHandle"));
        Assert.True(Vector3.Distance(at, i.Components.Single(c => c.name == "Handle").transform.position) < 1e-3f);
        // Throwing while looking at the attached Handle detaches it, leaving one component and a
        // loose DeerLeatherHandle.
        Run(w, "look Handle", "press throw", "release throw");
        Assert.Single(i.Components); Assert.True(Has("DeerLeatherHandle"));
        Ok();
    }

    [Fact]
    public void Ping()
    {
        var w = Workshop.Build();
        Assert.Contains("indicator: !", Run(w, "look Anvil", "press utility", "release utility"));
        Assert.Equal(Screen.width / 2, FindObjectOfType<TargetIndicator>().transform.position.x, 0);
        Ok();
    }

    [Fact]
    public void Options()
    {
        var w = Workshop.Build(); var g = GameManager.instance;
        Run(w, "press options", "release options");
        Assert.True(g.InOptions && g.optionsMenu.activeSelf); Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Run(w, "move 0 1", "wait 0.5", "look Anvil", "press utility");
        // While options are open, movement and utility input are ignored: the player stays at the
        // origin and no Indicator appears.
        Assert.Equal(Vector3.zero, w.Player.transform.position); Assert.False(Has("Indicator"));
        w.Run("press options");
        Assert.False(g.InOptions); Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Ok();
    }

    [Fact]
    public void Faint()
    {
        var w = Workshop.Build(); var t = w.Player.transform; int d = 0; w.Control.OnDeath += p => d++;
        Run(w, "move 1 1", "wait 0.5", "move 0 0");
        w.Control.Die("Ouch");
        var o = w.Run("wait 0.1");
        // Joins the body renderer's enabled flag and the name tag's active flag into one string.
        // It reads "FalseFalse" while fainted and "TrueTrue" after respawn.
        string V() => w.Player.GetComponentInChildren<SkinnedMeshRenderer>().enabled + "" + t.Find("Name Tag").gameObject.activeSelf;
        Assert.Contains("fainted: Ouch 4", o); Assert.Contains("popup: Player Fainted!", o);
        Assert.True(Has("Ragdoll") && S.Faints.value == 1 && V() == "FalseFalse");
        w.Run("wait 5");
        // After 5 s the player is back at the first spawn location and OnDeath has fired once.
        Assert.Equal(GameManager.instance.SpawnLocations[0].position, t.position);
        Assert.True(d == 1 && !Has("Ragdoll") && !HUD.instance.deathHUD.Panel.activeSelf && V() == "TrueTrue");
        Ok();
    }

    [Fact] // hit speed and place, then the kill box; another player leaving it spares no one
    public void KnockOut()
    {
        var w = Workshop.Build(); var t = w.Player.transform;
        Run(w, "move 1 0", "wait 0.3", "move 0 0", "hit 9");
        // Neither "hit 9" nor a collision with a relative velocity of 20 on each axis causes a
        // faint. Faints reaches 1 only after the two "hit 10" commands.
        w.Player.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = Vector3.one * 20, contacts = new[] { new ContactPoint(t.position, default) } });
        Assert.Equal(0, S.Faints.value);
        w.Run("hit 10"); w.Run("hit 10"); Assert.Equal(1, S.Faints.value);
        var r = FindObjectsOfType<Animator>().First(a => a.name.StartsWith("Ragdoll"));
        w.Run("wait 2"); Assert.Contains("GetUp", r.triggers);
        var at = r.transform.position; w.Run("wait 3");
        // The player stands up within 0.1 of where the ragdoll lay, and deathTime is reset below
        // zero.
        Assert.True(Vector3.Distance(at, t.position) < 0.1f && w.Control.deathTime < 0);
        // Stepping to z = -8 for 0.5 s and back again does not cause a faint.
        t.position = new Vector3(0, 0, -8); w.Run("wait 0.5"); t.position = Vector3.zero; w.Run("wait 1");
        Assert.Equal(1, S.Faints.value);
        t.position = new Vector3(0, 0, -8);
        var other = new GameObject("Remote", typeof(CharacterController), typeof(PlayerControl)).transform;
        // The local player stays at z = -8 while a remote PlayerControl enters and leaves. The
        // local player still faints with the pit message.
        other.position = t.position; w.Run("wait 0.5"); other.position = Vector3.right * 5;
        Assert.Contains("fainted: You fell in the pit!", w.Run("wait 1"));
        Ok();
    }

    [Fact] // short catch, throw thresholds, one-part disconnect
    public void Rules()
    {
        var w = Workshop.Build();
        // Interact is pressed before the item exists and no frame is waited, so nothing is caught.
        w.Run("look Ground"); w.Input.Press("Interact");
        var h = Spawn("DeerLeatherHandle", 0, 0.6f, 1);
        Assert.Null(w.Control.HoldObject);
        Run(w, "release interact", "look DeerLeatherHandle", "press interact", "release interact", "press throw", "release throw");
        // A throw right after picking an item up is not counted.
        Assert.Equal(0, S.Throws.value);
        Run(w, "wait 1", "look DeerLeatherHandle", "press throw", "release throw");
        Assert.Single(h.GetComponent<Item>().Components);
        Run(w, "press interact", "release interact", "press throw", "wait 0.3", "release throw");
        // Holding throw for 0.3 s counts as a throw but produces no Throw VFX.
        Assert.True(S.Throws.value == 1 && !Has("Throw VFX"));
        Ok();
    }

    [Fact]
    public void DebugKeys()
    {
        var w = Workshop.Build(); Item[] I() => FindObjectsOfType<Item>();
        w.Run("key LeftShift E"); w.Run("wait 1"); var x = Assert.Single(I());
        w.Look(x.Components[0]); Run(w, "press interact", "release interact", "key LeftShift LeftAlt E", "wait 1");
        // LeftShift LeftAlt E spawns a second item whose component has a non-None enchantment.
        var y = I().Single(i => i != x); Assert.NotEqual(EnchantmentType.None, y.GetComponentInChildren<ItemComponent>().enchantmentType);
        w.Look(y.Components[0]);
        Assert.Contains("components: ", Log(() => w.Run("key LeftShift V")));
        Run(w, "key LeftShift R", "key LeftShift T");
        // LeftShift R and T together spawn all five of these materials and ores.
        Assert.True(new[] { "DeerLeather(", "Iron(", "IronOre", "CopperOre", "RawDeerLeather" }.All(Has));
        Run(w, "key LeftShift G", "key LeftShift O");
        Assert.Equal(2, FindObjectsOfType<OrderPaper>().Length);
        w.Run("key LeftShift H"); Assert.False(HUD.instance.Visible);
        w.Run("key LeftShift L"); Assert.True(GameManager.instance.allPlayerStats.ContainsKey("Player"));
        Assert.Contains("fainted: Oh No...", w.Run("key LeftShift K"));
        Ok();
    }

    [Fact]
    public void Network()
    {
        var w = Workshop.Build(); var n = NetworkCommands.instance; var s = Spawn("IronSword", 0, 1.5f);
        var id = s.GetComponent<NetworkIdentity>(); var p = s.AddComponent<Probe>();
        // The first grant gives the item authority and calls OnStartAuthority once.
        n.GainAuthorityForLocalPlayer(id); Assert.True(id.hasAuthority); Assert.Equal(1, p.n);
        n.RemoveAuthorityForLocalPlayer(id); Assert.False(id.hasAuthority);
        n.GainAuthorityForLocalPlayer(id); w.Control.RemoveAllAuthority();
        // RemoveAllAuthority strips the item's authority, but the player's own identity keeps
        // authority.
        Assert.False(id.hasAuthority); Assert.True(w.Player.GetComponent<NetworkIdentity>().hasAuthority);
        Assert.Contains("IronSword(Clone) : IronSwordNone", Log(n.SyncGameToServer));
        n.NetworkDestroy(s); Loop.Frame(); Assert.False(s);
        foreach (var k in new[] { "Anvil", "WorkBench" }) w.Control.PlayAnimation(w.Named[k].GetComponent<NetworkIdentity>());
        // Triggers are recorded in call order: Anvil gives Hammer, then WorkBench gives Scissors.
        Assert.Equal(new[] { "Hammer", "Scissors" }, w.Control.firstPersonAnimator.triggers);
        Ok();
    }
}

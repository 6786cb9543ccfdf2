/*
 * Xunit tests for the sound profiles, footsteps, tutorial book, option wheel, target indicators
 * and visual effects. Each test starts from Workshop.Build() and drives the scene with w.Run
 * console commands, simulated mouse input and Loop time steps. Sounds are read back from the Wwise
 * stub's static Posts list, and most tests end with Ok(), which fails if Loop recorded any
 * exception. The wheel tests share Open and Mouse: they hold the left button while looking at a
 * station, spawn the wheel, then unlock the cursor and aim relative to the wheel.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Event = AK.Wwise.Event;

public class EffectsTests
{
    /// <summary>
    /// Fails the test if Loop collected any exception during the run, including callback failures
    /// passed to Loop.Report.
    /// </summary>
    static void Ok() => Assert.Empty(Loop.exceptions);
    /// <summary>
    /// Flattens posts to Name@object entries joined by commas, e.g.
    /// "Impact_Iron@Iron,Grab_Default@Iron", so one string comparison checks both the events and
    /// their order.
    /// </summary>
    static string Posts() => string.Join(",", Event.Posts.Select(p => p.Name + "@" + p.GameObject.name));
    /// <summary>
    /// Spawns the IronSword prefab through the player's ItemGeneration at Vector3.back and returns
    /// whatever SpawnPrefab gives back.
    /// </summary>
    static GameObject Sword(Workshop w) => w.Player.GetComponent<ItemGeneration>().SpawnPrefab(GameNetworkManager.instance.spawnablePrefabs["IronSword"], Vector3.back, Quaternion.identity);
    /// <summary>
    /// Searches children too, so the enchantment is found wherever the ItemComponent sits under the
    /// spawned object.
    /// </summary>
    static EnchantmentType Ench(GameObject g) => g.GetComponentInChildren<ItemComponent>().enchantmentType;
    static OptionWheel Open(Workshop w, string st, GameObject arg, float x, float y)
    {
        // The order matters: the cursor is locked and the left button held while looking at the
        // station. The cursor is unlocked only after the wheel is spawned, and only then is the
        // mouse aimed.
        Cursor.lockState = CursorLockMode.Locked; Input.SetMouseButton(0, true); w.Run("look " + st);
        var o = UISpawner.instance.SpawnOptionsWheel(w.Named[st].GetComponent<CraftingStation>(), arg, w.Player).GetComponent<OptionWheel>();
        Cursor.lockState = CursorLockMode.None; Mouse(o, x, y);
        return o;
    }
    static void Mouse(OptionWheel o, float x, float y)
    {
        // x and y are screen-pixel offsets from where the wheel's parent projects. (0, 200) points
        // 200 px straight up and (0, 0) is the centre. Loop.Run(0.2f) then lets the wheel update
        // its selection.
        Input.SetMousePosition(Camera.main.WorldToScreenPoint(o.transform.parent.position) + new Vector3(x, y));
        Loop.Run(0.2f);
    }

    // Job 1: profiles by material, UI and player type, default fallback, missing events.
    [Fact]
    public void Sounds()
    {
        var w = Workshop.Build();
        // The scene loaded again: a new manager builds the same profile assets once more.
        var m = Object.Instantiate(SoundProfileManager.instance.gameObject).GetComponent<SoundProfileManager>();
        m.name = "SoundProfileManager";
        // Each bare ItemComponent is named after its material, so the @ part of a post shows which
        // item it was posted on.
        ItemComponent C(RefinedMaterialType t) { var c = new GameObject(t.ToString()).AddComponent<ItemComponent>(); c.materialType = t; return c; }
        var iron = C(RefinedMaterialType.Iron);
        m.PlaySoundEvent(iron, "impact"); m.PlaySoundEvent(iron, "grab"); m.PlaySoundEvent(C(RefinedMaterialType.Copper), "craft");
        m.PlaySoundEvent(UIType.Default, "positive"); m.PlaySoundEvent(UIType.Default, "neutral");
        m.PlaySoundEvent(w.Player.GetComponent<CharacterAnimMovementSounds>(), "walk"); m.PlaySoundEvent(iron, "jump");
        // Seven calls are expected to give five posts. UI "neutral" and an item "jump" post
        // nothing, grab and copper craft fall back to the Default profile, and the UI sound goes
        // on the manager's own object, hence the rename above.
        Assert.Equal("Impact_Iron@Iron,Grab_Default@Iron,Craft_Default@Copper,UI_Positive@SoundProfileManager,Footstep_Walk@Player", Posts());
        Ok();
    }

    // Job 2: footsteps by the speed the player moves at; nothing before Start or without a manager.
    [Fact]
    public void Footsteps()
    {
        var w = Workshop.Build();
        var s = w.Player.GetComponent<CharacterAnimMovementSounds>();
        // Step clears Posts before playing, so each result holds only that one footstep's posts.
        string Step(string t) { Event.Posts.Clear(); s.PlayFootstepSFX(t); return Posts(); }
        w.Run("move 0 1");
        // Moving without sprint, walk posts Footstep_Walk and run posts nothing. After sprint is
        // pressed it flips, which shows in the joined string as walk, empty, empty, run.
        string walking = Step("walk") + "," + Step("run");
        w.Run("press sprint");
        Assert.Equal("Footstep_Walk@Player,,,Footstep_Run@Player", string.Join(",", walking, Step("walk"), Step("run")));
        w.Run("release sprint"); w.Run("move 0 0");
        // Standing still, a land event is still expected to post Footstep_Run.
        Assert.Equal("Footstep_Run@Player", Step("land"));
        var g = new GameObject("C"); g.AddComponent<Animator>();
        // This component gets the call before its Start can run. Step clears Posts before the next
        // check, so only Ok() at the end tests that the call did not throw.
        g.AddComponent<CharacterAnimMovementSounds>().PlayFootstepSFX("land");
        // The Frame lets the destroy take effect. Without a manager, a land step posts nothing.
        Object.Destroy(SoundProfileManager.instance.gameObject); Loop.Frame();
        Assert.Equal("", Step("land"));
        Ok();
    }

    // Job 3: pick up opens, cycle flips, drop closes; replays; pictures; canvas.
    [Fact]
    public void Book()
    {
        var w = Workshop.Build();
        var b = w.Named["TutorialBook"].GetComponent<TutorialBook>();
        string Pics() => b.leftPicture.sprite.name + "|" + b.rightPicture.sprite.name;
        // Flipping forward from the first page and refreshing is expected to show pages 2 and 3.
        // The flip back returns to the start before pickup.
        b.RpcFlipPage(true); b.RpcUpdatePageImages();
        Assert.Equal("Page 2|Page 3", Pics());
        b.RpcFlipPage(false);
        w.Run("look TutorialBook");
        Assert.Contains("holding: TutorialBook", w.Run("press interact"));
        w.Run("release interact");
        Assert.Equal("Background|Page 1", Pics());
        foreach (var c in new[] { "right", "right", "left", "right" }) w.Run("press cycle" + c);
        w.Run("press throw"); w.Run("release throw"); w.Run("press cycleleft");
        // After four held cycles the book rests on page 4, whose right side is the background.
        Assert.Equal(4, b.autoFlip.ControledBook.currentPage);
        Assert.Equal("Page 4|Background", Pics());
        Assert.Equal(new[] { "Open", "Close" }, b.GetComponent<Animator>().triggers);
        // Six Page_Turn posts match the two Rpc flips plus the four held cycles, so the cycle-left
        // after throwing is expected to turn nothing.
        Assert.Equal(6, Event.Posts.Count(p => p.Name == "Page_Turn" && p.GameObject == b.gameObject));
        // V reads canvas, left and right picture enabled states: mode 1 shows only the canvas,
        // mode 2 only the two pictures.
        string V(int i) { b.SetCanvas(i); return $"{b.bookCanvas.enabled}{b.leftPicture.enabled}{b.rightPicture.enabled}"; }
        Assert.Equal("TrueFalseFalse,FalseTrueTrue", V(1) + "," + V(2));
        Ok();
    }

    // Job 4: wheel placed and filled; mouse angle selects; release runs the option.
    [Fact]
    public void Wheel()
    {
        var w = Workshop.Build();
        var sword = Sword(w);
        var o = Open(w, "EnchantingTable", sword, 0, 200);
        var s = o.workstation; var c = o.transform.parent;
        // The wheel's parent sits at the look raycast hit, within 1 mm. The next check requires it
        // to face away from the camera, with forward along the camera-to-wheel line.
        Assert.True(Vector3.Distance(w.Control.hit.point, c.position) < 1e-3f);
        Assert.True(Vector3.Dot(c.forward, (c.position - Camera.main.transform.position).normalized) > 0.99f);
        // The wheel copies each station option's image, text and colour, in the same order.
        Assert.Equal(s.Options.Select(x => (x.image, x.Text, x.Color)), o.Options.Select(x => (x.Icon.sprite, x.text.text, x.color)));
        Assert.Same(o.Options[0], o.SelectedOption);
        // The selected option is enlarged beyond 1.1 times its scale.
        Assert.True(o.Options[0].transform.localScale.x > 1.1f);
        Assert.Same(sword, s.Argument);
        Mouse(o, 0, 0);
        Assert.Null(o.SelectedOption);
        Mouse(o, 0, 200);
        // Releasing the left button with option 0 selected runs it on the next frame. That
        // enchants the sword with Fire, destroys the wheel and clears the station's Argument.
        Input.SetMouseButton(0, false); Loop.Frame();
        Assert.Equal(EnchantmentType.Fire, Ench(sword));
        Assert.True(!o && s.Argument == null);
        Ok();
    }

    // Centre release cancels; lost focus runs the selected option or cancels; a one-option wheel selects at any angle.
    [Fact]
    public void WheelCancel()
    {
        var w = Workshop.Build();
        var sword = Sword(w);
        var o = Open(w, "EnchantingTable", sword, 0, 0);
        // Releasing with the mouse at the centre closes the wheel and clears the Argument but
        // leaves the sword unenchanted, as checked below.
        Input.SetMouseButton(0, false); Loop.Frame();
        Assert.True(!o && o.workstation.Argument == null);
        o = Open(w, "EnchantingTable", sword, 0, 0);
        Loop.Focus(false); Loop.Frame();
        Assert.True(!o && o.workstation.Argument == null);
        Assert.Equal(EnchantmentType.None, Ench(sword));
        o = Open(w, "EnchantingTable", sword, 0, 200);
        // Losing focus while option 0 is selected runs it instead of cancelling.
        Loop.Focus(false); Loop.Frame();
        Assert.True(!o && Ench(sword) == EnchantmentType.Fire);
        o = Open(w, "Anvil", null, -150, -150);
        Assert.Same(o.Options[0], o.SelectedOption);
        Ok();
    }

    // Job 5: indicators follow target or point; three removals; a timed ping goes.
    [Fact]
    public void Indicators()
    {
        var w = Workshop.Build();
        var ui = UISpawner.instance; var sign = w.Named["OpenSign"]; var sp = new Sprite(); var p = new Vector3(1, 1, 3);
        // Three overloads are used: follow an object with a sprite and a world offset, follow an
        // object with text, and stay on a fixed point with text.
        var a = ui.AddTargetIndicator(sign, Vector3.up, Color.red, sp);
        var b = ui.AddTargetIndicator(sign, Vector3.zero, Color.red, "Hi");
        var c = ui.AddTargetIndicator(p, Vector3.zero, Color.red, "P");
        Assert.Same(sp, a.GetComponentInChildren<UnityEngine.UI.Image>().sprite);
        Assert.Contains("indicator: Hi", w.Screen());
        sign.transform.position += Vector3.right; Loop.Frame();
        // After the sign moves and a frame passes, indicator a sits at the screen projection of
        // the sign's position plus its Vector3.up offset. Indicator c stays on p.
        Assert.Equal(Camera.main.WorldToScreenPoint(sign.transform.position + Vector3.up), a.transform.position);
        Assert.Equal(Camera.main.WorldToScreenPoint(p), c.transform.position);
        // Each of the three removal paths is used once.
        a.DestroyIndicator(); b.DestroySelf(); ui.RemoveTargetIndicator(c);
        NetworkCommands.instance.Ping(p, Vector3.up, Color.red, "Here", 1);
        // The last Ping argument acts as a lifetime in seconds: the ping is on screen at 0.8 s and
        // gone at 1.1 s, after the extra 0.3 s.
        Assert.Equal("indicator: Here\n", w.Run("wait 0.8"));
        var g = Object.FindObjectOfType<TargetIndicator>();
        Assert.Equal((Camera.main.WorldToScreenPoint(p + Vector3.up), Color.red), (g.transform.position, g.GetComponentInChildren<UnityEngine.UI.Image>().color));
        Loop.Run(0.3f);
        Assert.Empty(Object.FindObjectsOfType<TargetIndicator>());
        Ok();
    }

    // Job 6: network effect after its delay; SpawnVFX returns it with its trail.
    [Fact]
    public void Effects()
    {
        Workshop.Build();
        var p = Vector3.one;
        // Matching by prefix still finds instances whose names carry a suffix such as "(Clone)".
        Transform[] Fx() => Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Sparks")).ToArray();
        NetworkCommands.instance.SpawnNetworkVFX("Sparks", p, 0.5f);
        // With a 0.5 s delay, nothing exists at 0.4 s and one Sparks object stands at p by 0.6 s.
        Loop.Run(0.4f);
        Assert.Empty(Fx());
        Loop.Run(0.2f);
        Assert.Equal(p, Assert.Single(Fx()).position);
        var v = VFXManager.instance.SpawnVFX("Pickup VFX", p);
        // Transform.Find returns null when no child named Trail exists, which the Unity bool
        // conversion turns into false.
        Assert.True(v.activeInHierarchy && v.transform.position == p && v.transform.Find("Trail"));
        Ok();
    }
}

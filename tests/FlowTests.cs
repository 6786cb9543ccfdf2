/*
 * Xunit tests of the game flow: the console example program, chat fading, the death HUD, the shop
 * sign's hint cycle, popups, the HUD toggle, the end-of-level results and player statistics. Each
 * test builds a fresh Workshop, drives it with w.Run commands such as "look", "press", "hit" and
 * "key LeftShift X", and advances time with Loop.Run and Loop.Frame. Deadlines are bracketed from
 * both sides, e.g. 9.8 s and then 0.2 s more for a 10 s hint, and most tests end by requiring an
 * empty Loop.exceptions.
 */
using System.Collections.Generic;
using System.IO;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using Xunit;

public class FlowTests
{
    /// <summary>
    /// Text of the first TextMeshProUGUI on or under c. An empty string means the text was cleared.
    /// </summary>
    static string T(Component c) => c.GetComponentInChildren<TextMeshProUGUI>().text;
    /// <summary>
    /// Number of live TargetIndicator objects, used as the count of hints on screen.
    /// </summary>
    static int Hints() => Object.FindObjectsOfType<TargetIndicator>().Length;
    /// <summary>
    /// The local player's connection, used for the NetworkCommands overloads aimed at one client.
    /// </summary>
    static NetworkConnection Conn(Workshop w) => w.Player.GetComponent<NetworkIdentity>().connectionToClient;

    // The example program itself, fed typed lines.
    [Fact]
    public void Example()
    {
        var o = System.Console.Out; var sw = new StringWriter();
        // The scripted input ends with "click Return", which is expected to carry the run back to
        // the Lobby scene.
        System.Console.SetIn(new StringReader("look OpenSign\npress interact\nkey LeftShift R\nlook DeerLeather\npress interact\nrelease interact\nkey LeftShift O\nwait 1\nlook OrderPaper\nkey LeftShift L\nwait 3\nclick Return\n"));
        System.Console.SetOut(sw);
        // finally puts the real console output back even if Main throws, so later tests still
        // print normally.
        try { Program.Main(); } finally { System.Console.SetOut(o); }
        string s = sw.ToString();
        Assert.Contains("popup: Shop Opened!", s); Assert.Contains("holding: DeerLeather", s); Assert.Contains("order: ORDER #1", s);
        Assert.Contains("return button: can be pressed (click Return)", s); Assert.Contains("scene: Lobby", s);
        Assert.Empty(Loop.exceptions);
    }

    // A chat line fades and is gone after 2 s, not before.
    [Fact]
    public void ChatFade()
    {
        Workshop.Build(); var b = HUD.instance.chatBox;
        b.LogText("hi");
        // The line just logged is the chat box's last child.
        GameObject l = b.transform.GetChild(b.transform.childCount - 1).gameObject;
        Loop.Run(1);
        // One second into the two-second life the line is about half faded.
        Assert.InRange(l.GetComponent<CanvasGroup>().alpha, 0.4f, 0.6f);
        // Assert.True on a GameObject uses Unity's conversion, so the line must still exist at 1.9
        // s and be destroyed by 2.1 s.
        Loop.Run(0.9f); Assert.True(l);
        Loop.Run(0.2f); Assert.False(l);
        Assert.Empty(Loop.exceptions);
    }

    // Knocked out: text, no BG, whole seconds, panel hides at 0; a full death shows BG.
    [Fact]
    public void Death()
    {
        var w = Workshop.Build(); var d = HUD.instance.deathHUD; var bg = d.Panel.transform.Find("BG").gameObject;
        // A 10-point hit knocks the player out: the message gets the tip text, the countdown
        // starts at 4 and the background stays hidden.
        Assert.Contains("fainted: Watch out for flying objects! 4", w.Run("hit 10"));
        Assert.False(bg.activeSelf);
        // The panel is still up at 4.6 s and gone by 4.9 s, so it hides when the whole-second
        // countdown reaches 0.
        Loop.Run(4.6f); Assert.True(d.Panel.activeSelf);
        Loop.Run(0.3f); Assert.False(d.Panel.activeSelf);
        // Debug K is a full death: a different message, with the background shown.
        Assert.Contains("fainted: Oh No... 4", w.Run("key LeftShift K"));
        Assert.True(bg.activeSelf);
        Assert.Empty(Loop.exceptions);
    }

    // Hint at 10 s, hides after 15, back 20 s later; interact opens the shop once and ends the hint.
    [Fact]
    public void Sign()
    {
        var w = Workshop.Build(); var a = w.Named["OpenSign"].GetComponent<Animator>();
        // Timeline: the hint appears at 10 s, stays through 24.8 s, is gone at 25 s and returns at
        // 45 s.
        Loop.Run(9.8f); Assert.Equal(0, Hints());
        Loop.Run(0.2f); Assert.Contains("indicator: Open the shop when you're ready!", w.Screen());
        Loop.Run(14.8f); Assert.Equal(1, Hints());
        Loop.Run(0.2f); Assert.Equal(0, Hints());
        Loop.Run(19.8f); Assert.Equal(0, Hints());
        Loop.Run(0.2f); Assert.Equal(1, Hints());
        Loop.Run(15);
        w.Run("look OpenSign");
        // Interacting opens the shop, shows the popup and sets GameStarted.
        Assert.Contains("popup: Shop Opened!", w.Run("press interact"));
        Assert.True(GameManager.instance.GameStarted);
        w.Run("release interact");
        // The popup text lasts between 0.6 s and 0.8 s after the release.
        Loop.Run(0.6f); Assert.Equal("Shop Opened!", T(PopupNotification.instance));
        Loop.Run(0.2f); Assert.Equal("", T(PopupNotification.instance));
        // Once the shop is open, 25 s pass without a hint, so opening ends the hint cycle.
        Loop.Run(25); Assert.Equal(0, Hints());
        w.Run("press interact");
        // Across both presses the sign got a single Flip and no second popup, so the shop opens
        // only once.
        Assert.Equal(new[] { "Flip" }, a.triggers);
        Assert.Equal("", T(PopupNotification.instance));
        Assert.Empty(Loop.exceptions);
    }

    // With AutoHosting in the scene a sign schedules no hint.
    [Fact]
    public void SignHosted()
    {
        var w = Workshop.Build();
        new GameObject("Host").AddComponent<AutoHosting>();
        Object.Destroy(w.Named["OpenSign"]);
        // The copy starts while AutoHosting exists. The destroyed original still serves as the
        // template, since Unity's Destroy takes effect later.
        Object.Instantiate(w.Named["OpenSign"]);
        // 11 s passes the 10 s point where an unhosted sign would show its hint.
        Loop.Run(11); Assert.Equal(0, Hints());
    }

    // Popup and warning texts last their seconds; a new text restarts the time.
    [Fact]
    public void Popups()
    {
        var w = Workshop.Build(); var n = NetworkCommands.instance; var p = PopupNotification.instance; var t = WarningText.instance;
        // A 1 s warning to this connection and a 2 s popup to everyone.
        n.ShowWarningText(Conn(w), "W", 1); n.ShowNetworkPopup("P", 2);
        Loop.Run(0.9f); Assert.Equal("W", T(t));
        // At 1.1 s the warning is cleared while the popup remains.
        Loop.Run(0.2f); Assert.Equal("", T(t)); Assert.Equal("P", T(p));
        n.ShowNetworkPopup(Conn(w), "Q", 1);
        // Q replaces P and restarts the time: at 2.05 s, past P's 2 s, Q still shows, and it
        // clears 1.05 s after it was sent.
        Loop.Run(0.95f); Assert.Equal("Q", T(p));
        Loop.Run(0.1f); Assert.Equal("", T(p));
        Assert.Empty(Loop.exceptions);
    }

    [Fact]
    public void Chat()
    {
        var w = Workshop.Build();
        NetworkCommands.instance.LogMessage("a");
        NetworkCommands.instance.LogMessage(Conn(w), "b");
        // Both LogMessage overloads, to all and to one connection, write to the chat in call
        // order.
        Assert.StartsWith("chat: a\nchat: b\n", w.Screen());
        Assert.Empty(Loop.exceptions);
    }

    [Fact]
    public void Hud()
    {
        var w = Workshop.Build(); var g = HUD.instance.GetComponent<CanvasGroup>();
        // Shift+H toggles Visible, and the CanvasGroup alpha is 0 or 1 at once, with no frames
        // run.
        w.Run("key LeftShift H"); Assert.False(HUD.instance.Visible); Assert.Equal(0, g.alpha);
        w.Run("key LeftShift H"); Assert.True(HUD.instance.Visible); Assert.Equal(1, g.alpha);
        Assert.Empty(Loop.exceptions);
    }

    // Debug L: stats sent, menu after the delay, points count up, stars, roles, host returns to lobby.
    [Fact]
    public void LevelEnd()
    {
        var w = Workshop.Build(); var m = GameManager.instance.resultMenu; var s = SaveData.instance.playerStats;
        GameManager.instance.points = 250; s.UpdateStatistic("OrdersManaged", 3);
        w.Run("key LeftShift L");
        // The level end copies this player's statistics into allPlayerStats under "Player"
        // straight away.
        Assert.Equal(3, GameManager.instance.allPlayerStats["Player"].OrdersManaged.value);
        // At 1.76 s the menu is still closed and the cursor locked. The loop then runs at most
        // nine frames until the panel opens.
        Loop.Run(1.76f); Assert.False(m.Panel.activeSelf); Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        for (int i = 0; i < 9 && !m.Panel.activeSelf; i++) Loop.Frame();
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        bool F(int i) => m.StarContainer.GetChild(i).GetComponent<Animator>().triggers.Contains("Fill");
        // The shown points count up each frame, 25 then 47, toward the final 250.
        Loop.Frame(); Assert.Equal("25", m.PointsText.text);
        Loop.Frame(); Assert.Equal("47", m.PointsText.text);
        Loop.Run(0.14f); Assert.False(F(0));
        // The first star fills between 0.14 s and 0.18 s after the count, the second by 0.48 s.
        // With 250 points the third never fills and its fill image stays disabled.
        Loop.Run(0.04f); Assert.True(F(0)); Assert.False(F(1));
        Loop.Run(0.3f); Assert.True(F(1));
        Loop.Run(3); Assert.False(F(2)); Assert.False(m.StarContainer.GetChild(2).GetComponent<ResultStar>().fillImage.enabled);
        Assert.Equal("250", m.PointsText.text);
        Assert.Equal("Well Done!", m.TitleText.text); Assert.Equal("Solo", m.DifficultyText.text);
        Assert.Equal("Receptionist - Player", m.ReceptionistText.text); Assert.Equal("3 Orders Managed", T(m.ReceptionistText.transform.GetChild(0)));
        // As host, pressing return disables the button, marks ReturningToLobby and loads the Lobby
        // scene.
        m.returnButton.onClick.Invoke();
        Assert.Equal("Returning...", T(m.returnButton)); Assert.False(m.returnButton.interactable);
        Assert.True(GameManager.instance.ReturningToLobby); Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        // The player's shadows are expected to be back on after the return.
        Assert.Equal(ShadowCastingMode.On, w.Player.GetComponentInChildren<SkinnedMeshRenderer>().shadowCastingMode);
        Assert.Empty(Loop.exceptions);
    }

    // Client menu, result 0, Band/Party, and the role's gain rules.
    [Fact]
    public void ResultRules()
    {
        var w = Workshop.Build(); var m = GameManager.instance.resultMenu; var r = GameNetworkManager.instance.RoomPlayers;
        // Repeating the first room player gives three entries, read as "Band"; a fourth below
        // makes "Party".
        r.Add(r[0]); r.Add(r[0]);
        // A client (false) with 0 points gets "Oh No..." and a disabled button waiting on the
        // host.
        m.StartCoroutine(m.OpenResultMenu(false, 0)); Loop.Frame();
        Assert.Equal("Band", m.DifficultyText.text); Assert.Equal("Oh No...", m.TitleText.text);
        Assert.Equal("Waiting on host", T(m.returnButton)); Assert.False(m.returnButton.interactable);
        r.Add(r[0]); m.StartCoroutine(m.OpenResultMenu(true, 0)); Loop.Frame();
        Assert.Equal("Party", m.DifficultyText.text);
        // P sets start values at start and then ends Faints at v, so the gain is v minus start.
        PlayerStats P(float start, float v) { var p = new PlayerStats(); p.UpdateStatistic("Faints", start); p.SetStartValues(); p.UpdateStatistic("Faints", v - start); return p; }
        var d = new Dictionary<string, PlayerStats> { ["A"] = P(4, 5), ["B"] = P(0, 3), ["C"] = P(0, 3) };
        // The comparison is by gain: A gains 1, and B and C gain 3. With B and C tied, the earlier
        // entry B is expected.
        Assert.Equal(new KeyValuePair<string, float>("B", 3), m.GetMaxValue(d, d["A"].Faints));
    }

    // Statistics by ID and by statistic, packed by ID; no players gives ("", -1).
    [Fact]
    public void Stats()
    {
        var w = Workshop.Build(); var s = SaveData.instance.playerStats;
        NetworkCommands.instance.UpdateStatistic(Conn(w), "Throws", 2);
        // "Nope" names no statistic: the pack still has 7 entries summing to 3, i.e. Throws 2 plus
        // Faints 1.
        s.UpdateStatistic(s.Faints, 1); s.UpdateStatistic("Nope", 5);
        var p = s.PackPlayerStats();
        Assert.Equal(7, p.Count);
        float sum = 0; foreach (var e in p) { Assert.Equal(e.Key, e.Value.ID); sum += e.Value.value; }
        Assert.Equal(3, sum); Assert.Equal(2, p["Throws"].value); Assert.Equal(1, p["Faints"].value);
        // An empty dictionary yields ("", -1).
        Assert.Equal(new KeyValuePair<string, float>("", -1), GameManager.instance.resultMenu.GetMaxValue(new Dictionary<string, PlayerStats>(), s.Faints));
        Assert.Empty(Loop.exceptions);
    }
}

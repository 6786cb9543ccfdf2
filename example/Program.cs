// The start: the workshop scene with one local player, whose input is read as typed lines.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Builds the workshop once, then passes each console line to Run and prints what it returns.
    /// The loop ends when input runs out (ReadLine returns null) or a line trims to "quit".
    /// </summary>
    public static void Main()
    {
        Workshop w = Workshop.Build();
        Console.WriteLine("Workshop ready. Type help for the commands.");
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(w.Run(line));
        }
    }
}

public partial class Workshop
{
    /// <summary>
    /// The action names are written in lower case here; ActionName matches them to the PascalCase
    /// input names without regard to case.
    /// </summary>
    const string Help = "look <object> | press <action> | release <action> | key <KeyCode>... | move <x> <y> | wait <seconds> | hit <speed> | click <button> | help | quit\n"
        + "actions: interact throw utility jump sprint zoom options cycleleft cycleright\n";
    /// <summary>
    /// Status lines from the previous Screen call. Screen prints only lines missing from this list,
    /// so a status that has not changed is not repeated.
    /// </summary>
    List<string> shown = new List<string>();
    /// <summary>
    /// Chat line objects that have already been printed. Each child of the chat box is printed
    /// once, on the first Screen call that finds it.
    /// </summary>
    HashSet<GameObject> chat = new HashSet<GameObject>();

    /// <summary>
    /// Splits the line on spaces, dropping empty entries, and switches on the first word. A command
    /// that acts then lets 0.1 s of the loop pass and returns only the new screen lines. Help, a
    /// target that can't be found and an unknown command all return early, and no game time passes
    /// for them.
    /// </summary>
    public string Run(string line)
    {
        string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return "";
        // Parses the argument at index i with the invariant culture, so "0.5" always reads as one
        // half whatever the machine's locale.
        float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
        switch (a[0])
        {
            case "help":
                // Lists only named objects that are active in the hierarchy. Preview, for example,
                // is left inactive by BuildScene and so is not shown.
                return Help + "objects: " + string.Join(" ", Named.Keys.Where(k => Named[k].activeInHierarchy)) + ", and items by name\n";
            case "look":
                GameObject target = Find(a[1]);
                if (!target) return $"no {a[1]} here\n";
                Look(target);
                break;
            case "press":
            case "release":
                string action = ActionName(a[1]);
                // Zoom goes out as a value, +1 on press and -1 on release, not as a button press
                // or release.
                if (action == "Zoom") Input.Send(action, a[0] == "press" ? 1f : -1f);
                else if (a[0] == "press") Input.Press(action);
                else if (action != "Options" && !action.StartsWith("Cycle")) Input.Release(action); // press-only buttons: nothing on release
                break;
            case "key":
                // Parses each remaining word as a KeyCode, ignoring case. All the keys are held
                // for exactly one frame and then released together, so "key E Q" presses both in
                // the same frame.
                KeyCode[] keys = a.Skip(1).Select(k => Enum.Parse<KeyCode>(k, true)).ToArray();
                foreach (KeyCode k in keys) UnityEngine.Input.SetKey(k, true);
                Loop.Frame();
                foreach (KeyCode k in keys) UnityEngine.Input.SetKey(k, false);
                break;
            case "move":
                Input.Send("Move", new Vector2(F(1), F(2)));
                break;
            case "wait":
                // The shared 0.1 s after the switch is added to this, so "wait 2" advances the
                // loop by 2.1 s in all.
                Loop.Run(F(1));
                break;
            case "hit":
                Transform head = Player.GetComponent<PlayerMovement>().Head.transform;
                // Fakes an impact on the player. The relative velocity points along the head's
                // facing with the given speed as its length, and there is one contact at the head
                // whose normal points back against the view. "hit 10" gives a 10 unit/s hit from
                // straight ahead.
                Player.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = head.forward * F(1), contacts = new[] { new ContactPoint(head.position, -head.forward) } });
                break;
            case "click":
                // Takes the first loaded Button whose name matches exactly, case included. A
                // button that is not interactable is passed over without a message, but time still
                // advances.
                Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == a[1]);
                if (!button) return $"no {a[1]} here\n";
                if (button.interactable) button.onClick.Invoke();
                break;
            default:
                return "unknown command: " + a[0] + "\n" + Help;
        }
        // Every handled command lets the game run briefly so it can react before the screen is
        // read.
        Loop.Run(0.1f);
        return Screen();
    }

    /// <summary>
    /// Maps a name to its input action name, ignoring case. Names not in the list pass through
    /// unchanged: "jump" becomes "Jump", "dance" stays "dance".
    /// </summary>
    static string ActionName(string name)
    {
        string[] actions = { "Move", "Look", "Interact", "Throw", "Zoom", "Utility", "Jump", "Sprint", "Options", "CycleLeft", "CycleRight" };
        return actions.FirstOrDefault(x => x.Equals(name, StringComparison.OrdinalIgnoreCase)) ?? name;
    }

    /// <summary>A scene object by name, or the nearest active object whose name starts with it (spawned items), not the held one.</summary>
    public GameObject Find(string name)
    {
        // A Named entry wins only while it is active; otherwise the scan below runs.
        if (Named.TryGetValue(name, out GameObject g) && g.activeInHierarchy) return g;
        // Scans every Transform and keeps objects whose name starts with the text (ignoring case),
        // that have a collider on themselves or a child, and that are neither the held object nor
        // inside it. The nearest to the player wins, so "iron" can pick IronOre or IronSword,
        // whichever is closer. The result is null when nothing matches.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject)
            .Where(o => o.name.StartsWith(name, StringComparison.OrdinalIgnoreCase) && o.GetComponentInChildren<Collider>() && !(Control.HoldObject && o.transform.IsChildOf(Control.HoldObject.transform)))
            .OrderBy(o => Vector3.Distance(o.transform.position, Player.transform.position)).FirstOrDefault();
    }

    /// <summary>Turns the player and its camera to the middle of the object, then sends the look input.</summary>
    public void Look(GameObject target)
    {
        Collider c = target.GetComponentInChildren<Collider>();
        // Aims at the collider's bounds centre when there is one, otherwise at the object's pivot.
        Vector3 point = c ? c.bounds.center : target.transform.position;
        Transform cam = Player.GetComponent<PlayerMovement>()._Camera.transform;
        Vector3 d = point - cam.position;
        // Only the body turns around Y. Atan2(x, z) gives the heading, so d = (1, 0, 1) yields
        // 45°.
        Player.transform.rotation = Quaternion.Euler(0, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
        // Only the camera pitches. The angle is negated because a positive X rotation in Unity
        // tilts the view down. A target 1 m up and 1 m away horizontally gives -45°, which is
        // looking up.
        cam.localEulerAngles = new Vector3(-Mathf.Atan2(d.y, new Vector2(d.x, d.z).magnitude) * Mathf.Rad2Deg, 0, 0);
        Input.Send("Look", Vector2.zero);
    }

    /// <summary>What the screen shows now; Run prints the lines that were not shown before.</summary>
    public string Screen()
    {
        List<string> now = new List<string>();
        StringBuilder output = new StringBuilder();
        foreach (Transform t in HUD.instance.chatBox.transform)
        {
            // New chat lines are written before any status line.
            if (chat.Add(t.gameObject)) output.Append("chat: " + t.GetComponent<TextMeshProUGUI>().text + "\n");
        }
        // Drops chat objects that have been destroyed, which Unity's bool test reports as false,
        // so the set does not keep them.
        chat.RemoveWhere(g => !g);
        // Empty texts are skipped. "holding" is always listed, because it falls back to "nothing".
        void Show(string label, string text) { if (!string.IsNullOrEmpty(text)) now.Add(label + ": " + text); }
        Show("warning", WarningText.instance.GetComponent<TextMeshProUGUI>().text);
        Show("popup", PopupNotification.instance.GetComponent<TextMeshProUGUI>().text);
        foreach (TargetIndicator t in Object.FindObjectsOfType<TargetIndicator>()) Show("indicator", t.GetComponentInChildren<TextMeshProUGUI>().text);
        DeathHUD death = HUD.instance.deathHUD;
        if (death.Panel.activeSelf) Show("fainted", death.DeathText.text + " " + death.DeathTimer.text);
        Item held = Control.HoldObject ? Control.HoldObject.GetComponent<Item>() : null;
        Show("holding", Control.HoldObject ? Control.HoldObject.name + (held ? $" ({held.ItemCode})" : "") : "nothing");
        Show("aiming at", Control.sensedGameObject ? Control.sensedGameObject.name : "");
        // The held object is checked before the aimed one. The first of them with an OrderPaper on
        // itself or a parent supplies the order lines.
        OrderPaper paper = new[] { Control.HoldObject, Control.sensedGameObject }.Where(g => g).Select(g => g.GetComponentInParent<OrderPaper>()).FirstOrDefault(p => p);
        if (paper)
        {
            foreach (TextMeshProUGUI t in paper.GetComponentsInChildren<TextMeshProUGUI>()) Show("order", t.text);
            if (paper.customOrderImage.activeSelf) Show("order", "a picture of the item to make");
        }
        foreach (OrderPin pin in Object.FindObjectsOfType<OrderPin>().Where(p => p.Subsribed).OrderBy(p => p.name))
        {
            // Reports number, name and time, and adds "(red)" when the time text's green channel
            // is under 0.5.
            Show("pin", $"{pin.OrderNumber.text} {pin.Name.text} {pin.Time.text} s" + (pin.Time.color.g < 0.5f ? " (red)" : ""));
        }
        if (!HUD.instance.Visible) Show("hud", "hidden");
        Show("scene", SceneManager.GetActiveScene().name);
        ResultMenu menu = GameManager.instance.resultMenu;
        if (menu.Panel.activeSelf)
        {
            foreach (TextMeshProUGUI t in menu.Panel.GetComponentsInChildren<TextMeshProUGUI>()) Show(t.name, t.text);
            // Counts the star animators whose triggers contain "Fill", out of all the star
            // children.
            int filled = menu.StarContainer.GetComponentsInChildren<Animator>().Count(a => a.triggers.Contains("Fill"));
            Show("stars", $"{filled} of {menu.StarContainer.childCount} filled");
            Show("return button", menu.returnButton.interactable ? "can be pressed (click Return)" : "can't be pressed");
        }
        // Only lines absent from the previous snapshot are printed, and then the snapshot is
        // replaced. A line that disappears and later comes back is therefore printed again.
        foreach (string l in now.Except(shown)) output.Append(l + "\n");
        shown = now;
        return output.ToString();
    }
}

using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static UnityEngine.Object;

// The stations, driven in the example's scene as a player would.
public class StationTests
{
    Workshop w = Workshop.Build();
    ItemGeneration G => w.Player.GetComponent<ItemGeneration>();
    T S<T>(string n) => w.Named[n].GetComponent<T>();
    string R(params string[] l) => string.Concat(l.Select(w.Run));
    string Use(string n) => R("look " + n, "press interact", "release interact");
    string Click(GameObject g) { w.Look(g.GetComponentInChildren<Collider>().gameObject); return R("press interact", "release interact", "wait 0.5"); }
    GameObject Give(Action<string, Vector3> spawn, string n) { spawn(n, new Vector3(0, 0, 1)); Use(n); return w.Control.HoldObject; }
    // Walks up to the station, puts the held thing on it and clicks it.
    string Craft(string st, GameObject m) { R("look " + st, "move 0 1", "wait 0.1", "move 0 0"); Use(st); return Click(m); }
    void Drop() { w.Look(w.Player); R("press throw", "release throw"); }
    static bool Fx(string n) => FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(n));
    static void Near(Vector3 a, Vector3 b) => Assert.True(Vector3.Distance(a, b) < 0.01f);
    static PlayerStats P => SaveData.instance.playerStats;
    float Y => S<CargoLift>("CargoLift").model.position.y;

    [Fact] // job 1: a held material goes onto the station; a throw at it pops it off
    public void Placing()
    {
        var s = S<CraftingStation>("WorkBench");
        var l = Give(G.SpawnLeatherMaterial, "DeerLeather");
        Use("WorkBench");
        Assert.True(Fx("Throw VFX"));
        w.Run("wait 0.5");
        Assert.Same(l, s.Argument);
        Assert.Null(w.Control.HoldObject);
        Assert.Equal(1, l.layer);
        Near(l.transform.position, s.materialPosition.position);
        w.Look(l);
        R("press throw", "release throw");
        Assert.True(Fx("Sparks"));
        Assert.Null(s.Argument);
        Assert.Equal(7, l.layer);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 2: a tab picks the station's action and moves the marker
    public void Tabs()
    {
        var s = S<CraftingStation>("WorkBench");
        Use("ExtensionTab");
        Assert.Same(s.Tabs[1].SetAction, s.ChosenAction);
        Assert.Equal(s.Tabs[1].transform.localPosition, s.GetComponentInChildren<CraftingTabs>().marker.localPosition);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 3: leather becomes a DeerLeather Handle
    public void WorkBench()
    {
        var l = Give(G.SpawnLeatherMaterial, "DeerLeather");
        Assert.Contains("chat: Player crafted a Handle", Craft("WorkBench", l));
        Assert.False(l);
        Near(w.Find("DeerLeatherHandle").transform.position, S<CraftingStation>("WorkBench").spawnPosition.position);
        Assert.True(Fx("Sparks"));
        Assert.Equal(1, P.ComponentsCrafted.value);
        Assert.Contains("Scissors", w.Control.firstPersonAnimator.triggers);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 4: an iron ingot becomes an Iron Sword
    public void Anvil()
    {
        var i = Give(G.SpawnIngotMaterial, "Iron");
        Assert.Contains("crafted a Sword", Craft("Anvil", i));
        var c = w.Find("IronSword").GetComponentInChildren<ItemComponent>();
        Assert.Equal((ComponentType.Sword, RefinedMaterialType.Iron), (c.componentType, c.materialType));
        Assert.Contains("Hammer", w.Control.firstPersonAnimator.triggers);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 5: a one-component item gets enchanted by the chosen tab, clicked from the spawn point
    public void Enchanting()
    {
        Use("IceTab");
        var i = Give(G.SpawnItemComponent, "IronSword");
        Use("EnchantingTable");
        Click(i);
        Assert.Equal(EnchantmentType.Ice, i.GetComponentInChildren<ItemComponent>().enchantmentType);
        Assert.Equal(7, i.layer);
        Assert.Null(S<CraftingStation>("EnchantingTable").Argument);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 6: a raw hide is tanned in 10 s and taken as leather
    public void Tanning()
    {
        var r = S<TanningRack>("TanningRack");
        var h = Give(G.SpawnRawHide, "RawDeerLeather");
        Use("TanningRack");
        Assert.False(h);
        Assert.Same(r.rawDeerSkin, r.LeatherMesh.GetComponent<Renderer>().material);
        w.Run("wait 10");
        Assert.Same(r.deerSkin, r.LeatherMesh.GetComponent<Renderer>().material);
        Assert.True(r.VFX.activeSelf);
        Assert.Contains("holding: DeerLeather", Use("TanningRack"));
        Assert.False(r.LeatherMesh.activeSelf);
        Assert.Equal(1, P.MaterialsRefined.value);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 7: ore falling into the smelter comes out as ingots; other things stay
    public void Smelter()
    {
        var top = w.Named["Smelter"].transform.position + Vector3.up * 2.5f;
        G.SpawnOre("IronOre", top);
        G.SpawnOre("CopperOre", top);
        G.SpawnLeatherMaterial("DeerLeather", top);
        w.Run("wait 2");
        Assert.Empty(FindObjectsOfType<Ore>());
        Assert.Equal(new[] { RefinedMaterialType.Iron, RefinedMaterialType.Copper, RefinedMaterialType.DeerLeather },
            FindObjectsOfType<RefinedMaterial>().Select(m => m.materialType).OrderBy(t => t));
        Assert.True(w.Find("Iron").transform.position.y < 0.5f);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // job 8: the lift carries a player up and, by the buttons it rides with, back down, and lets it off
    public void Lift()
    {
        var m = w.Player.GetComponent<PlayerMovement>();
        R("look CargoLift", "move 0 1", "wait 0.75", "move 0 0");
        Assert.Equal(-10, m.baseVerticalVelocity);
        Use("LiftUp");
        w.Run("wait 1");
        Assert.Equal(3, Y, 3);
        Assert.Equal(3, w.Player.transform.position.y, 1);
        Use("LiftDown");
        w.Run("wait 1");
        Assert.Equal(0, Y, 3);
        Assert.Equal(0, w.Player.transform.position.y, 3);
        R("move 0 -1", "wait 1", "move 0 0");
        Assert.Equal(-2, m.baseVerticalVelocity);
        Assert.Empty(Loop.exceptions);
    }

    [Fact] // the stations' refusals, each from its own case
    public void Refusals()
    {
        Assert.Contains("Material is required to craft a component!", Use("Anvil"));
        Give(G.SpawnIngotMaterial, "Iron");
        Assert.Contains("Requires leather", Use("WorkBench"));
        Assert.Contains("Requires a item component", Use("EnchantingTable"));
        Assert.Contains("Not a valid material type", Use("TanningRack"));
        Use("Anvil");
        Give(G.SpawnLeatherMaterial, "DeerLeather");
        Assert.Contains("Hand must be empty to craft!", Use("Anvil"));
        G.SpawnIngotMaterial("Copper", S<CraftingStation>("WorkBench").spawnPosition.position);
        Assert.Contains("Station is blocked by something!", Use("WorkBench"));
        G.SpawnPrefab(((CustomOrder)w.Control.testOrder).itemPrefab, new Vector3(0, 0, 1), Quaternion.identity);
        Drop();
        Use("IronSwordWithHandle");
        Assert.Contains("Requires only 1 component", Use("EnchantingTable"));
    }

    [Fact] // the anvil with leather: a far click, then no sword of leather
    public void NoComponent()
    {
        var l = Give(G.SpawnLeatherMaterial, "DeerLeather");
        Assert.Contains("No existing item component with that material!", Craft("Anvil", l));
        Assert.Contains("Click on the material to craft!", Use("Anvil"));
        Assert.Same(l, S<CraftingStation>("Anvil").Argument);
    }

    [Fact] // an enchanted component is refused
    public void Enchanted()
    {
        var i = Give(G.SpawnItemComponent, "IronSword");
        i.GetComponentInChildren<ItemComponent>().SetEnchantment(EnchantmentType.Fire);
        Assert.Contains("Item Component already enchanted", Craft("EnchantingTable", i));
    }

    [Fact] // tanning rack: busy, and raw material with no recipe
    public void RackRefusals()
    {
        Give(G.SpawnOre, "IronOre");
        Assert.Contains("You're not supposed to use that here", Use("TanningRack"));
        Drop();
        Give(G.SpawnRawHide, "RawDeerLeather");
        Use("TanningRack");
        Use("IronOre");
        Assert.Contains("Must have an empty hand to pick it up", Use("TanningRack"));
    }

    [Fact] // lift: a press toward where it is, or while it moves, does nothing
    public void LiftPresses()
    {
        Use("LiftDown");
        Assert.Equal(0, Y);
        Use("LiftUp");
        Use("LiftDown");
        w.Run("wait 1");
        Assert.Equal(3, Y, 3);
    }
}

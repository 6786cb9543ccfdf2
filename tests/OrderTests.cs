/*
 * Xunit tests of the order flow: customers arriving once the shop opens, requirement lines written
 * on order papers, taking papers, handing in items, refusal and time-out, and the order data
 * helpers. Orders are built in code by Gen from Req requirements, spawned through the player's
 * OrderManager, and read back by joining the paper's text lines with "|". Use looks at a named
 * object and presses and releases interact. Pins are read through Pin and Red, customers and
 * papers are found with FindObjectsOfType, and every test ends by requiring that Loop recorded no
 * exception.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;
using static UnityEngine.Object;
using C = ComponentType;
using E = EnchantmentType;
using M = RefinedMaterialType;
using R = GenericRequirements.GenericRequirement;
using VE = ValidEnchantments;
using VM = ValidMaterials;

public class OrderTests
{
    static GameManager G => GameManager.instance;
    /// <summary>
    /// A null material or component makes that part non-specific. e defaults to the enum's zero
    /// value, which adds no enchantment requirement.
    /// </summary>
    static R Req(int n, M? m, C? c, E e = 0) => new R { amount = n, MaterialSpecific = m != null, materialtype = m ?? 0, ComponentSpecific = c != null, componentType = c ?? 0, EnchantmentSpecific = e != 0, enchantmentType = e };
    static GenericOrder Gen(int size, params R[] rs)
    {
        var o = ScriptableObject.CreateInstance<GenericOrder>();
        o.requirements.size = size;
        o.requirements.componentRequirements.AddRange(rs);
        return o;
    }
    /// <summary>
    /// Each requirement line is one TextMeshProUGUI under the paper's container, e.g. "- At least 4
    /// components|- 2 Iron Handles".
    /// </summary>
    static string Lines(OrderPaper p) => string.Join("|", p.genericOrderContainer.GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
    static string Spawn(Workshop w, Order o)
    {
        w.Player.GetComponent<OrderManager>().SpawnOrder(o);
        return Lines(FindObjectsOfType<OrderPaper>().Last());
    }
    static string Use(Workshop w, string s) => w.Run("look " + s) + w.Run("press interact") + w.Run("release interact");
    static OrderPin Pin(Workshop w, int i) => w.Named["OrderPin" + i].GetComponent<OrderPin>();
    /// <summary>
    /// A pin whose time text has green below 0.5 is treated as showing the red warning colour.
    /// </summary>
    static bool Red(OrderPin p) => p.Time.color.g < .5f;
    static Vector3 At(Workshop w, string s) => w.Named["OrderStation"].transform.Find(s).position;
    static void Toss(Workshop w) { w.Run("press throw"); w.Run("release throw"); }
    /// <summary>
    /// Spawns the item near the player, waits 1 s, picks it up and returns the order's customer.
    /// </summary>
    static Customer Hold(Workshop w, string item)
    {
        w.Player.GetComponent<ItemGeneration>().SpawnItemComponent(item, new Vector3(0, 1, 1));
        w.Run("wait 1");
        Use(w, item);
        return FindObjectOfType<Customer>();
    }

    // Job 1: orders come in.
    [Fact]
    public void Arrives()
    {
        var w = Workshop.Build();
        var ld = G.levelData;
        var g = Gen(3, Req(2, M.Iron, C.Sword), Req(1, null, null, E.Fire), Req(1, M.DeerLeather, C.Handle));
        g.GivenTime = 27;
        (ld.interval, ld.orders) = (1, new() { new() { order = g } });
        w.Run("wait 1");
        // No customer comes before the shop is opened, even after the 1 s interval.
        Assert.Null(FindObjectOfType<Customer>());
        Use(w, "OpenSign");
        w.Run("wait 1");
        // Raising the interval keeps a second customer from arriving during the checks.
        ld.interval = 1000;
        var c = Assert.Single(FindObjectsOfType<Customer>());
        var p = FindObjectOfType<OrderPaper>();
        Assert.Equal("- At least 3 components|- 2 Iron Swords|- 1 Fire Component|- 1 Deer Leather Handle", Lines(p));
        var pin = Pin(w, 1);
        Assert.Equal(("ORDER #1", c.name, false, "Order #1", c.name, false), (p.orderText.text, p.orderTypeText.text, p.KeyOrderIcon.activeSelf, pin.OrderNumber.text, pin.Name.text, Red(pin)));
        w.Run("wait 6");
        Assert.Equal(At(w, "Wait"), c.transform.position);
        // After 6 s the customer waits at the Wait point, and the pin turns red with at most 20 of
        // the 27 seconds left.
        Assert.True(Red(pin) && int.Parse(pin.Time.text) <= 20);
        w.Control.testOrder.KeyOrder = true;
        w.Run("key LeftShift G");
        var k = FindObjectsOfType<OrderPaper>().Last();
        // Debug G spawns a key order, whose customer starts near the Enter point.
        Assert.True(Vector3.Distance(FindObjectsOfType<Customer>().Last().transform.position, At(w, "Enter")) < .5f);
        Assert.True(k.KeyOrderIcon.activeSelf && k.customOrderImage.activeSelf && k.itemCamera.transform.parent.gameObject == k.target);
        Assert.Equal(("ORDER #2", "Order #2"), (k.orderText.text, Pin(w, 2).OrderNumber.text));
        Assert.Empty(Loop.exceptions);
    }

    // Job 2: generated and fixed requirements.
    [Fact]
    public void Generated()
    {
        var w = Workshop.Build();
        var g = Gen(0);
        g.ProcedurallyGenerated = true;
        (g.TargetRequirements, g.targetSize, g.AutoRequirementSize, g.TargetRequirementSize) = (new(3, 3), new(5, 5), false, new(2, 2));
        (g.allowedComponents, g.allowedMaterials, g.allowedEnchantments) = (ValidComponents.Sword, VM.Copper, VE.Fire);
        Assert.Matches(@"^- At least 5 components\|- 2 Copper Fire Swords$", Spawn(w, g));
        // The generated requirements are shown on the paper but not stored back into the asset's
        // list.
        Assert.Empty(g.requirements.componentRequirements);
        (g.AutoRequirementSize, g.targetSize, g.allowedEnchantments, g.TargetRequirements, g.TargetRequirementSize) = (true, new(6, 6), VE.None, new(2, 2), new(7, 7));
        // With auto size and a 6 to 6 target, one or two lines of 1 to 3 Copper Swords are
        // expected.
        Assert.Matches(@"^- At least 6 components(\|- [123] Copper Swords?){1,2}$", Spawn(w, g));
        Assert.Equal("- At least 4 components|- 2 Iron Handles", Spawn(w, Gen(4, Req(2, M.Iron, C.Handle))));
        Assert.Empty(Loop.exceptions);
    }

    // Job 3: taking the paper; a second paper rests on the first, both in reach.
    [Fact]
    public void Taken()
    {
        var w = Workshop.Build();
        Spawn(w, Gen(1));
        w.Run("wait 0.1");
        Spawn(w, Gen(1));
        w.Run("wait 10");
        // After 10 s both papers rest between 0.9 and 0.95 in height.
        Assert.All(FindObjectsOfType<OrderPaper>(), p => Assert.InRange(p.transform.position.y, 0.9f, 0.95f));
        int n = 0;
        FindObjectsOfType<Customer>().Last().OnOrderTaken += (_, _) => n++;
        var m = Pin(w, 2).transform.Find("Model").gameObject;
        Assert.Contains("holding: OrderPaper", Use(w, "OrderPaper"));
        Toss(w);
        w.Run("wait 1");
        Use(w, "OrderPaper");
        // Taking the paper twice raises OnOrderTaken only once and shows pin 2's model.
        Assert.True(w.Control.HoldObject && n == 1 && m.activeSelf);
        Assert.Empty(Loop.exceptions);
    }

    // Job 4: handing in a fitting item.
    [Fact]
    public void HandIn()
    {
        var w = Workshop.Build();
        Spawn(w, Gen(1, Req(1, M.Iron, C.Sword)));
        var c = Hold(w, "IronSword");
        int n = 0;
        c.OnOrderCompleted += (_, _) => n++;
        w.Run("wait 4");
        Use(w, c.name);
        // One fitting sword gives 10 points and one OrdersManaged, raises OnOrderCompleted once,
        // frees pin 1 and empties the hands.
        Assert.Equal((10f, 1f, 1, false, false), (G.points, SaveData.instance.playerStats.OrdersManaged.value, n, Pin(w, 1).Subsribed, (bool)w.Control.HoldObject));
        w.Run("wait 6");
        // The customer is gone 6 s after the hand-in.
        Assert.False(c);
        Assert.Empty(Loop.exceptions);
    }

    // Wrong item; time out; reused pin.
    [Fact]
    public void Refused()
    {
        var w = Workshop.Build();
        var o = Gen(1, Req(1, M.Iron, C.Sword));
        o.GivenTime = 12;
        Spawn(w, o);
        var c = Hold(w, "CopperSword");
        int n = 0;
        c.OnOrderCompleted += (_, _) => n++;
        var pin = Pin(w, 1);
        w.Run("wait 4");
        // A copper sword is refused with a warning: it stays in hand and the pin stays subscribed.
        Assert.Contains("warning: That's not what I ordered!", Use(w, c.name));
        Assert.True(w.Control.HoldObject && n == 0 && pin.Subsribed);
        Toss(w);
        Use(w, "OrderPaper");
        w.Run("wait 9");
        // Waiting 9 s more runs past the 12 s GivenTime. The order completes once with no points,
        // the pin is freed and its model hidden, and the paper leaves the hand.
        Assert.True(n == 1 && !pin.Subsribed && !pin.transform.Find("Model").gameObject.activeSelf && !w.Control.HoldObject && G.points == 0);
        Spawn(w, Gen(1));
        // The next order reuses pin 1 with its colour reset.
        Assert.True(pin.Subsribed && !Red(pin));
        Assert.Empty(Loop.exceptions);
    }

    // Job 5: order data.
    [Fact]
    public void Data()
    {
        Workshop.Build();
        var o = Gen(2, Req(1, M.Copper, null, E.Ice));
        (o.KeyOrder, o.GivenTime, o.customerName, o.allowedMaterials, o.TargetRequirements) = (true, 9, "Ulf", VM.Copper, new(1, 1));
        // Everything converts to the three component types in this order.
        Assert.Equal(new[] { C.Sword, C.Handle, C.Extension }, o.ConvertComponents(ValidComponents.Everything));
        Assert.Empty(o.ConvertMaterials(VM.Nothing));
        Assert.Equal(new[] { E.None, E.Ice }, o.ConvertEnchantments(VE.None | VE.Ice));
        Assert.Equal(new[] { "Iron", "DeerLeather" }, o.ConvertToValidStrings<M>(VM.Iron | VM.DeerLeather));
        // Forty draws are expected to hit both Fire and Ice and nothing else.
        Assert.Equal(new[] { E.Fire, E.Ice }, Enumerable.Range(0, 40).Select(_ => o.GetRandomEnum<E>(VE.Fire | VE.Ice)).Distinct().OrderBy(x => x));
        var c = o.CopyGenericOrder();
        var r = c.requirements.componentRequirements.Single();
        Assert.Equal((true, 9f, "Ulf", VM.Copper, 2, new Vector2(1, 1)), (c.KeyOrder, c.GivenTime, c.customerName, c.allowedMaterials, c.requirements.size, c.TargetRequirements));
        // The copied requirement is a distinct object with the same values.
        Assert.True(r != o.requirements.componentRequirements[0] && r.enchantmentType == E.Ice && !r.ComponentSpecific);
        var d = new OrderData(c, null, 2, "");
        // OrderData takes its type from the order's class and keyOrder from the order's KeyOrder.
        // A new CustomOrder gives Custom and false.
        Assert.Equal((OrderType.Generic, true, c), (d.orderType, d.keyOrder, d.genericOrder));
        d = new OrderData(ScriptableObject.CreateInstance<CustomOrder>(), null, 1, "");
        Assert.Equal((OrderType.Custom, false), (d.orderType, d.keyOrder));
        Assert.Empty(Loop.exceptions);
    }
}

// The buy station, the doors and the perk stations in SampleScene.
using Pathfinding;
using UnityEngine;
using Xunit;

/// <summary>
/// Walks the player to the buy station, the doors and the perk stations in SampleScene, and checks
/// prices, refusals and what each purchase changes. Each test routes the player with WalkTo,
/// presses E and reads the bank, prompt and ammo texts. The door tests also ask the Chaser's Seeker
/// for a path from (5, 0) to (15, 0), which fails until the door is bought. Fire spends part of the
/// magazine, so an ammo purchase has something to refill.
/// </summary>
public class StationTests : GameTest
{
    static Shooting Gun => Player.GetComponent<Shooting>();
    static bool Exists(string name) => Active(name).Length > 0;
    static bool PathIntoBackRoom() => !Get<Seeker>("Chaser").StartPath(new Vector3(5, 0), new Vector3(15, 0)).error;

    static void ToBuyStation() { WalkTo(-1.5f, 2); WalkTo(-1.5f, 11.5f); WalkTo(0, 11.5f); }
    static void Fire() { Do("mouse", "0", "15"); Do("hold", "mouse0", "0.35"); }

    [Fact]
    public void BuyStation_SellsWeaponWithFullAmmoThenAmmo()
    {
        ToBuyStation();
        Assert.Equal("Press E to Buy Submac - $1000", Prompt);

        Do("press", "e");
        // 1000 buys the Submac, leaving 0, with 30 in the magazine and 90 in reserve; a full gun
        // turns the prompt to Ammo Full.
        Assert.Equal("0", TextOf("BankText"));
        Assert.Equal("icon_submac", Icon);
        Assert.Equal(("30", "/90"), (TextOf("AmmoText"), TextOf("MagText")));
        Assert.Equal("Ammo Full", Prompt);

        Fire();
        Assert.NotEqual("30", TextOf("AmmoText"));
        Bank.currentBank = 500;
        Do("press", "e");
        // 500 buys a refill back to 30/90.
        Assert.Equal(("0", "30", "/90"), (TextOf("BankText"), TextOf("AmmoText"), TextOf("MagText")));
    }

    [Fact]
    public void BuyStation_AmmoFullAndShortMoneyChargeNothing()
    {
        Bank.currentBank = 900;
        ToBuyStation();
        Do("press", "e");
        // 900 is short of the 1000 price, so nothing is charged or unlocked.
        Assert.Equal("900", TextOf("BankText"));
        Assert.False(Player.GetComponent<WeaponWheel>().submacgunUnlocked);
        Assert.Equal("Not Enough Money", Prompt);

        Bank.currentBank = 1900;
        Do("press", "e");
        Do("press", "e");      // full: refused before the money check
        // 1900 - 1000 leaves 900, and the refused ammo buy keeps it.
        Assert.Equal("900", TextOf("BankText"));
        Assert.Equal("Ammo Full", Prompt);

        Fire();
        string left = TextOf("AmmoText");
        Bank.currentBank = 400;
        Do("press", "e");
        // 400 is short of the 500 ammo price, so the bank and the magazine stay as they were.
        Assert.Equal(("400", left), (TextOf("BankText"), TextOf("AmmoText")));
        Assert.Equal("Not Enough Money", Prompt);
    }

    [Fact]
    public void DoorPurchase_PaysThenDoorGoesAndGraphOpens()
    {
        WalkTo(8.8f, 0);
        Assert.Equal("Press E to Unlock [500]", Prompt);
        Bank.currentBank = 499;
        Do("press", "e");
        Assert.True(Exists("Door"));
        // One point short: the door stays and no path gets through.
        Assert.False(PathIntoBackRoom());

        Bank.currentBank = 500;
        Do("press", "e");
        Assert.Equal("0", TextOf("BankText"));
        Assert.False(Exists("Door"));
        Assert.True(PathIntoBackRoom());
        WalkTo(12, 0, 2);
        Assert.True(Player.transform.position.x > 11.5f);
    }

    [Fact]
    public void DoorBuy_OpensForItsPriceOnlyWhileTouched()
    {
        WalkTo(6, 0); WalkTo(9, 11);
        Do("press", "e");     // near, not touching
        Assert.Equal("1000", TextOf("BankText"));
        Assert.True(Exists("SideDoor"));

        WalkTo(10, 11, 0.3f);  // pressed against it
        Do("press", "e");
        // The side door costs 100: 1000 becomes 900.
        Assert.Equal("900", TextOf("BankText"));
        Assert.False(Exists("SideDoor"));
    }

    // Each one-time station: price prompt, refusal that keeps the money, one sale with its
    // effect, then "Already Purchased" and no second charge or effect.
    [Theory]
    [InlineData("BackpackPerkStation", -12, 3500, "Backpack Perk")]
    [InlineData("FirepowerPerkStation", -4, 3000, "Firepower Perk")]
    [InlineData("FocusSodaPerkStation", 0, 2000, "Focus Soda")]
    [InlineData("RegenStewPerkStation", 4, 2500, "Regen Stew")]
    [InlineData("StaminaPerkStation", 8, 2500, "Stamina Perk")]
    public void PerkStation_SellsOnceWithItsEffect(string station, float x, float price, string perk)
    {
        WalkTo(0, 3.2f);        // the handgun box: a weapon on the HUD
        // The view height before any perk, used by the Focus Soda check.
        float view = Camera.main.ViewHeight;
        WalkTo(x / 2, -6); WalkTo(x, -9); WalkTo(x, -11.5f);
        Assert.Equal($"Press E to buy {perk} - ${price}", Prompt);

        Do("press", "e");       // 1000 is too little for every perk
        Assert.Equal(("1000", "Not Enough Money"), (TextOf("BankText"), Prompt));

        // The first pass charges the full price down to 0; the second sets the bank to the price
        // again and it stays there, because a repeat buy is refused.
        for (int i = 0; i < 2; i++)
        {
            Bank.currentBank = price;
            Do("press", "e");
            Assert.Equal(i == 0 ? "0" : price.ToString(), TextOf("BankText"));
            Assert.Equal($"{perk} Already Purchased", Prompt);
        }
        Do("wait", "1.5");

        var health = Player.GetComponent<PlayerHealth>();
        var physics = Player.GetComponent<PlayerPhysics>();
        switch (station)
        {
            case "BackpackPerkStation":
                // With Backpack, the handgun shows 20 with 180 in reserve, and the other weapons'
                // magazine sizes change too.
                Assert.Equal(("20", "/180"), (TextOf("AmmoText"), TextOf("MagText")));
                Assert.Equal((60, 16, 24), (Gun.submacMagazineSize, Gun.shotgunMagazineSize, Gun.reaperMagazineSize));
                break;
            case "FirepowerPerkStation":
                Assert.Equal((0.1f, 0.05f, 0.4f, 0.06f, 1.5f), (Gun.handgunFireRate, Gun.submacFireRate, Gun.shotgunFireRate, Gun.reaperFireRate, Gun.reloadTime));
                break;
            case "FocusSodaPerkStation":
                Assert.True(Camera.main.ViewHeight > view * 1.6f, $"view {view} -> {Camera.main.ViewHeight}");
                break;
            case "RegenStewPerkStation":
                Assert.Equal(20f, health.regenPerSecond);
                break;
            case "StaminaPerkStation":
                Assert.Equal((500f, 75f), (physics.maxStamina, physics.rechargePerSecond));
                break;
        }
    }

    [Fact]
    public void DamagePerk_PriceDoublesAndDamageCompounds()
    {
        var station = Get<DamagePerkStation>("DamagePerkStation");
        // 62.5 shows in the prompt as 62, but the whole 62.5 is charged, as 937.5 shows; each buy
        // doubles the price.
        station.currentPrice = 62.5f;
        WalkTo(-16, -11.5f);
        Assert.Equal("Press E to buy Damage+25% for 62", Prompt);   // halves round to even

        Do("press", "e");
        Assert.Equal("937.5", TextOf("BankText"));
        Assert.Equal("Press E to buy Damage+25% for 125", Prompt);
        // Bullet damage becomes 25 × 1.25 = 31.25; the second buy makes it 25 × 1.25 × 1.25.
        Assert.Equal(31.25f, GlobalDamageManager.Instance.GetDamageForTag("Bullet"));

        Do("press", "e");
        Assert.Equal("812.5", TextOf("BankText"));
        Assert.Equal("Press E to buy Damage+25% for 250", Prompt);
        Assert.Equal(25f * 1.25f * 1.25f, GlobalDamageManager.Instance.GetDamageForTag("Bullet"), 4);

        // 249 is one short of 250, so neither the bank nor the damage changes.
        Bank.currentBank = 249;
        Do("press", "e");
        Assert.Equal("249", TextOf("BankText"));
        Assert.Equal(25f * 1.25f * 1.25f, GlobalDamageManager.Instance.GetDamageForTag("Bullet"), 4);
    }
}

/*
 * Drives the game only through Program.Run, as the host does with input lines, and checks both the
 * lines it prints and the state of live components. Each test starts from the constructor, which
 * sends console output to this instance's StringWriter and restarts the engine at MainMenu, so
 * Count sees only this test's lines. Components are looked up by type or object name in
 * Engine.All, and Until steps frames one at a time, optionally clicking, up to a fixed cap.
 * Because the engine is static, the assembly attribute runs the tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time, each from a fresh world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        Console.SetOut(output);
        Program.Start();
    }

    private static void Run(params string[] lines) => Array.ForEach(lines, Program.Run);

    private static T Live<T>() => Engine.All().OfType<T>().First();

    private static T Named<T>(string name) where T : Component => Engine.All().OfType<T>().First(c => c.name == name);

    /// <summary>
    /// Reads the object's own flag, not whether its parents are shown; Transform is used as every
    /// object has one.
    /// </summary>
    private static bool Shown(string name) => Named<Transform>(name).gameObject.activeSelf;

    /// <summary>
    /// Whole-line match with carriage returns trimmed, so "winMenu shown" is not counted inside a
    /// longer line.
    /// </summary>
    private int Count(string line) => output.ToString().Split('\n').Count(l => l.TrimEnd('\r') == line);

    // Runs frames, with a click in each where click says so, until done.
    private static void Until(Func<bool> done, Func<bool> click = null)
    {
        // One frame per pass, since "click" and "wait 0.02" each step once; the cap of 10000
        // frames is 200 s of game time, after which the assert fails.
        for (int i = 0; i < 10000 && !done(); i++) Run(click != null && click() ? "click" : "wait 0.02");
        Assert.True(done());
    }

    private static bool InZone() => Live<TraningAccuracy>().inZone;

    // A player who wins: damage from 31 and health to outlast the blows.
    private static Manager StrongPlayer(int typeEnemy)
    {
        Run("load TraningZone", "set Manager.firstBattle false", "set Manager.typeEnemy " + typeEnemy);
        for (int i = 0; i < 30; i++) Manager.instance.AddStrength();
        return Manager.instance;
    }

    private static void Win()
    {
        Manager.instance.health = 1000f;
        Run("load Battle", "wait 3.5");
        Until(() => Shown("endBattleMenu"), () => true);
    }

    [Fact]
    public void TitleScreen_ClickSoundsStartGameLoadsTheZoneExitQuits()
    {
        // Run ignores Engine.quit, so StartGame still works after ExitGame; only Main stops on it.
        Run("click", "call MainMenu.ExitGame");
        Assert.Equal(1, Count("sound: clickAudio"));
        Assert.True(Engine.quit);
        Run("call MainMenu.StartGame");
        Assert.Equal(1, Count("scene: TraningZone"));
    }

    [Fact]
    public void Manager_LivesOnRunsTheQuickMenuAndFarmSounds()
    {
        Run("load TraningStrength", "wait 0.1");
        var manager = Manager.instance;
        Run("load TraningAccuracy", "wait 0.1");
        // Single shows the scene's own new Manager is gone and the one from TraningStrength
        // remains.
        Assert.Same(manager, Engine.All().OfType<Manager>().Single());
        Run("esc");
        Assert.True(Shown("quickMenu") && Count("sound: clickAudio") == 1);
        Run("esc");
        Assert.False(Shown("quickMenu"));
        Run("esc", "call Manager.GoToZone TraningZone");
        Assert.False(Shown("quickMenu"));
        Assert.Equal(1, Count("scene: TraningZone"));
        Run("call Manager.PlayFarmAudio true");
        Assert.True(Named<AudioSource>("farmAudio").isPlaying && Named<AudioSource>("musicGame").isPlaying);
        Run("call Manager.PlayFarmAudio false");
        Assert.False(Named<AudioSource>("farmAudio").isPlaying || Named<AudioSource>("musicGame").isPlaying);
    }

    [Fact]
    public void Stats_SetLevelHealthDamageAndCrits()
    {
        Run("load TraningZone");
        var manager = Manager.instance;
        // Health starts at 1, so the later 25 shows the stat calls raised it to the maximum.
        manager.health = 1f;
        for (int i = 0; i < 3; i++)
        {
            manager.AddStrength();
            manager.AddDexterity();
        }
        manager.AddConstitution();
        Assert.Equal(2, manager.lvl);
        Assert.Equal((25f, 25f, 4f, 8f), (manager.maxHealth, manager.health, manager.minDamage, manager.maxDamage));
        Assert.Equal(1.9f, manager.penetration, 3);
        // Starts true so the False below shows GetDamage clears it on a normal blow.
        bool crit = true;
        Assert.InRange(manager.GetDamage(ref crit), 4f, 8f);
        Assert.False(crit);
        for (int i = 0; i < 23; i++) manager.AddAccuracy();
        float damage = manager.GetDamage(ref crit);
        Assert.True(crit);
        // 12 and 24 are 3 × 4 and 3 × 8, the damage range checked above.
        Assert.True(damage % 3 == 0 && damage >= 12f && damage <= 24f);
    }

    [Fact]
    public void Battle_ClicksStrikeAndAWinPays200PerLevel()
    {
        var manager = StrongPlayer(1);
        manager.firstBattle = true;
        manager.health = 1000f;
        Run("load Battle", "wait 0.1");
        Assert.Equal(("Петушок", 7), (Named<TMP_Text>("nameEnemy").text, Live<Enemy>().lvl));
        Assert.True(Shown("firstBattleMenu"));
        Run("click", "wait 1.1");
        Assert.False(Shown("firstBattleMenu"));
        Run("wait 3");
        Assert.Equal(1, Count("startBattleText: Бой!"));
        Run("click");
        Assert.True(Named<Slider>("kickValueBar").value > 0f);
        Until(() => Named<Slider>("enemyHealthBar").value < 1f, () => true);
        Until(() => Shown("endBattleMenu"), () => true);
        // Enemy level 7 pays 200 × 7 = 1400 on top of the 100 held before.
        Assert.Equal(100f + 200 * 7, manager.exp);
        manager.health = 1f;
        // Health set low so the last check shows returning to the zone refills it.
        Run("click", "wait 0.1");
        Assert.Equal(2, Count("scene: TraningZone"));
        Assert.Equal(manager.maxHealth, manager.health);
    }

    [Fact]
    public void Battle_ALossPaysAThirdAndShowsTheFirstLossMenuOnce()
    {
        Run("load TraningZone", "set Manager.typeEnemy 4", "set Manager.firstBattle false");
        for (int battle = 1; battle <= 2; battle++)
        {
            Run("load Battle", "wait 0.1");
            Until(() => Shown("endBattleMenu"));
            // Type 4 fights at level 8 (its floor), so a loss pays 200 × 8 / 3 = 533 each,
            // truncated: 633, then 1166.
            Assert.Equal(100f + 533 * battle, Manager.instance.exp);
            Run("click", "wait 1.1", "click");
        }
        Assert.Equal(1, Count("firstLoseMenu shown"));
        // One zone load from the test's start and one per lost battle.
        Assert.Equal(3, Count("scene: TraningZone"));
    }

    [Fact]
    public void Battle_TheFirstWinOverTheFarmerShowsTheEndOnce()
    {
        var manager = StrongPlayer(4);
        Win();
        Run("click", "wait 1.1");
        Assert.True(Shown("winGameMenu") && manager.theEndGame);
        Run("click", "wait 1");
        Assert.True(Shown("winGameMenu"));
        Run("call Enemy.GoToZone TraningZone");
        Win();
        Run("click", "wait 1.1");
        Assert.Equal(1, Count("winGameMenu shown"));
        // Three loads: StrongPlayer, GoToZone and the click after the second win; the first win's
        // click showed winGameMenu instead of the zone.
        Assert.Equal(3, Count("scene: TraningZone"));
    }

    [Fact]
    public void Enemy_LevelFloorsPerTypeAndStatsWithinCaps()
    {
        string[] names = { "Цыпа", "Петушок", "Гусёна", "Пятачок", "Дядя Фёдор" };
        int[] floors = { 1, 3, 5, 7, 8 };
        Run("load TraningZone", "set Manager.firstBattle false");
        foreach (int playerLvl in new[] { 1, 10 })
            for (int type = 0; type < 5; type++)
            {
                Run("set Manager.lvl " + playerLvl, "set Manager.typeEnemy " + type, "load Battle", "wait 0.1");
                var enemy = Live<Enemy>();
                // Level is the type's floor or one below the player's, whichever is higher: type 1
                // gives 3 at player level 1 and 9 at level 10.
                Assert.Equal((names[type], Math.Max(floors[type], playerLvl - 1)), (Named<TMP_Text>("nameEnemy").text, enemy.lvl));
                int[] stats = { enemy.strength, enemy.dexterity, enemy.constitution, enemy.accuracy };
                Assert.Equal(4 * enemy.lvl, stats.Sum());
                Assert.All(stats, s => Assert.InRange(s, 0, enemy.lvl + 3));
            }
    }

    [Fact]
    public void BattleText_ShowsBothSidesHalfASecondIn()
    {
        Run("load TraningZone", "set Manager.typeEnemy 2");
        Manager.instance.AddStrength();
        // 0.4 s is 20 frames, before the texts fill; 0.2 s more passes the half second.
        Run("load Battle", "wait 0.4");
        Assert.Equal("", Named<TMP_Text>("enemyLvl").text);
        Run("wait 0.2");
        var enemy = Live<Enemy>();
        Assert.Equal(("Уровень: 1", "Сила: 1"), (Named<TMP_Text>("playerLvl").text, Named<TMP_Text>("playerStr").text));
        Assert.Equal(("Уровень: 5", "Точность: " + enemy.accuracy), (Named<TMP_Text>("enemyLvl").text, Named<TMP_Text>("enemyAcc").text));
    }

    [Fact]
    public void DamageText_ShowsTheBlowACritMarkedThenGoes()
    {
        Run("load TraningZone", "set Manager.firstBattle false");
        for (int i = 0; i < 23; i++) Manager.instance.AddAccuracy();
        Run("load Battle", "wait 3.5");
        Until(() => Named<Slider>("enemyHealthBar").value < 1f, () => true);
        var text = Engine.All().OfType<DamageText>().Last().GetComponent<TMP_Text>();
        // One digit, 3 or 6, then the crit mark.
        Assert.Matches("^[36]!$", text.text);
        Run("wait 1.1");
        // After 1.1 s the one-second Destroy has run, and a destroyed object converts to false.
        Assert.False(text);
    }

    [Fact]
    public void TrainingMenu_ShowsTheCostAndTakesItOnlyWhenAffordable()
    {
        // 500 exceeds the 100 exp held, so the button stays disabled and StartTraning takes
        // nothing.
        Run("load TraningStrength", "call Buttons.ReloadNeedExp 500", "wait 1.5");
        Assert.Equal("Тренировать силу\nза 500 опыта", Named<TMP_Text>("traningButtonText").text);
        Assert.False(Named<Button>("startTraningButton").interactable);
        Run("call Buttons.StartTraning");
        Assert.Equal(100f, Manager.instance.exp);
        Assert.False(Live<Buttons>().isPlaying);
        Run("call Buttons.ReloadNeedExp 60", "call Buttons.StartTraning");
        Assert.Equal(40f, Manager.instance.exp);
        Assert.True(Live<Buttons>().isPlaying && !Shown("traningMenu"));
        Run("call Buttons.ExitThisTraning");
        Assert.Equal(1, Count("scene: TraningZone"));
    }

    [Fact]
    public void AccuracyTraining_TenHitsRaiseAccuracyAndSaveTheDoubledCost()
    {
        Run("load TraningAccuracy", "wait 0.1");
        var manager = Manager.instance;
        Assert.Equal(0f, manager.exp);
        // Clicks only on frames where inZone is true, until one point of accuracy is earned.
        Until(() => manager.accuracy == 1, InZone);
        Assert.Equal((200, 11), (manager.needExp_acc, manager.necessaryIteracion_acc));
        Until(() => Count("scene: TraningZone") == 1);
        Assert.Equal(1, Count("winMenu shown"));
        // Reopening sends the player straight back: the second zone load appears within 0.1 s.
        Run("load TraningAccuracy", "wait 0.1");
        Assert.Equal(2, Count("scene: TraningZone"));
    }

    [Fact]
    public void AccuracyTraining_AMissTakesBackTwoHitsNeverBelowZero()
    {
        Run("load TraningAccuracy");
        Func<float> progress = () => Named<Slider>("sliderExp").value;
        Until(() => progress() >= 0.3f, InZone);
        // No clicks now, so a pong leaves the zone and a miss takes back two hits of 0.1: 0.3 −
        // 0.2 = 0.1.
        Until(() => progress() < 0.3f);
        Assert.Equal(0.1f, progress(), 3);
        Run("wait 10");
        // Ten more seconds of misses leave it at 0, not below.
        Assert.Equal(0f, progress());
    }

    [Fact]
    public void AccuracyTraining_FromAccuracy4TheCostRisesBy300()
    {
        // Accuracy 3 with one hit left and exactly 800 exp for the 800 cost: one hit lifts
        // accuracy to 4 and the cost to 800 + 300 = 1100.
        Run("load TraningZone", "set Manager.accuracy 3", "set Manager.needExp_acc 800", "set Manager.necessaryIteracion_acc 1", "set Manager.exp 800");
        Run("load TraningAccuracy", "wait 0.1");
        var manager = Manager.instance;
        Assert.Equal(0f, manager.exp);
        Until(() => manager.accuracy == 4, InZone);
        Assert.Equal((1100, 2), (manager.needExp_acc, manager.necessaryIteracion_acc));
    }
}

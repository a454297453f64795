/*
 * Tests load the mod once and capture its log, then build a level day with Day and check the
 * patched day length, clock offset, HUD text and enemy spawn pacing. Patches and day state are
 * static and shared, so each test builds its own objects rather than relying on earlier tests.
 */
using HarmonyLib;
using Xunit;

namespace LaterNights.Tests;

// One class, so one collection: the tests share the patches and the static day state.
public class LaterNightsTests
{
    // Harmony patches are process-wide, so the plug-in is loaded once.
    private static readonly StringWriter Log = new();

    /// <summary>
    /// Console output is redirected only around Awake, so the load message lands in Log and later
    /// output goes back to the real stdout.
    /// </summary>
    static LaterNightsTests()
    {
        var stdout = Console.Out;
        Console.SetOut(Log);
        new LaterNightsMod().SendMessage("Awake");
        Console.SetOut(stdout);
    }

    // A level of 18 hours of 100s, started and moved to 600s.
    private static TimeOfDay Day()
    {
        var time = new TimeOfDay { lengthOfHours = 100f, numberOfHours = 18 };
        time.SendMessage("Start");
        time.MoveTimeOfDay(600f);
        return time;
    }

    private static string Clock(float timeNormalized, bool createNewLine)
    {
        var hud = new HUDManager();
        hud.SetClock(timeNormalized, 24, createNewLine);
        return hud.clockNumber.text;
    }

    [Fact]
    public void AwakeAppliesEveryPatchAndLogs()
    {
        Assert.Contains("[Info: Later Nights] Later Nights mod loaded", Log.ToString());
        var patches = Harmony.GetAllPatchedMethods().Select(Harmony.GetPatchInfo)
            .Sum(p => p.Prefixes.Count + p.Postfixes.Count + p.Transpilers.Count + p.Finalizers.Count);
        // Counts every prefix, postfix, transpiler and finalizer in the process, so a patch added
        // or dropped anywhere changes this total.
        Assert.Equal(10, patches);
    }

    [Fact]
    public void StartLengthensTheDayToTwentyFourHours()
    {
        var time = Day();
        Assert.Equal(24, time.numberOfHours);
        Assert.Equal(2400f, time.totalTime);
        // The level's own 18 hours of 100s stay in realTotalTime, while totalTime covers 24 hours.
        Assert.Equal(1800f, Patches.realTotalTime);
        Assert.Equal(0.25f, Patches.offset);
    }

    [Fact]
    public void DayClockIsShiftedByTheOffset() => Assert.Equal(0.5f, Day().dayProgress);

    /// <summary>
    /// Expects 0.8 of a 24-hour clock to land past midnight, at 01:12 AM.
    /// </summary>
    [Fact]
    public void HudClockReadsHoursPastMidnight() => Assert.Equal("01:12\nAM", Clock(0.8f, true));

    // Before midnight the game's own text (minutes rounded) stays; hour 24 is 12 AM, with a space.
    [Theory]
    [InlineData(0.5004f, true, "06:01\nPM")]
    [InlineData(0.75f, false, "12:00 AM")]
    public void HudClockRules(float timeNormalized, bool createNewLine, string text) =>
        Assert.Equal(text, Clock(timeNormalized, createNewLine));

    [Fact]
    public void SpawningIsPacedOverTheLevelsOwnDay()
    {
        var time = Day();
        var round = new RoundManager { timeScript = time };
        round.SpawnEnemiesOutside();
        round.SpawnDaytimeEnemiesOutside();
        round.SpawnRandomDaytimeEnemy();
        round.AssignRandomEnemyToVent();
        round.AdvanceHourAndSpawnNewBatchOfEnemies();
        // The outside and daytime paces divide the 600s moved by the 1800s real day, while the
        // other three paces expect 900.
        Assert.Equal(600f / 1800f, round.outsidePace);
        Assert.Equal(600f / 1800f, round.daytimePace);
        Assert.Equal(900f, round.randomDaytimePace);
        Assert.Equal(900f, round.ventPace);
        Assert.Equal(900f, round.hourPace);
        // Time is expected back at 0.25 after all five calls.
        Assert.Equal(0.25f, time.normalizedTimeOfDay);
    }

    [Fact]
    public void RandomDaytimeEnemyWithoutInstanceRunsUnshifted()
    {
        var round = new RoundManager { timeScript = Day() };
        // With the instance cleared, the same call expects a pace of 450 rather than 900.
        TimeOfDay.Instance = null;
        round.SpawnRandomDaytimeEnemy();
        Assert.Equal(450f, round.randomDaytimePace);
        Assert.Equal(0.25f, round.timeScript.normalizedTimeOfDay);
    }

    [Fact]
    public void RandomDaytimeEnemyRestoresTimeWhenItThrows()
    {
        var time = Day();
        // A RoundManager without timeScript throws, yet the clock from Day still ends at 0.25.
        Assert.Throws<NullReferenceException>(new RoundManager().SpawnRandomDaytimeEnemy);
        Assert.Equal(0.25f, time.normalizedTimeOfDay);
    }
}

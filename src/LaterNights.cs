/*
 * Sets each day to 24 in-game hours and works out enemy spawning from the day length in place
 * before that change. The TimeOfDay.Start postfix saves the old length in realTotalTime and sets
 * offset. The SetClock postfix then prints times past midnight. The transpilers make
 * RoundManager's spawn methods read realTotalTime instead of totalTime, and some of them add
 * offset to normalizedTimeOfDay. Both statics stay zero until Start has run.
 */
using BepInEx;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Emit;
using System.Reflection;
using HarmonyLib;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace LaterNights;


[BepInPlugin("modder.lethalcompany.laternights", "Later Nights", "1.0.2")]
public class LaterNightsMod : BaseUnityPlugin
{
    private void Awake()
    {
        // Plugin startup logic
        new Harmony("modder.lethalcompany.laternights").PatchAll(typeof(Patches));
        Logger.LogInfo("Later Nights mod loaded");
    }
}

[HarmonyPatch]
public static class Patches
{
    public static float realTotalTime = 0f;
    public static float offset = 0f;


    [HarmonyPatch(typeof(TimeOfDay), "Start")]
    [HarmonyPostfix]
    static void Start(TimeOfDay __instance)
    {
        // Must be read before numberOfHours changes below; for example, lengthOfHours 100 over 18
        // hours gives 1800.
        realTotalTime = __instance.lengthOfHours * __instance.numberOfHours;

        __instance.numberOfHours = 24;
        __instance.totalTime = __instance.lengthOfHours * __instance.numberOfHours;

        // Computed after the change, so this is always (24 - 18) / 24 = 0.25.
        offset = (__instance.numberOfHours - 18) / (float)__instance.numberOfHours;
    }

    [HarmonyPatch(typeof(TimeOfDay), "MoveTimeOfDay")]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> MoveTimeOfDay(IEnumerable<CodeInstruction> instructions)
    {
        var newInstructions = new List<CodeInstruction>(instructions);
        // Stops one short of the end because each check also reads the next instruction; Count
        // grows as instructions are inserted.
        for (int i = 0; i < newInstructions.Count - 1; i++)
        {
            // When normalizedTimeOfDay is loaded just before the constant 0, offset is added
            // between the two, so the code after sees the shifted time.
            if (newInstructions[i].LoadsField(Normalized) && newInstructions[i + 1].opcode == OpCodes.Ldc_R4 && (float)newInstructions[i + 1].operand == 0)
            {
                newInstructions.Insert(i + 1, new CodeInstruction(OpCodes.Ldsfld, Offset));
                newInstructions.Insert(i + 2, new CodeInstruction(OpCodes.Add));
                // Skips the two inserted instructions; the loop increment then lands on the
                // constant 0, which cannot match.
                i += 2;
            }
        }
        return newInstructions;
    }

    [HarmonyPatch(typeof(HUDManager), nameof(HUDManager.SetClock))]
    [HarmonyPostfix]
    [HarmonyPriority(Priority.First)]
    static void SetClock(HUDManager __instance, float timeNormalized, float numberOfHours, bool createNewLine)
    {
        // The added 360 minutes put the day's start at 06:00. For example, 0.8 over 24 hours gives
        // 1152 + 360 = 1512 minutes, which is hour 25.
        var time = ((int)(timeNormalized * (60f * numberOfHours))) + 360;
        var hour = (int)Mathf.Floor(time / 60f);
        // Times before midnight keep the text the game already wrote.
        if (hour < 24)
            return;
        // Hour 25 becomes 1, so the clock shows 01:12 AM.
        hour %= 24;

        var timeOfDay = (createNewLine ? "\n" : " ") + (hour < 12 ? "AM" : "PM");
        if (hour > 12)
            hour %= 12;
        if (hour == 0)
            hour = 12;

        __instance.clockNumber.text = string.Format("{0:00}:{1:00}", hour, time % 60) + timeOfDay;
    }

    private static readonly FieldInfo TotalTime = AccessTools.Field(typeof(TimeOfDay), nameof(TimeOfDay.totalTime));
    private static readonly FieldInfo Normalized = AccessTools.Field(typeof(TimeOfDay), nameof(TimeOfDay.normalizedTimeOfDay));
    private static readonly FieldInfo RealTotal = AccessTools.Field(typeof(Patches), nameof(realTotalTime));
    private static readonly FieldInfo Offset = AccessTools.Field(typeof(Patches), nameof(offset));
    /// <summary>
    /// Replaces every load of totalTime with realTotalTime. When shiftNormalized is set, it also
    /// adds offset after each load of normalizedTimeOfDay.
    /// </summary>
    private static IEnumerable<CodeInstruction> Swap(IEnumerable<CodeInstruction> instructions, bool shiftNormalized)
    {
        foreach (var ins in instructions)
        {
            if (ins.LoadsField(TotalTime))
            {
                // Pops the instance the field load would have used. The labels and exception
                // blocks move onto the pop, so branches that targeted the load still land here.
                var pop = new CodeInstruction(OpCodes.Pop);
                ins.MoveLabelsTo(pop);
                ins.MoveBlocksTo(pop);

                yield return pop;
                yield return new CodeInstruction(OpCodes.Ldsfld, RealTotal);
                continue;
            }
            yield return ins;

            if (shiftNormalized && ins.LoadsField(Normalized))
            {
                yield return new CodeInstruction(OpCodes.Ldsfld, Offset);
                yield return new CodeInstruction(OpCodes.Add);
            }
        }
    }

    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnEnemiesOutside))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> SpawnEnemiesOutside(IEnumerable<CodeInstruction> instructions) => Swap(instructions, false);

    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnDaytimeEnemiesOutside))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> SpawnDaytimeEnemiesOutside(IEnumerable<CodeInstruction> instructions) => Swap(instructions, false);

    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnRandomDaytimeEnemy))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> SpawnRandomDaytimeEnemy(IEnumerable<CodeInstruction> instructions) => Swap(instructions, false);

    /// <summary>
    /// For this call, normalizedTimeOfDay is shifted by offset. The real value is saved in __state,
    /// or NaN when there is no TimeOfDay.
    /// </summary>
    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnRandomDaytimeEnemy))]
    [HarmonyPrefix]
    static void DaytimePrefix(out float __state)
    {
        var time = TimeOfDay.Instance;
        __state = time != null ? time.normalizedTimeOfDay : float.NaN;
        if (time != null)
            time.normalizedTimeOfDay += offset;
    }
    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnRandomDaytimeEnemy))]
    [HarmonyFinalizer]
    static void DaytimeFinalizer(float __state)
    {
        var time = TimeOfDay.Instance;
        if (time != null && !float.IsNaN(__state))
            time.normalizedTimeOfDay = __state;
    }

    /// <summary>
    /// This method and the next get both the swap and the offset shift.
    /// </summary>
    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.AssignRandomEnemyToVent))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> AssignRandomEnemyToVent(IEnumerable<CodeInstruction> instructions) => Swap(instructions, true);

    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.AdvanceHourAndSpawnNewBatchOfEnemies))]
    [HarmonyTranspiler]
    static IEnumerable<CodeInstruction> AdvanceHour(IEnumerable<CodeInstruction> instructions) => Swap(instructions, true);
}

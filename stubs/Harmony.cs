// Stand-in for Harmony.PatchAll(Type), a member of the loader's own Harmony build; hands on to Lib.Harmony.
namespace HarmonyLib;

public static class HarmonyExtensions
{
    public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
}

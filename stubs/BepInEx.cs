// Stand-in for the BepInEx loader's plug-in types: the attribute and a base class whose Logger writes to the console.
using System.Reflection;
using UnityEngine;

namespace BepInEx;

[AttributeUsage(AttributeTargets.Class)]
public class BepInPlugin(string guid, string name, string version) : Attribute
{
    public string GUID { get; } = guid;
    public string Name { get; } = name;
    public string Version { get; } = version;
}

public class ManualLogSource(string sourceName)
{
    public void LogInfo(object data) => Console.WriteLine($"[Info: {sourceName}] {data}");
}

public abstract class BaseUnityPlugin : MonoBehaviour
{
    protected ManualLogSource Logger { get; }

    protected BaseUnityPlugin() => Logger = new(GetType().GetCustomAttribute<BepInPlugin>()!.Name);
}

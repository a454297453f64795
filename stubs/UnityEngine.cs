// Stand-in for the UnityEngine members that the plug-in and the game stand-in use.
using System.Reflection;

namespace UnityEngine;

public class MonoBehaviour
{
    // Calls a method by name, private ones too, as the engine calls Awake and Start.
    public void SendMessage(string methodName) =>
        GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!.Invoke(this, null);
}

public static class Mathf
{
    public static float Floor(float f) => MathF.Floor(f);
}

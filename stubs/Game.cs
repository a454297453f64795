// Stand-in for the game's own classes, whose assembly is not to be had: only the members that the plug-in
// names, each doing the plain work that its patch acts on.
using TMPro;
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI
    {
        public string text = "";
    }
}

public class TimeOfDay : MonoBehaviour
{
    public static TimeOfDay Instance;
    public float lengthOfHours;
    public int numberOfHours;
    public float totalTime;
    public float currentDayTime;
    public float normalizedTimeOfDay;
    public float dayProgress;

    private void Start()
    {
        Instance = this;
        totalTime = lengthOfHours * numberOfHours;
    }

    public void MoveTimeOfDay(float deltaTime)
    {
        currentDayTime += deltaTime;
        normalizedTimeOfDay = currentDayTime / totalTime;
        dayProgress = Math.Clamp(normalizedTimeOfDay, 0f, 1f);
    }
}

public class HUDManager : MonoBehaviour
{
    public TextMeshProUGUI clockNumber = new();

    public void SetClock(float timeNormalized, float numberOfHours, bool createNewLine)
    {
        // Minutes since midnight, rounded to the nearest minute.
        var time = (int)MathF.Round(timeNormalized * 60f * numberOfHours) + 360;
        var hour = time / 60;
        var amPm = hour < 12 ? "AM" : "PM";
        hour %= 12;
        if (hour == 0)
            hour = 12;
        clockNumber.text = $"{hour:00}:{time % 60:00}{(createNewLine ? "\n" : " ")}{amPm}";
    }
}

// Each spawn method keeps how far through the day's spawn pacing it is.
public class RoundManager : MonoBehaviour
{
    public TimeOfDay timeScript;
    public float outsidePace, daytimePace, randomDaytimePace, ventPace, hourPace;

    public void SpawnEnemiesOutside() => outsidePace = timeScript.currentDayTime / timeScript.totalTime;

    public void SpawnDaytimeEnemiesOutside() => daytimePace = timeScript.currentDayTime / timeScript.totalTime;

    public void SpawnRandomDaytimeEnemy() => randomDaytimePace = timeScript.normalizedTimeOfDay * timeScript.totalTime;

    public void AssignRandomEnemyToVent() => ventPace = timeScript.normalizedTimeOfDay * timeScript.totalTime;

    public void AdvanceHourAndSpawnNewBatchOfEnemies() => hourPace = timeScript.normalizedTimeOfDay * timeScript.totalTime;
}

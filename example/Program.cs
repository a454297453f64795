// The loader's and the engine's part: load the plug-in, then run one day of a level hour by hour.
// Arguments: the level's lengthOfHours and numberOfHours.
using LaterNights;

new LaterNightsMod().SendMessage("Awake");

var time = new TimeOfDay
{
    lengthOfHours = args.Length > 0 ? float.Parse(args[0]) : 100f,
    numberOfHours = args.Length > 1 ? int.Parse(args[1]) : 18,
};
time.SendMessage("Start");
var hud = new HUDManager();
var round = new RoundManager { timeScript = time };
Console.WriteLine($"{time.numberOfHours} hours of {time.lengthOfHours}s; spawns paced over {Patches.realTotalTime}s");

for (var hour = 0; hour < time.numberOfHours; hour++)
{
    time.MoveTimeOfDay(hour == 0 ? 0f : time.lengthOfHours);
    hud.SetClock(time.normalizedTimeOfDay, time.numberOfHours, false);
    round.SpawnEnemiesOutside();
    round.SpawnDaytimeEnemiesOutside();
    round.SpawnRandomDaytimeEnemy();
    round.AssignRandomEnemyToVent();
    round.AdvanceHourAndSpawnNewBatchOfEnemies();
    Console.WriteLine($"{hud.clockNumber.text}  day {time.dayProgress:0.00}  outside {round.outsidePace:0.00}  " +
        $"daytime {round.daytimePace:0.00}  random {round.randomDaytimePace:0}  vent {round.ventPace:0}  hourly {round.hourPace:0}");
}

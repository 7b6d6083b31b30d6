// The host's part, in place of the game and BepInEx: lays a small level, adds the plug-in to a
// GameObject as BepInEx does and runs frames. Usage: [--chaos] [seconds, default 10].
using System;
using System.Globalization;
using Clapper;
using UnityEngine;
using UnityEngine.AI;

float seconds = 10f;
foreach (string arg in args)
{
    if (arg == "--chaos") ChaosLink.Active = true; // in place of the other plug-in that sets it
    else seconds = float.Parse(arg, CultureInfo.InvariantCulture);
}
UnityEngine.Random.InitState(1);

// A 100 m floor; the first path point is the truck's, the last is off the floor.
NavMesh.AddFloor(new Vector3(-50f, 0f, -50f), new Vector3(50f, 0f, 50f));
LevelGenerator level = new GameObject("Level Generator").AddComponent<LevelGenerator>();
foreach (Vector3 at in new[] { new Vector3(0f, 0f, 0f), new(8f, 0f, 5f), new(30f, 0f, 10f), new(-25f, 0f, 35f), new(90f, 0f, 90f) })
{
    LevelPoint point = new GameObject("Level Point").AddComponent<LevelPoint>();
    point.transform.position = at;
    point.Truck = level.LevelPathPoints.Count == 0;
    level.LevelPathPoints.Add(point);
}
level.Generated = true;
new GameObject("Player").AddComponent<PlayerAvatar>();

GameObject hidden = new GameObject("Enemy - Hidden");
hidden.AddComponent<EnemyHidden>();
hidden.SetActive(false); // a prefab, not in the scene
EnemySetup setup = new EnemySetup();
setup.spawnObjects.Add(hidden);
new GameObject("Enemy Director").AddComponent<EnemyDirector>().enemiesDifficulty2.Add(setup);

new GameObject("BepInEx_Manager").AddComponent<ClapperPlugin>();
Frames.Run(seconds);

EnemyHidden[] enemies = UnityEngine.Object.FindObjectsOfType<EnemyHidden>();
Console.WriteLine($"Hidden enemies: {enemies.Length}");
foreach (EnemyHidden enemy in enemies) Console.WriteLine("  at " + enemy.transform.position);

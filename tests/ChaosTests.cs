using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Clapper.Tests;

public class ChaosTests : World
{
    private static readonly Vector3 Good = new Vector3(-30f, 1f, 10f);

    // A generated level on a 100 m floor, the player at the origin, the first of several points a
    // truck point; the director's first list holds an empty setup, its third the Hidden enemy's.
    private static LevelGenerator LayLevel(params Vector3[] points)
    {
        NavMesh.AddFloor(new Vector3(-50f, 0f, -50f), new Vector3(50f, 0f, 50f));
        LevelGenerator level = new GameObject("Level Generator").AddComponent<LevelGenerator>();
        foreach (Vector3 at in points)
        {
            LevelPoint point = new GameObject("Level Point").AddComponent<LevelPoint>();
            point.transform.position = at;
            point.Truck = level.LevelPathPoints.Count == 0 && points.Length > 1;
            level.LevelPathPoints.Add(point);
        }
        level.Generated = true;
        new GameObject("Player").AddComponent<PlayerAvatar>();
        GameObject prefab = new GameObject("Enemy");
        new GameObject("Controller").AddComponent<EnemyHidden>().transform.SetParent(prefab.transform, false);
        prefab.SetActive(false);
        EnemyDirector director = new GameObject("Enemy Director").AddComponent<EnemyDirector>();
        director.enemiesDifficulty1.Add(new EnemySetup());
        director.enemiesDifficulty3.Add(new EnemySetup { spawnObjects = { prefab } });
        return level;
    }

    private static EnemyHidden[] Hidden() => Object.FindObjectsOfType<EnemyHidden>();

    [Fact]
    public void SpawnLandsOnTheNavMeshAtTheOnlyValidPoint()
    {
        // A truck point, one 7 m from the player, one 70 m off the floor, and the good one.
        LayLevel(new Vector3(30f, 0f, 0f), new Vector3(5f, 0f, 5f), new Vector3(100f, 0f, 100f), Good);
        Random.InitState(19); // tries the off-floor, near and truck points before the good one
        ChaosLink.Active = true;
        LoadPlugin();

        Assert.Equal(new Vector3(-30f, 0f, 10f), Assert.Single(Hidden()).transform.position);
        Assert.Contains("Chaos: extra Clapper spawned.", Log.ToString());
    }

    [Fact]
    public void SpawnsOnlyWhenAskedOnTheHostWithTheSetupEverySixSecondsUpToTwenty()
    {
        LevelGenerator level = LayLevel(Good);
        LoadPlugin();
        Frames.Run(1f);
        ChaosLink.Active = true;
        level.Generated = false;
        Frames.Run(1f);
        level.Generated = true;
        SemiFunc.Multiplayer = true;
        Frames.Run(1f);
        SemiFunc.MasterClient = true;
        List<EnemySetup> third = EnemyDirector.instance.enemiesDifficulty3;
        EnemySetup hidden = third[0];
        third.Clear();
        Frames.Run(1f); // tries once, with no setup
        third.Add(hidden);
        Frames.Run(4.8f);
        Assert.Empty(Hidden());

        Frames.Run(0.3f);
        Assert.Single(Hidden());
        for (int i = 0; i < 18; i++) new GameObject("Enemy").AddComponent<EnemyHidden>();
        Frames.Run(6f);
        Assert.Equal(20, Hidden().Length);
        Frames.Run(12f);
        Assert.Equal(20, Hidden().Length);
    }
}

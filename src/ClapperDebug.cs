/*
 * Debug helpers. FindHiddenSetup looks through the enemy director's three difficulty lists for the
 * setup whose spawn objects hold the game's Hidden enemy, which the chaos spawns use.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Clapper;

internal static class ClapperDebug
{
    /// <summary>The EnemySetup that spawns EnemyHidden, or null when the director has none.</summary>
    internal static EnemySetup FindHiddenSetup()
    {
        EnemyDirector director = EnemyDirector.instance;
        if (director == null) return null;
        foreach (List<EnemySetup> list in new[] { director.enemiesDifficulty1, director.enemiesDifficulty2, director.enemiesDifficulty3 })
            foreach (EnemySetup setup in list)
                foreach (GameObject spawn in setup.spawnObjects)
                    if (spawn != null && spawn.GetComponentInChildren<EnemyHidden>(true) != null) return setup;
        return null;
    }
}

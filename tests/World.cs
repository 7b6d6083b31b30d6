// Each test starts from an empty scene, the plug-in's state cleared and the console captured. That
// state is static, so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Clapper.Tests;

public abstract class World
{
    protected readonly StringWriter Log = new StringWriter();

    protected World()
    {
        Frames.Reset();
        ChaosLink.Active = SemiFunc.Multiplayer = SemiFunc.MasterClient = false;
        SemiFunc.GameCamera = null;
        ClapperPlugin.Envelope = null;
        ClapperPlugin.SpikeTimes = null;
        Console.SetOut(Log);
    }

    // Adds the plug-in as BepInEx does and runs frames until its sound has loaded.
    protected static void LoadPlugin()
    {
        new GameObject("BepInEx_Manager").AddComponent<ClapperPlugin>();
        Frames.Run(0.1f);
    }
}

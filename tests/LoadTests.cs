/*
 * Checks that loading the plug-in binds its settings to the BepInEx config file, clamps edited
 * values into their ranges and writes the clamped values back, with twelve settings carrying a
 * range.
 */
using System.IO;
using Xunit;

namespace Clapper.Tests;

public class LoadTests : World
{
    [Fact]
    public void AwakeBindsEverySettingAndReadsBackEditedValuesWithinRange()
    {
        string cfg = Path.Combine("BepInEx", "config", "com.owner.clapper.cfg");
        Directory.CreateDirectory(Path.GetDirectoryName(cfg));
        // Volume 5 and damage -3 lie outside their ranges and read back as 1 and 0, while carry
        // distance 250 is kept.
        File.WriteAllText(cfg, "[Audio]\nSound volume = 5\n\n[Carry]\nCarry distance = 250\n\n[Damage]\nDamage per clap = -3\n");

        LoadPlugin();

        Assert.Equal(1f, ClapperPlugin.SoundVolume.Value);
        Assert.Equal(250f, ClapperPlugin.CarryDistance.Value);
        Assert.Equal(0, ClapperPlugin.SpikeDamage.Value);
        string written = File.ReadAllText(cfg);
        Assert.Equal(12, written.Split("# Acceptable value range").Length - 1);
        Assert.Contains("Sound volume = 1\n", written);
        Assert.Contains("[Info:The Clapper] The Clapper v2.0.0 loaded", Log.ToString());
    }
}

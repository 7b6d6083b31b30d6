/*
 * Loads test Ogg Vorbis clips as the plug-in's sound and checks the clap spikes and loudness
 * envelope derived from them, how the queries treat times outside the clip and the edges of an
 * interval, and that a missing or undecodable file logs an error and leaves both queries answering
 * zero.
 */
using System;
using System.IO;
using Xunit;

namespace Clapper.Tests;

public class SoundTests : World
{
    /// <summary>
    /// The plug-in reads its sound from beside its own assembly, so each test copies a clip over
    /// this path before loading.
    /// </summary>
    private static readonly string SoundPath = Path.Combine(Path.GetDirectoryName(typeof(ClapperPlugin).Assembly.Location), "in_corner.ogg");

    private static void LoadSound(string dataFile)
    {
        File.Copy(Path.Combine(AppContext.BaseDirectory, "data", dataFile), SoundPath, true);
        LoadPlugin();
    }

    [Fact]
    public void LoadFindsOneSpikePerClapAndEnvelopeFallsGradually()
    {
        LoadSound("claps.ogg"); // 20 ms claps at 0.3, 0.9 and 1.5 s in 2.02 s

        Assert.Contains($"Loaded sound: {SoundPath} (2.0s)", Log.ToString());
        Assert.Equal(3, ClapperPlugin.SpikesBetween(-1f, 10f));
        Assert.Equal(new[] { 0.3f, 0.9f, 1.5f }, ClapperPlugin.SpikeTimes, (a, b) => Math.Abs(a - b) <= 0.02f);
        Assert.Equal(1f, ClapperPlugin.EnvelopeAt(1.51f));
        // After the clap each frame keeps at least 0.55 of the one before, falling to that ratio.
        for (int frame = 76; frame < 82; frame++)
            Assert.InRange(ClapperPlugin.EnvelopeAt(frame * 0.02f + 0.01f) / ClapperPlugin.EnvelopeAt(frame * 0.02f - 0.01f), 0.549f, 0.62f);
    }

    [Fact]
    public void QueriesFollowTheirBoundaryRules()
    {
        LoadSound("close_claps.ogg"); // claps at 0.3 and 0.34 s
        // Two claps 40 ms apart yield a single spike.
        Assert.Single(ClapperPlugin.SpikeTimes);
        LoadSound("claps.ogg");
        float[] env = ClapperPlugin.Envelope;
        // Times before the start or past the end take the first or last envelope value, and 0.05 s
        // falls in the third 20 ms frame, index 2.
        Assert.Equal(env[0], ClapperPlugin.EnvelopeAt(-5f));
        Assert.Equal(env[env.Length - 1], ClapperPlugin.EnvelopeAt(100f));
        Assert.Equal(env[2], ClapperPlugin.EnvelopeAt(0.05f));
        float second = ClapperPlugin.SpikeTimes[1];
        // The interval excludes its start and includes its end: from 0 to the second spike (0.9 s)
        // counts 0.3 and 0.9, and from 0.9 to 5 counts only 1.5.
        Assert.Equal(2, ClapperPlugin.SpikesBetween(0f, second));
        Assert.Equal(1, ClapperPlugin.SpikesBetween(second, 5f));
    }

    [Theory]
    [InlineData(null, "[Error:The Clapper] Sound file not found: ")]
    [InlineData("not Ogg Vorbis", "[Error:The Clapper] Failed to load sound: ")]
    public void UnloadableSoundLogsErrorAndQueriesAnswerZero(string content, string error)
    {
        File.Delete(SoundPath);
        // Null content leaves no file at all; otherwise the file holds text that is not Ogg
        // Vorbis.
        if (content != null) File.WriteAllText(SoundPath, content);
        LoadPlugin();

        Assert.Contains(error, Log.ToString());
        Assert.Equal(0f, ClapperPlugin.EnvelopeAt(0.3f));
        Assert.Equal(0, ClapperPlugin.SpikesBetween(0f, 10f));
    }
}

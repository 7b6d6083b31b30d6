using UnityEngine;
using UnityEngine.Audio;
using Xunit;

namespace Clapper.Tests;

public class AudioTests : World
{
    private static AudioClip Clip(float seconds) => AudioClip.Create("clap", (int)(seconds * 1000), 1, 1000, false);

    // The game's audio manager; its default object has a source heard up to 40 m unless left bare.
    private static AudioManager LayAudioManager(bool bare = false)
    {
        AudioManager manager = new GameObject("Audio Manager").AddComponent<AudioManager>();
        manager.AudioDefault = new GameObject("Audio Default");
        manager.SoundMasterGroup = new AudioMixerGroup();
        if (!bare) manager.AudioDefault.AddComponent<AudioSource>().maxDistance = 40f;
        return manager;
    }

    [Fact]
    public void PlaysThroughTheGamesSoundScaledToItsHearingDistance()
    {
        LayAudioManager();
        Transform monster = new GameObject("Monster").transform;
        AudioSource followed = ModAudio.Play(Clip(2f), monster, default, 0.8f, 80f);
        Assert.Equal(80f, followed.maxDistance); // falloff 2 against 40 m
        monster.position = new Vector3(10f, 0f, -3f);
        Assert.Equal(monster.position, followed.transform.position);
        Assert.Equal(2f, ModAudio.Play(Clip(2f), null, default, 1f, 0.1f).maxDistance, 4); // falloff floored at 0.05
    }

    [Fact]
    public void FallbackSourceTakesRangeAndMixerAndEndsAfterTheClip()
    {
        AudioSource plain = ModAudio.Play(Clip(1f), null, default, 1f, 100f, 2f); // no AudioManager
        Assert.Equal(8f, plain.minDistance);
        Assert.Equal(100f, plain.maxDistance);
        Frames.Run(0.95f);
        Assert.False(plain == null);
        Frames.Run(0.1f); // 1 s clip at pitch 2, plus 0.5 s
        Assert.True(plain == null);

        // An empty clip ends at once, so the game's Sound gives no live source.
        AudioManager manager = LayAudioManager();
        AudioMixerGroup group = manager.AudioDefault.GetComponent<AudioSource>().outputAudioMixerGroup = new AudioMixerGroup();
        AudioSource fromDefault = ModAudio.Play(Clip(0f), null, default, 1f, 10f);
        Assert.Equal(1f, fromDefault.minDistance); // 8% of 10 m, floored
        Assert.Same(group, fromDefault.outputAudioMixerGroup);

        // With no default AudioSource the game's Sound throws.
        Object.Destroy(manager.gameObject);
        manager = LayAudioManager(bare: true);
        Assert.Same(manager.SoundMasterGroup, ModAudio.Play(Clip(1f), null, default, 1f, 10f).outputAudioMixerGroup);
        Assert.Contains("[ModAudio] game Sound.Play failed, using fallback", Log.ToString());
    }

    [Fact]
    public void NullClipPlaysNothingAndStopDestroysTheSource()
    {
        Assert.Null(ModAudio.Play(null, null, default, 1f, 10f));
        AudioSource source = ModAudio.Play(Clip(5f), null, default, 1f, 10f);
        ModAudio.Stop(source);
        Assert.False(source.isPlaying);
        Assert.True(source.gameObject == null);
    }
}

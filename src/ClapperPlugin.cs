/*
 * Sets up the add-on when BepInEx loads it: binds every setting, applies all Harmony patches in
 * the assembly and starts loading the sound. The clip comes from in_corner.ogg beside the plugin
 * assembly. It is reduced to a normalised loudness envelope in 20 ms frames plus a list of spike
 * times, which other code reads through EnvelopeAt and SpikesBetween. While ChaosLink.Active is
 * set, Update also spawns extra enemies on the host from ClapperDebug.FindHiddenSetup's setup.
 * Settings and sound data are static fields, so they stay empty until Awake and the load coroutine
 * have run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Networking;

namespace Clapper;

[BepInPlugin(Guid, "The Clapper", Version)]
public class ClapperPlugin : BaseUnityPlugin
{
    public const string Guid = "com.owner.clapper";
    public const string Version = "2.0.0";

    internal static ClapperPlugin Instance;
    internal static ManualLogSource Log;
    internal static AudioClip CornerClip;
    /// <summary>
    /// Per-frame loudness, each entry covering EnvelopeStep seconds of the clip. Values are scaled
    /// to 0..1 and smoothed as they fall, and the array is null until the clip loads.
    /// </summary>
    internal static float[] Envelope;
    internal const float EnvelopeStep = 0.02f;

    internal static ConfigEntry<float> CarryDistance;
    internal static ConfigEntry<float> VisionRange;
    internal static ConfigEntry<float> SoundVolume;
    internal static ConfigEntry<float> ShakeStrength;
    internal static ConfigEntry<float> SoloReleaseSeconds;
    internal static ConfigEntry<int> SpikeDamage;
    internal static ConfigEntry<int> LateSpikeDamage;
    internal static ConfigEntry<float> LateDamageAfter;
    internal static ConfigEntry<float> SprayInterval;
    internal static ConfigEntry<float> SprayLifetime;
    internal static ConfigEntry<float> HiddenPickChance;
    internal static ConfigEntry<float> HiddenRespawnDivisor;

    private Harmony _harmony;
    private float _debugStatusUntil;
    /// <summary>
    /// Time.time before which Update will not try another chaos spawn.
    /// </summary>
    private float _chaosSpawnAt;

    private string _debugStatus = string.Empty;

    private void Awake()
    {
        Instance = this;
        Log = Logger;
        // Detaching the object, hiding it and marking it DontDestroyOnLoad keep this component,
        // its Update and the load coroutine alive across scene changes.
        transform.parent = null;
        gameObject.hideFlags = HideFlags.HideAndDontSave;
        DontDestroyOnLoad(gameObject);

        CarryDistance = Config.Bind("Carry", "Carry distance", 100f,
            new ConfigDescription("Straight-line metres from the pickup spot at which it stops, holds the player in the air and plays the sound.",
                new AcceptableValueRange<float>(10f, 1000f)));
        VisionRange = Config.Bind("Detection", "Rescue line of sight range", 90f,
            new ConfigDescription("Max distance from another player at which the Clapper can be spotted and banished.",
                new AcceptableValueRange<float>(5f, 500f)));
        SoundVolume = Config.Bind("Audio", "Sound volume", 1f,
            new ConfigDescription("Volume of the in-the-corner sound.", new AcceptableValueRange<float>(0f, 1f)));
        ShakeStrength = Config.Bind("Audio", "Shake strength", 1.2f,
            new ConfigDescription("How hard the held player is jerked up and down on each audio spike.", new AcceptableValueRange<float>(0f, 4f)));
        SoloReleaseSeconds = Config.Bind("Safety", "Solo release delay", 20f,
            new ConfigDescription("If nobody else is alive to spot it, it lets the victim go after this many seconds of sound. 0 = never.", new AcceptableValueRange<float>(0f, 300f)));
        SpikeDamage = Config.Bind("Damage", "Damage per clap", 1,
            new ConfigDescription("Health the held player loses on every spike in the sound. 0 = no damage (and the solo release delay applies again).", new AcceptableValueRange<int>(0, 100)));
        LateSpikeDamage = Config.Bind("Damage", "Damage per clap after delay", 10,
            new ConfigDescription("Health lost per spike once the player has been held for the delay below.",
                new AcceptableValueRange<int>(0, 100)));
        LateDamageAfter = Config.Bind("Damage", "Heavy damage delay", 30f,
            new ConfigDescription("Seconds of being shaken before each clap does the heavy damage.",
                new AcceptableValueRange<float>(0f, 300f)));
        SprayInterval = Config.Bind("Spray", "Spray interval", 15f,
            new ConfigDescription("While shaking someone, it sprays a white splat on a nearby surface this often (seconds). 0 = off.", new AcceptableValueRange<float>(0f, 120f)));
        SprayLifetime = Config.Bind("Spray", "Spray lifetime", 5f,
            new ConfigDescription("Seconds before each splat fades away.", new AcceptableValueRange<float>(0.5f, 120f)));
        HiddenPickChance = Config.Bind("Spawning", "Spawn chance per level", 0.06666667f,
            new ConfigDescription("Chance (0-1) that a level gets a Clapper (one enemy pick is swapped for it, max one at a time). 0.0667 = 1 in 15. 0 = vanilla.",
                new AcceptableValueRange<float>(0f, 1f)));
        HiddenRespawnDivisor = Config.Bind("Spawning", "Respawn speed-up", 3f,
            new ConfigDescription("Divides the time before The Clapper comes back after despawning. 3 = three times sooner. 1 = vanilla.",
                new AcceptableValueRange<float>(1f, 20f)));

        // Patching and loading start only after every static config entry above has been assigned.
        _harmony = new Harmony(Guid);
        _harmony.PatchAll(typeof(ClapperPlugin).Assembly);
        StartCoroutine(LoadSound());
        Log.LogInfo($"The Clapper v{Version} loaded (using the game's Hidden enemy).");
    }


    private void Update()
    {
        if (ChaosLink.Active && Time.time >= _chaosSpawnAt && LevelGenerator.Instance != null
            && LevelGenerator.Instance.Generated && SemiFunc.IsMasterClientOrSingleplayer())
        {
            // The next attempt is pushed 6 s ahead before spawning, so a spawn that throws still
            // waits the full interval.
            _chaosSpawnAt = Time.time + 6f;
            try { ChaosSpawn(); } catch (Exception e) { Log.LogWarning("Chaos spawn: " + e.Message); }
        }
    }

    private static void ChaosSpawn()
    {
        EnemyHidden[] existing = UnityEngine.Object.FindObjectsOfType<EnemyHidden>();
        // Gives up once 20 EnemyHidden objects exist, or when the setup, the path points or the
        // local player are missing.
        if (existing.Length >= 20) return;
        EnemySetup setup = ClapperDebug.FindHiddenSetup();
        List<LevelPoint> points = LevelGenerator.Instance.LevelPathPoints;
        if (setup == null || points == null || points.Count == 0 || PlayerAvatar.instance == null) return;
        // Up to 20 random path points are tried. Truck points are skipped, as are points within 20
        // m of the local player (400 is 20 squared) and points with no NavMesh within 3 m. The
        // first point that passes spawns the enemy at the sampled NavMesh position.
        for (int attempt = 0; attempt < 20; attempt++)
        {
            LevelPoint p = points[UnityEngine.Random.Range(0, points.Count)];
            if (p == null || p.Truck) continue;
            if ((p.transform.position - PlayerAvatar.instance.transform.position).sqrMagnitude < 400f) continue;
            if (!NavMesh.SamplePosition(p.transform.position, out NavMeshHit hit, 3f, NavMesh.AllAreas)) continue;
            LevelGenerator.Instance.EnemySpawn(setup, hit.position);
            Log.LogInfo("Chaos: extra Clapper spawned.");
            return;
        }
    }

    internal static float EnvelopeAt(float time)
    {
        if (Envelope == null || Envelope.Length == 0) return 0f;
        // Time maps to a frame by truncating time / 0.02 and clamping: 0.05 s gives frame 2. Times
        // past the end hold the last frame, and negative times hold the first.
        int i = Mathf.Clamp((int)(time / EnvelopeStep), 0, Envelope.Length - 1);
        return Envelope[i];
    }

    private static void BuildEnvelope(AudioClip clip)
    {
        int channels = clip.channels;
        // Samples are interleaved by channel, so the buffer holds samples × channels floats. If
        // GetData fails, the method returns and Envelope and SpikeTimes keep their earlier values.
        float[] data = new float[clip.samples * channels];
        if (!clip.GetData(data, 0)) return;
        // A hop is 20 ms of samples. At 44100 Hz that is 882 samples, and a 44100-sample clip
        // yields 44100 / 882 + 1 = 51 frames, the extra frame covering any leftover samples.
        int hop = Mathf.Max(1, (int)(clip.frequency * EnvelopeStep));
        int frames = clip.samples / hop + 1;
        float[] env = new float[frames];
        // Each frame keeps its largest absolute sample across all channels. The overall peak
        // starts at 0.0001 so a silent clip never divides by zero.
        float peakOverall = 0.0001f;
        for (int f = 0; f < frames; f++)
        {
            float peak = 0f;
            int start = f * hop;
            int end = Mathf.Min(clip.samples, start + hop);
            for (int i = start; i < end; i++)
            {
                for (int c = 0; c < channels; c++)
                    peak = Mathf.Max(peak, Mathf.Abs(data[i * channels + c]));
            }
            env[f] = peak;
            if (peak > peakOverall) peakOverall = peak;
        }
        float prev = 0f;
        for (int f = 0; f < frames; f++)
        {
            float v = env[f] / peakOverall;
            // Values rise at once but fall gradually: a frame at 1.0 followed by silence reads
            // 0.55, then about 0.30.
            prev = v > prev ? v : Mathf.Lerp(v, prev, 0.55f);
            env[f] = prev;
        }
        Envelope = env;

        // Spike times: each upward crossing of the threshold that starts a new spike.
        List<float> spikes = new List<float>();
        bool above = false;
        float lastSpike = -10f;
        for (int f = 0; f < frames; f++)
        {
            float t = f * EnvelopeStep;
            // A spike starts when the envelope reaches 0.5, at least 0.12 s (six frames) after the
            // previous spike. No new spike can start until the envelope drops below 0.3.
            if (!above && env[f] >= 0.5f && t - lastSpike >= 0.12f)
            {
                spikes.Add(t);
                lastSpike = t;
                above = true;
            }
            else if (env[f] < 0.3f)
            {
                above = false;
            }
        }
        SpikeTimes = spikes.ToArray();
    }

    internal static float[] SpikeTimes;

    internal static int SpikesBetween(float from, float to)
    {
        if (SpikeTimes == null) return 0;
        int count = 0;
        // The window is open at from and closed at to, so back-to-back ranges such as (0, 0.5] and
        // (0.5, 1] count each spike exactly once.
        foreach (float t in SpikeTimes) if (t > from && t <= to) count++;
        return count;
    }

    private IEnumerator LoadSound()
    {
        // If the file is missing, an error is logged and CornerClip, Envelope and SpikeTimes stay
        // null, so EnvelopeAt and SpikesBetween both return 0.
        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) ?? string.Empty;
        string path = Path.Combine(dir, "in_corner.ogg");
        if (!File.Exists(path))
        {
            Log.LogError("Sound file not found: " + path);
            yield break;
        }
        // The local path is passed as a file URI so UnityWebRequest can read it.
        string uri = new Uri(path).AbsoluteUri;
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(uri, AudioType.OGGVORBIS))
        {
            yield return request.SendWebRequest();
            if (request.result != UnityWebRequest.Result.Success)
            {
                Log.LogError("Failed to load sound: " + request.error);
                yield break;
            }
            CornerClip = DownloadHandlerAudioClip.GetContent(request);
            CornerClip.name = "in_corner";
            // The audio data is loaded before BuildEnvelope so that GetData has samples to read.
            CornerClip.LoadAudioData();
            BuildEnvelope(CornerClip);
            Log.LogInfo($"Loaded sound: {path} ({CornerClip.length:0.0}s)");
        }
    }
}

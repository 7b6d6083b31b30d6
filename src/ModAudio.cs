/*
 * Plays a one-shot 3D clip, either at a fixed point or attached to a moving transform. Play first
 * builds the game's own Sound, scaling its falloff against the game's default hearing distance. If
 * there is no AudioManager, the call throws, or it returns no source, Fallback builds a standalone
 * AudioSource routed into the game's mixer. Stop ends either kind by destroying the source's
 * GameObject.
 */
using UnityEngine;

namespace Clapper;

internal static class ModAudio
{
    
    /// <summary>
    /// Cached default hearing distance; -1 means it has not been read yet.
    /// </summary>
    private static float _defaultRange = -1f;

    private static float DefaultRange()
    {
        if (_defaultRange > 0f) return _defaultRange;
        AudioManager am = AudioManager.instance;
        AudioSource proto = am != null && am.AudioDefault != null ? am.AudioDefault.GetComponent<AudioSource>() : null;
        // Only a prototype maxDistance above 1 is cached. Otherwise 30 is returned without
        // caching, so the lookup is tried again on the next call.
        if (proto != null && proto.maxDistance > 1f) _defaultRange = proto.maxDistance;
        return _defaultRange > 0f ? _defaultRange : 30f;
    }

    /// <summary>Plays a clip through the game's 3D sound path (falloff, mixer).
    /// If that is unavailable or fails, falls back to a plain AudioSource.</summary>
    internal static AudioSource Play(AudioClip clip, Transform follow, Vector3 position,
        float volume, float range, float pitch = 1f)
    {
        if (clip == null) return null;
        if (follow != null) position = follow.position;

        AudioManager am = AudioManager.instance;
        if (am != null)
        {
            try
            {
                // FalloffMultiplier is the range divided by the default distance, floored at 0.05:
                // a range of 60 against a default of 30 gives 2. Random volume and pitch are
                // zeroed so every play is exact.
                Sound sound = new Sound
                {
                    Sounds = new[] { clip },
                    Type = AudioManager.AudioType.Normal,
                    Volume = volume,
                    VolumeRandom = 0f,
                    Pitch = pitch,
                    PitchRandom = 0f,
                    SpatialBlend = 1f,
                    Doppler = 0f,
                    ReverbMix = 1f,
                    FalloffMultiplier = Mathf.Max(0.05f, range / DefaultRange()),
                    OffscreenVolume = 1f,
                    OffscreenFalloff = 1f,
                    LowPassIgnoreColliders = new System.Collections.Generic.List<Collider>()
                };
                AudioSource src = follow != null
                    ? sound.Play(follow, 1f, 1f, 1f, 1f)
                    : sound.Play(position, 1f, 1f, 1f, 1f);
                if (src != null) return src;
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("[ModAudio] game Sound.Play failed, using fallback: " + ex.Message);
            }
        }
        return Fallback(clip, follow, position, volume, range, pitch);
    }

    private static AudioSource Fallback(AudioClip clip, Transform follow, Vector3 position,
        float volume, float range, float pitch)
    {
        GameObject go = new GameObject("ModSound_" + clip.name);
        go.transform.position = position;
        // worldPositionStays keeps the object where the followed transform is at this moment, and
        // from then on it moves with it.
        if (follow != null) go.transform.SetParent(follow, true);
        AudioSource src = go.AddComponent<AudioSource>();
        src.clip = clip;
        src.volume = volume;
        src.pitch = pitch;
        src.spatialBlend = 1f;
        src.dopplerLevel = 0f;
        src.reverbZoneMix = 1f;
        src.rolloffMode = AudioRolloffMode.Logarithmic;
        // minDistance is 8% of the range, at least 1 m: a range of 100 gives 8, and a range of 10
        // gives 1.
        src.minDistance = Mathf.Max(1f, range * 0.08f);
        src.maxDistance = range;
        AudioManager am = AudioManager.instance;
        if (am != null)
        {
            AudioSource proto = am.AudioDefault != null ? am.AudioDefault.GetComponent<AudioSource>() : null;
            src.outputAudioMixerGroup = proto != null && proto.outputAudioMixerGroup != null
                ? proto.outputAudioMixerGroup
                : am.SoundMasterGroup;
        }
        src.Play();
        // The object lives for the clip length divided by pitch, plus half a second: a 10 s clip
        // at pitch 2 is destroyed after 5.5 s. Pitch is floored at 0.1 so the division stays
        // positive.
        Object.Destroy(go, clip.length / Mathf.Max(0.1f, pitch) + 0.5f);
        return src;
    }

    internal static void Stop(AudioSource source)
    {
        if (source == null) return;
        source.Stop();
        // The whole GameObject is destroyed, not just the component, so the source can't be used
        // again after this call.
        Object.Destroy(source.gameObject);
    }
}

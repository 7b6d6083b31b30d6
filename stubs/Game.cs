/*
 * Stand-in for the game's own classes that the plug-in calls. The host sets their fields as the
 * game would.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public static class SemiFunc
{
    public static Camera GameCamera; // the local player's camera, set by the host
    public static bool Multiplayer, MasterClient; // online, and if so whether this machine hosts

    public static Camera MainCamera() => GameCamera;
    public static bool IsMasterClientOrSingleplayer() => !Multiplayer || MasterClient;
}

public class LevelGenerator : MonoBehaviour
{
    public static LevelGenerator Instance;
    public bool Generated;
    public List<LevelPoint> LevelPathPoints = new();

    private void Awake() => Instance = this;

    // Places an active copy of each of the setup's spawn objects at the position.
    public void EnemySpawn(EnemySetup enemySetup, Vector3 position)
    {
        foreach (GameObject prefab in enemySetup.spawnObjects)
        {
            GameObject enemy = GameObject.Copy(prefab);
            enemy.transform.position = position;
            enemy.SetActive(true);
        }
    }
}

public class LevelPoint : MonoBehaviour
{
    public bool Truck;
}

// Its spawn objects are prefabs, kept inactive so that they are not in the scene.
public class EnemySetup : Object
{
    public List<GameObject> spawnObjects = new();
}

public class EnemyDirector : MonoBehaviour
{
    public static EnemyDirector instance;
    public List<EnemySetup> enemiesDifficulty1 = new(), enemiesDifficulty2 = new(), enemiesDifficulty3 = new();

    private void Awake() => instance = this;
}

public class EnemyHidden : MonoBehaviour { }

public class PlayerAvatar : MonoBehaviour
{
    public static PlayerAvatar instance; // the local player: the first avatar made

    private void Awake() { if (instance == null) instance = this; }
}

public class AudioManager : MonoBehaviour
{
    public enum AudioType { Normal }

    public static AudioManager instance;

    public GameObject AudioDefault; // its AudioSource's maxDistance is the default hearing distance
    public AudioMixerGroup SoundMasterGroup;

    private void Awake() => instance = this;
}

public class Sound
{
    public AudioClip[] Sounds;
    public AudioManager.AudioType Type;
    public float Volume, VolumeRandom, Pitch, PitchRandom, SpatialBlend, Doppler, ReverbMix;
    public float FalloffMultiplier, OffscreenVolume, OffscreenFalloff;
    public List<Collider> LowPassIgnoreColliders;

    // Plays at the transform and moves with it.
    public AudioSource Play(Transform followTransform, float volumeMultiplier, float falloffMultiplier,
        float offscreenVolumeMultiplier, float offscreenFalloffMultiplier)
    {
        AudioSource source = Play(followTransform.position, volumeMultiplier, falloffMultiplier, 1f, 1f);
        source.transform.SetParent(followTransform, true);
        return source;
    }

    // A new source on the master group, heard up to the default hearing distance times the falloff.
    public AudioSource Play(Vector3 position, float volumeMultiplier, float falloffMultiplier,
        float offscreenVolumeMultiplier, float offscreenFalloffMultiplier)
    {
        AudioManager manager = AudioManager.instance;
        AudioClip clip = Sounds[Random.Range(0, Sounds.Length)];
        GameObject go = new GameObject("Sound " + clip.name);
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = Volume * volumeMultiplier;
        source.pitch = Pitch;
        source.spatialBlend = SpatialBlend;
        source.maxDistance = manager.AudioDefault.GetComponent<AudioSource>().maxDistance * FalloffMultiplier * falloffMultiplier;
        source.outputAudioMixerGroup = manager.SoundMasterGroup;
        source.Play();
        Object.Destroy(go, clip.length / Pitch);
        return source;
    }
}

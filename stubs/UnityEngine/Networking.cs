/*
 * Stand-in for UnityWebRequest's audio path: the request reads a file: URI and decodes it as Ogg
 * Vorbis with NVorbis, finishing before SendWebRequest returns.
 */
using System;
using System.IO;
using NVorbis;

namespace UnityEngine.Networking;

public class UnityWebRequest : IDisposable
{
    public enum Result { Success, ConnectionError, DataProcessingError }

    private readonly string _uri;
    internal AudioClip clip;
    public Result result { get; private set; }
    public string error { get; private set; }

    internal UnityWebRequest(string uri) => _uri = uri;

    public UnityWebRequestAsyncOperation SendWebRequest()
    {
        try
        {
            using VorbisReader reader = new VorbisReader(new MemoryStream(File.ReadAllBytes(new Uri(_uri).LocalPath)), true);
            float[] data = new float[reader.TotalSamples * reader.Channels];
            int read = reader.ReadSamples(data, 0, data.Length);
            clip = AudioClip.Create(string.Empty, read / reader.Channels, reader.Channels, reader.SampleRate, false);
            clip.SetData(data, 0);
            result = Result.Success;
        }
        catch (Exception e)
        {
            result = e is IOException ? Result.ConnectionError : Result.DataProcessingError;
            error = e.Message;
        }
        return new UnityWebRequestAsyncOperation();
    }

    public void Dispose() { }
}

public sealed class UnityWebRequestAsyncOperation { }

public static class UnityWebRequestMultimedia
{
    /// <summary>
    /// audioType is ignored and every file is decoded as Ogg Vorbis, where Unity decodes by the
    /// given type.
    /// </summary>
    public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => new UnityWebRequest(uri);
}

public static class DownloadHandlerAudioClip
{
    public static AudioClip GetContent(UnityWebRequest www) => www.clip;
}

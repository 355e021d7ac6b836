// Plain stand-in for the Unity engine: video and audio components as plain values.
// Nothing is decoded or played: a player with a clip is prepared at once and plays until stopped.
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        public bool playOnAwake { get; set; } = true;

        public void Pause()
        {
        }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
    }

    public sealed class VideoPlayer : Behaviour
    {
        public bool playOnAwake { get; set; } = true;
        public VideoSource source { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; }
        public VideoAspectRatio aspectRatio { get; set; }
        public bool isLooping { get; set; }
        public VideoClip clip { get; set; }
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }
        public Texture texture { get; private set; }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        public void Prepare()
        {
            isPrepared = clip != null;
            if (isPrepared) texture = new Texture2D(1, 1) { name = clip.name };
        }

        public void Play()
        {
            Prepare();
            isPlaying = isPrepared;
        }
    }

    public enum VideoSource
    {
        VideoClip
    }

    public enum VideoAudioOutputMode
    {
        None
    }

    public enum VideoAspectRatio
    {
        FitVertically
    }
}

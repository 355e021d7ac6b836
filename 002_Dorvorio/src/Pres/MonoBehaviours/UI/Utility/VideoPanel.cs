using System.Collections;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;

namespace Dorvorio.Pres.MonoBehaviours.UI.Utility
{
    public class VideoPanel : MonoBehaviour
    {
        [SerializeField] private RawImage _image;
        [SerializeField] private VideoClip _videoToPlay;

        private VideoPlayer _videoPlayer;
        private VideoSource _videoSource;
        private AudioSource _audioSource;


        void OnEnable()
        {
            StartCoroutine(PlayVideo());
        }
        
        /// <summary>
        /// Builds a fresh player and audio source each time the panel is enabled, so every enable
        /// adds another pair of components.
        /// </summary>
        IEnumerator PlayVideo()
        {
            _videoPlayer = gameObject.AddComponent<VideoPlayer>();
            _audioSource = gameObject.AddComponent<AudioSource>();
            _videoPlayer.playOnAwake = false;
            _audioSource.playOnAwake = false;
            // Audio is routed to a paused source and the track is disabled, so the clip plays
            // silently.
            _audioSource.Pause();
            _videoPlayer.source = VideoSource.VideoClip;
            _videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
            _videoPlayer.aspectRatio = VideoAspectRatio.FitVertically;
            _videoPlayer.EnableAudioTrack(0, false);
            _videoPlayer.SetTargetAudioSource(0, _audioSource);
            _videoPlayer.isLooping = true;
            _videoPlayer.clip = _videoToPlay;
            _videoPlayer.Prepare();
            
            WaitForSeconds waitTime = new WaitForSeconds(5);
            // Waits at most one five-second step because of the break; if preparation takes
            // longer, the texture is read before the player is ready.
            while (!_videoPlayer.isPrepared)
            {
                yield return waitTime;
                break;
            }

            _image.texture = _videoPlayer.texture;
            _image.SetNativeSize();
                    
            _videoPlayer.Play();
            // Keeps the coroutine alive for as long as the looping clip plays.
            while (_videoPlayer.isPlaying)
            {
                yield return null;
            }
        }

    }
}

/*
 * Plays one assigned clip, looped and without sound, into a RawImage each time the object is
 * enabled. The coroutine adds the VideoPlayer and AudioSource on first use, configures them, waits
 * for preparation, then shows the player's texture at its native size and keeps running while the
 * video plays.
 */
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
            // Every enable starts a new coroutine, which sets up the same player again before
            // playing.
            StartCoroutine(PlayVideo());
        }
        
        /// <summary>
        /// Builds the player and audio source on the first enable and reuses them on later enables.
        /// </summary>
        IEnumerator PlayVideo()
        {
            if (_videoPlayer == null)
                _videoPlayer = gameObject.AddComponent<VideoPlayer>();
            if (_audioSource == null)
                _audioSource = gameObject.AddComponent<AudioSource>();
            _videoPlayer.playOnAwake = false;
            _audioSource.playOnAwake = false;
            // Sound stays off in three ways: the audio source is paused, audio output is None and
            // track 0 is disabled.
            _audioSource.Pause();
            _videoPlayer.source = VideoSource.VideoClip;
            _videoPlayer.audioOutputMode = VideoAudioOutputMode.None;
            // Scales the video to fit the height of the target.
            _videoPlayer.aspectRatio = VideoAspectRatio.FitVertically;
            _videoPlayer.EnableAudioTrack(0, false);
            _videoPlayer.SetTargetAudioSource(0, _audioSource);
            _videoPlayer.isLooping = true;
            _videoPlayer.clip = _videoToPlay;
            // Preparation runs in the background, and the loop below polls it.
            _videoPlayer.Prepare();
            
            // Waits frame by frame until the player is prepared before reading the texture.
            while (!_videoPlayer.isPrepared)
            {
                yield return null;
            }

            // The texture is read only after preparation, so the RawImage gets the player's output
            // texture.
            _image.texture = _videoPlayer.texture;
            // Sets the image size to the texture's pixel size.
            _image.SetNativeSize();
                    
            _videoPlayer.Play();
            // Looping keeps isPlaying true, so this loop ends only when playback is stopped or
            // paused.
            while (_videoPlayer.isPlaying)
            {
                yield return null;
            }
        }

    }
}

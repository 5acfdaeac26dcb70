/*
 * Keeps a playlist of playback items and at most one current playback item and one current
 * recording item, and switches between them: playing stops the recording, and starting a recording
 * pauses playback. Items are created through the platform factory methods, owned by the manager
 * once added, and disposed when removed or cleared. A recording item is disposed when it stops or
 * is cancelled, and is then handed back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SylaLia.Plugin.AudioManager
{
    public class AudioManager : IAudioManager
    {
        private IAudioPlaybackItem currentPlaybackItem;
        private IAudioRecordingItem currentRecordingItem;

        private List<IAudioPlaybackItem> Playlist { get; }
        private readonly object syncObject = new object();

        public AudioManager()
        {
            Playlist = new List<IAudioPlaybackItem>();
        }

        public void ClearPlaylist()
        {
            // Stop runs first so the current item is cleared before every item is disposed.
            Stop();
            foreach (var audioPlaybackItem in Playlist)
            {
                audioPlaybackItem.Dispose();
            }

            Playlist.Clear();
        }

        /// <summary>
        /// All paths are prepared concurrently, and the result keeps the order of paths. If any
        /// preparation fails, the awaited WhenAll throws and nothing is added.
        /// </summary>
        public async Task<IEnumerable<IAudioPlaybackItem>> ReplacePlaylist(IEnumerable<string> paths)
        {
            ClearPlaylist();
            var audioItems = await Task.WhenAll(paths.Select(AudioPlaybackItem.CreateFromPathAsync));
            Playlist.AddRange(audioItems);
            return audioItems;
        }

        public async Task<IAudioPlaybackItem> AddAudio(string path)
        {
            var item = await AudioPlaybackItem.CreateFromPathAsync(path);
            lock (syncObject)
            {
                Playlist.Add(item);
            }

            return item;
        }

        public void RemoveAudio(IAudioPlaybackItem item)
        {
            if (item == null)
            {
                return;
            }

            lock (syncObject)
            {
                Playlist.Remove(item);
            }

            // Forgets the item as current so later Pause or Stop calls don't reach a disposed
            // item.
            if (ReferenceEquals(item, currentPlaybackItem))
            {
                currentPlaybackItem = null;
            }

            item.Dispose();
        }

        public void Play(IAudioPlaybackItem item)
        {
            if (item == null)
            {
                throw new NullReferenceException("item to play must not be null");
            }

            if (!Playlist.Contains(item))
            {
                throw new InvalidProgramException("item to play must to be in playlist");
            }

            // Switching to another item stops the previous one; playing the current item again
            // just resumes it.
            if (!ReferenceEquals(currentPlaybackItem, item))
            {
                currentPlaybackItem?.Stop();
                currentPlaybackItem = item;
            }

            StopRecording();

            currentPlaybackItem.Play();
        }


        public void Pause()
        {
            currentPlaybackItem?.Pause();
        }

        public void Stop()
        {
            currentPlaybackItem?.Stop();
            currentPlaybackItem = null;
        }


        public async Task<IAudioRecordingItem> CreateRecording(string path, string filenameTemplate)
        {
            return await AudioRecordingItem.CreateFromOutputPathAsync(path, filenameTemplate, true);
        }

        public void StartRecording(IAudioRecordingItem recordingItem)
        {
            if (recordingItem == null)
            {
                throw new NullReferenceException("item to record must not be null");
            }

            // Any earlier recording is finished and kept. Playback is then paused rather than
            // stopped, so it stays current and can be resumed.
            StopRecording();
            Pause();
            currentRecordingItem = recordingItem;
            currentRecordingItem.Record();
        }

        /// <summary>
        /// Returns the finished, already disposed item, or null when there was none. If it was
        /// recording, Stop(false) leaves it Recorded, so disposal keeps the file and its Result can
        /// still be read.
        /// </summary>
        public IAudioRecordingItem StopRecording()
        {
            currentRecordingItem?.Stop(false);
            var result = currentRecordingItem;
            currentRecordingItem?.Dispose();
            currentRecordingItem = null;
            return result;
        }


        /// <summary>
        /// The file is deleted either by Stop(true) or by disposal of an item that never reached
        /// Recorded, so the returned item's Result throws.
        /// </summary>
        public IAudioRecordingItem CancelRecording()
        {
            currentRecordingItem?.Stop(true);
            var result = currentRecordingItem;
            currentRecordingItem?.Dispose();
            currentRecordingItem = null;
            return result;
        }
    }
}

using System;
using DarkTonic.MasterAudio;
using UnityEngine;
using System.Linq;

/// <summary>
/// Wrappers that trigger or queue a playlist clip by name or index. The timed trigger overloads
/// then seek the controller's active audio source to startTime, given in seconds; the timed queue
/// overloads give the queued clip that start time.
/// </summary>
public static class MasterAudioExtensions 
{
    // api copied from master audio and modified to start at a specific time

    /// <summary>
    /// This method allows you to play a playlist clip, which is in the current track listing for a specific Playlist Controller
    /// </summary>
    /// <param name="playlistControllerName">The Game Object name for the Playlist Controller you want to use.</param>
    /// <param name="clipName">Name of the Clip you want to play in the Playlist (*must* be in the current listing).</param>
    /// <param name="startTime"></param>
    /// <returns>Result of queueing of the Playlist Clip. You can examine why this did not queue up a track with this return value.</returns>
    public static bool TriggerPlaylistClip(string playlistControllerName, string clipName, float startTime)
    {
        var controller = PlaylistController.InstanceByName(playlistControllerName);

        var clips = controller.CurrentPlaylist.MusicSettings;
        for (int i = 0; i < clips.Count; i++)
        {
            // Only clips in the controller's current playlist are matched, by clip name, and the
            // first match wins. If nothing matches, nothing is triggered and false is returned.
            if (clips[i].clip.name == clipName)
            {
                var playSuccess = MasterAudio.TriggerPlaylistClip(playlistControllerName, clipName);

                // Seconds are converted to samples as frequency × startTime, truncated. For
                // example, 44100 Hz × 2.5 s = 110250. The seek runs after the trigger call and
                // applies to whichever source is active at that point.
                controller.ActiveAudioSource.timeSamples = (int) (clips[i].clip.frequency*startTime);

                return playSuccess;
            }
        }

        return false;
    }

    /// <summary>
    /// This method allows you to play a playlist clip, which is in the current track listing
    /// </summary>
    /// <param name="clipName">Name of the Clip you want to play in the Playlist (*must* be in the current listing).</param>
    /// <param name="startTime"></param>
    /// <returns>Result of queueing of the Playlist Clip. You can examine why this did not queue up a track with this return value.</returns>
    public static bool TriggerPlaylistClip(string clipName, float startTime)
    {
        // Overloads without a controller name use MasterAudio.OnlyPlaylistController.
        PlaylistController controller = MasterAudio.OnlyPlaylistController;
        var clips = controller.CurrentPlaylist.MusicSettings;
        for (int i = 0; i < clips.Count; i++)
        {
            if (clips[i].clip.name == clipName)
            {
                var playSuccess = MasterAudio.TriggerPlaylistClip(clipName);

                controller.ActiveAudioSource.timeSamples = (int) (clips[i].clip.frequency*startTime);

                return playSuccess;
            }
        }
        return false;
    }

    /// <summary>
    /// This method allows you to play a playlist clip, which is in the current track listing for a specific Playlist Controller
    /// </summary>
    /// <param name="playlistControllerName">The Game Object name for the Playlist Controller you want to use.</param>
    /// <param name="clipName">Name of the Clip you want to play in the Playlist (*must* be in the current listing).</param>
    /// <param name="startTime"></param>
    public static void QueuePlaylistClip(string playlistControllerName, string clipName, float startTime)
    {
        var controller = PlaylistController.InstanceByName(playlistControllerName);

        var clips = controller.CurrentPlaylist.MusicSettings;
        for (int i = 0; i < clips.Count; i++)
        {
            if (clips[i].clip.name == clipName)
            {
                // The queued clip starts at its own start time when its turn comes.
                clips[i].customStartTime = startTime;
                MasterAudio.QueuePlaylistClip(playlistControllerName, clipName);
                break;
            }
        }
    }

    /// <summary>
    /// This method allows you to play a playlist clip, which is in the current track listing
    /// </summary>
    /// <param name="clipName">Name of the Clip you want to play in the Playlist (*must* be in the current listing).</param>
    /// <param name="startTime"></param>
    public static void QueuePlaylistClip(string clipName, float startTime)
    {
        var controller = MasterAudio.OnlyPlaylistController;
        var clips = controller.CurrentPlaylist.MusicSettings;

        for (int i = 0; i < clips.Count; i++)
        {
            if (clips[i].clip.name == clipName)
            {
                clips[i].customStartTime = startTime;
                MasterAudio.QueuePlaylistClip(clipName);
                break;
            }
        }
    }
    
    /// <summary>
    /// Queues by position in the current playlist with no start time. An index not below the clip
    /// count does nothing.
    /// </summary>
    public static void QueuePlaylistClip(string playlistControllerName, int clipIndex)
    {
        var controller = PlaylistController.InstanceByName(playlistControllerName);
        if (controller.CurrentPlaylist.MusicSettings.Count > clipIndex)
        {
            MasterAudio.QueuePlaylistClip(playlistControllerName, controller.CurrentPlaylist.MusicSettings[clipIndex].clip.name);
        }
    }

    /// <summary>
    /// This method allows you to play a playlist clip, which is in the current track listing
    /// </summary>
    /// <param name="clipIndex">Index of the clip you want to play in the Playlist.</param>
    public static void QueuePlaylistClip(int clipIndex)
    {
        var playlistController = MasterAudio.OnlyPlaylistController;
        if (playlistController.CurrentPlaylist.MusicSettings.Count > clipIndex)
        {
            // The controller's GameObject name serves as the playlist controller name.
            MasterAudio.QueuePlaylistClip(playlistController.name, playlistController.CurrentPlaylist.MusicSettings[clipIndex].clip.name);
        }
    }
}

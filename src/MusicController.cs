/*
 * Serializable music entries (clip index, start time, looping, crossfade, playlist) stored as an
 * inspector-set array on a component.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

[System.Serializable]
public class MusicItem {
    public int clipIndex = 0;
    public float startTime = 0f;
    public bool looping = false;
    public float crossFadeTime = 0f;
    public string playlistName = string.Empty;
}

public class PlayMasterAudioClip : MonoBehaviour
{
    public MusicItem[] tracks;
}

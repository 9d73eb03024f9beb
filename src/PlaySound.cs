/*
 * Plays clips from named groups through one AudioSource using PlayOneShot, so clips can overlap.
 * Groups are searched in list order, and the first suitable group with a matching name is used.
 * Start takes the assigned source, else the legacy audio shortcut, else creates a new AudioSource
 * on a child object. PlaySequence steps through a group with a single cursor shared by all groups.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[System.Serializable]
public class AudioClipGroup {
	public string groupName;
    public List<AudioClip> clips = new List<AudioClip>();
}


public class PlaySound : MonoBehaviour {

    public List<AudioClipGroup> audioClips = new List<AudioClipGroup>();
    public AudioSource audioSource;


    private int playIndex = 0;

    protected virtual void Start()
    {
        if (audioSource == null)
        {
            audioSource = audio;
        }

        if (audioSource == null)
        {
            // Setting parent keeps the new object's world position, so it stays at the world
            // origin, not at this object.
            audioSource = (new GameObject("audioSourceGo")).AddComponent<AudioSource>(); 
            audioSource.transform.parent = transform;
        }
    }

    public virtual void Play(string groupName, string audioClipName, float volume = 1)
    {
        foreach (AudioClipGroup audioClipGroup in audioClips)
        {
            if (audioClipGroup.groupName == groupName)
            {
                // If this group lacks the clip, the search moves on to later groups with the same
                // name. It returns silently when none has the clip.
                foreach (AudioClip audioClip in audioClipGroup.clips)
                {
                    if (audioClip.name == audioClipName)
                    {
                        Play(audioClip, volume);
                        return;
                    }
                }  
            }
        }
    }

    public virtual void Play(string groupName, int audioClipIndex, float volume = 1)
    {
        foreach (AudioClipGroup audioClipGroup in audioClips)
        {
            // This picks the first same-named group that has enough clips for the index; an
            // out-of-range index plays nothing.
            if (audioClipGroup.groupName == groupName && audioClipGroup.clips.Count > audioClipIndex)
            {
                Play(audioClipGroup.clips[audioClipIndex], volume);
                return;
            }
        }    
    }

    public virtual void PlayRandom(string groupName, float volume = 1)
    {
        foreach (AudioClipGroup audioClipGroup in audioClips)
        {
        	if (audioClipGroup.groupName == groupName)
        	{
	        	// The group needs at least one clip. With none, Range(0,0) returns 0 and indexing
	        	// the empty list throws.
	        	Play(audioClipGroup.clips[UnityEngine.Random.Range(0,audioClipGroup.clips.Count)], volume); 
	        	return;
	        }
        }
    }
    public virtual void PlayRandomPitch(string groupName, float volume = 1)
    {
        foreach (AudioClipGroup audioClipGroup in audioClips)
        {
            if (audioClipGroup.groupName == groupName)
            {
                // The pitch is not restored, so every later clip on this source keeps this random
                // value between 1.0 and 3.0.
                audioSource.pitch = UnityEngine.Random.Range(1.0f, 3.0f);
                Play(audioClipGroup.clips[UnityEngine.Random.Range(0, audioClipGroup.clips.Count)], volume);
                return;
            }
        }
    }

    public virtual void PlaySequence(string groupName, bool playInReverse = false, float volume = 1)
    {
        foreach (AudioClipGroup audioClipGroup in audioClips)
        {
            if (audioClipGroup.groupName == groupName)
            {
                // playIndex is shared by all groups, so an index left over from a longer group is
                // wrapped back to 0 for a shorter one.
                if (playIndex >= audioClipGroup.clips.Count)
                {
                    playIndex = 0;
                }
                Play(audioClipGroup.clips[playIndex], volume);

                // Going forwards through three clips plays 0, 1, 2, 0. In reverse, starting from
                // 0, it plays 0, 2, 1, 0, because the index wraps to the last clip.
                if (playInReverse)
                {
                    if (playIndex <= 0)
                    {
                        playIndex = audioClipGroup.clips.Count - 1;
                    }

                    else
                    {
                        playIndex--;
                    }

                }

                else
                {
                    if (playIndex >= audioClipGroup.clips.Count - 1)
                    {
                        playIndex = 0;
                    }

                    else
                    {
                        playIndex++;
                    }
                }

                return;
            }
        }
    }

    public virtual void Play(AudioClip audioClip, float volume = 1)
    {
        audioSource.PlayOneShot(audioClip, volume);
    }

    public virtual bool IsPlaying()
    {
        return audioSource.isPlaying;
    }
}

/*
 * Holds one assignable audio clip and a dictionary of audio sources keyed by name.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioHandler : MonoBehaviour {
    public AudioClip audioClip;
    public Dictionary<string,AudioSource> audioBank = new Dictionary<string,AudioSource>();

	// Use this for initialization
	void Start () {
	
	}
	
	public void Play (string name = null) {
	}
}

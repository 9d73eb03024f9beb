// Stand-in for WWWTextureLoader (Android Native plug-in): a picture download; with no picture server here, each load gives a blank texture on the next frame.
using System;
using UnityEngine;
using UnityEngine.StandIn;

public class WWWTextureLoader : MonoBehaviour
{
	public event Action<Texture2D> OnLoad;

	public static WWWTextureLoader Create()
	{
		return new GameObject("WWWTextureLoader").AddComponent<WWWTextureLoader>();
	}

	public void LoadTexture(string url)
	{
		ServiceQueue.Later(() =>
		{
			if (OnLoad != null)
				OnLoad(BlankTexture.Make(url));
		});
	}
}

// Stand-in for the Facebook data classes of the Android Native plug-in (FB_APIResult, FBScore, FacebookUserInfo, FacebookProfileImageSize): a request's outcome, a score row and a user, whose profile pictures load as blank textures.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

public enum FacebookProfileImageSize
{
	square,
	small,
	normal,
	large
}

public class FB_APIResult
{
	readonly bool succeeded;
	readonly string response;

	internal FB_APIResult(bool succeeded, string response)
	{
		this.succeeded = succeeded;
		this.response = response;
	}

	public bool IsSucceeded
	{
		get { return succeeded; }
	}

	/// <summary>The answer's text (the plug-in spells it so).</summary>
	public string responce
	{
		get { return response; }
	}
}

/// <summary>One row of the app's scores.</summary>
public class FBScore
{
	public string UserId;
	public string UserName;
	public int value;

	public event Action<FBScore> OnProfileImageLoaded;

	readonly Dictionary<FacebookProfileImageSize, Texture2D> images = new Dictionary<FacebookProfileImageSize, Texture2D>();

	public Texture2D GetProfileImage(FacebookProfileImageSize size)
	{
		Texture2D image;
		return images.TryGetValue(size, out image) ? image : null;
	}

	/// <summary>There is no picture to fetch here: the loaded event comes on the next frame with a blank texture.</summary>
	public void LoadProfileImage(FacebookProfileImageSize size)
	{
		ServiceQueue.Later(() =>
		{
			if (!images.ContainsKey(size))
				images[size] = BlankTexture.Make("profile " + UserId + " " + size);
			if (OnProfileImageLoaded != null)
				OnProfileImageLoaded(this);
		});
	}
}

public class FacebookUserInfo
{
	public string id;
	public string email;

	public event Action<FacebookUserInfo> OnProfileImageLoaded;

	/// <summary>As FBScore: there is no picture to fetch, the loaded event comes on the next frame.</summary>
	public void LoadProfileImage(FacebookProfileImageSize size)
	{
		ServiceQueue.Later(() =>
		{
			if (OnProfileImageLoaded != null)
				OnProfileImageLoaded(this);
		});
	}
}

namespace UnityEngine.StandIn
{
	/// <summary>A blank (clear) texture where the real service would have sent a picture, as big as the
	/// square profile picture that the game cuts its 50x50 sprites from.</summary>
	internal static class BlankTexture
	{
		internal static Texture2D Make(string name)
		{
			Texture2D texture = new Texture2D(50, 50);
			texture.name = name;
			return texture;
		}
	}
}

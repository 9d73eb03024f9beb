/*
 * Holds one Facebook user's id, name, email and score, and downloads that user's profile picture
 * in a given size, caching one texture per size. LoadProfileImage builds the Graph picture URL,
 * attaches the handler for the requested size to a WWWTextureLoader created on first use and
 * shared by all sizes, and starts the download. Each handler stores the texture if it is non-null
 * and not yet cached, then raises OnProfileImageLoaded. A size that is already cached raises the
 * event immediately without downloading. FBManager fills the fields from score data and listens
 * for the event.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBUser
{
	public string userId;
	public string userName;
	public string userEmail;
	public int userScore;

	public event System.Action<FBUser> OnProfileImageLoaded;

	WWWTextureLoader loader;

    /// <summary>
    /// At most one texture per size; entries are only added, never replaced.
    /// </summary>
    private Dictionary<FacebookProfileImageSize, Texture2D> profileImages = new Dictionary<FacebookProfileImageSize, Texture2D>();

	public string GetProfileUrl(FacebookProfileImageSize size)
	{
		// The enum value's name becomes the type, e.g. userId "123" with square gives
		// ".../123/picture?type=square".
		return string.Format("https://graph.facebook.com/{0}/picture?type={1}",this.userId,size);
	}

	/// <summary>
	/// Returns null until that size has loaded successfully.
	/// </summary>
	public Texture2D GetProfileImage(FacebookProfileImageSize size)
	{
        if(profileImages.ContainsKey(size))
        {
            return profileImages[size];
        }

        return null;
	}

	public void LoadProfileImage (FacebookProfileImageSize size)
	{
        // For a cached size the event is raised synchronously, before this method returns.
        if(profileImages.ContainsKey(size))
        {
            Debug.LogWarning("Profile image already loaded, size: "+size);
            if (OnProfileImageLoaded != null)
            {
                OnProfileImageLoaded(this);
            }
            return;
        }

		// One loader per user, created on first use and reused for every size.
		if(loader == null)
		{
			loader = WWWTextureLoader.Create();
		}

        switch(size)
        {
            case FacebookProfileImageSize.large:
                loader.OnLoad += OnLargeImageLoaded;
                break;
            case FacebookProfileImageSize.normal:
                loader.OnLoad += OnNormalImageLoaded;
                break;
            case FacebookProfileImageSize.small:
                loader.OnLoad += OnSmallImageLoaded;
                break;
            case FacebookProfileImageSize.square:
                loader.OnLoad += OnSquareImageLoaded;
                break;
        }

        Debug.Log("LOAD IMAGE URL: "+ GetProfileUrl(size));
		loader.LoadTexture(GetProfileUrl(size));
	}

    private void OnSquareImageLoaded(Texture2D image)
    {
        // A null texture is not cached but the event still fires, so listeners must expect
        // GetProfileImage to return null afterwards.
        if (image != null && !profileImages.ContainsKey(FacebookProfileImageSize.square))
        {
			profileImages.Add(FacebookProfileImageSize.square, image);
        }

        if (OnProfileImageLoaded != null)
        {
            OnProfileImageLoaded(this);
        }
    }

	private void OnLargeImageLoaded (Texture2D image)
	{
        if (image != null && !profileImages.ContainsKey(FacebookProfileImageSize.large))
        {
			profileImages.Add(FacebookProfileImageSize.large, image);
        }

        if (OnProfileImageLoaded != null)
        {
            OnProfileImageLoaded(this);
        }
	}

    private void OnNormalImageLoaded(Texture2D image)
    {
        if (image != null && !profileImages.ContainsKey(FacebookProfileImageSize.normal))
        {
			profileImages.Add(FacebookProfileImageSize.normal, image);
        }

        if (OnProfileImageLoaded != null)
        {
            OnProfileImageLoaded(this);
        }
    }

    private void OnSmallImageLoaded(Texture2D image)
    {
        if (image != null && !profileImages.ContainsKey(FacebookProfileImageSize.small))
        {
            profileImages.Add(FacebookProfileImageSize.small, image);
        }

        if (OnProfileImageLoaded != null)
        {
            OnProfileImageLoaded(this);
        }
    }

	void OnDestroy()
	{
		if (loader != null)
		{
			GameObject.Destroy(loader);
		}
	}
}

/*
 * Base for store entries. Init(int) stores the id and then calls the overridable Init(), which
 * succeeds here. SetItemImage picks the first sprite whose name matches and leaves the image
 * unchanged when no sprite matches.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStoreItem : MonoBehaviour
{
	public int itemId;
	
	public Button button;
	public Image image;
	public Sprite[] imageSprites;
	
	public GameObject specialBanner;
	public Text specialBannerText;
	
	public virtual bool Init(int id)
	{
		itemId = id;
		return Init();
	}
	
	public virtual bool Init()
	{
		// Base implementation
		return true;
	}
	
	protected virtual void SetItemImage(string spriteName)
	{
		if (image == null)
		{
			return;
		}
		
		foreach (Sprite sprite in imageSprites)
		{
			if (sprite.name == spriteName)
			{
				image.sprite = sprite;
				break;
			}
		}
	}
}

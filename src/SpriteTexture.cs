/*
 * Shows a sprite's region of its texture on the renderer's shared material by setting texture,
 * scale and offset as fractions of the full texture size.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class SpriteTexture : MonoBehaviour {

	public Sprite sprite;
	
	public void Awake () {
		Apply();
	}
	
	public void Apply () {
		renderer.sharedMaterial.mainTexture = sprite.texture;
		
		renderer.sharedMaterial.mainTextureScale = new Vector2(sprite.textureRect.width/sprite.texture.width, sprite.textureRect.height/sprite.texture.height);
		renderer.sharedMaterial.mainTextureOffset = new Vector2(sprite.textureRect.x/sprite.texture.width, sprite.textureRect.y/sprite.texture.height);
	}
}

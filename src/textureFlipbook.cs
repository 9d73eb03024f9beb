using UnityEngine;

/// <summary>
/// Steps a texture offset across a grid sheet of frames, laid out from the tiling values.
/// </summary>
public class TextureFlipbook : MonoBehaviour
{
	public enum FlipbookMode {
		Once,
		Loop,
		PingPong
	}
	
	public FlipbookMode mode;
	public string texturePropertyName = "_MainTex";
	public Renderer theRenderer;//assignable from inspector
	public int materialIndex;
	public float fps = 30f;
	
	private int frameCount;
	private float interval;
	private float elapsed;
	private Vector2 uvOffset;
	private int counter, increment = 1;
	private Vector2 currentFrame;
	private int columns, rows;
	private Vector2 texScale;

	private void Start () {
		if(theRenderer == null)  {
			theRenderer = renderer;
		}
		//get tex scale of each frame
		texScale = theRenderer.materials[materialIndex].GetTextureScale(texturePropertyName);
		// Tiling of 0.25 by 0.5 gives 4 columns and 2 rows, so 8 frames.
		columns = (int)(1f / texScale.x);//amount of frames if the tiling value is made a whole number is the same as number of columns
		rows = (int)(1f / texScale.y);//amount of frames if the tiling value is made a whole number is the same as number of rows
		//each flipbook has to be perfectly uniform for this to work.
		frameCount = columns * rows;//full count of textures
		// A zero fps makes the interval infinite and the sheet never moves.
		interval = 1f / fps;//how fast the animation loops
	}
	
	private void Update () {
		// Once mode parks the counter at -1 for good.
		if(counter == -1)//play once mode is terminated
			return;
		
		if(elapsed >= interval) {//only updates at an interval for optimization
			counter += increment;
			if(counter >= frameCount) {
				if(mode == FlipbookMode.Once) {
					increment = 1;
					counter = -1;
					return;//keep the last frame already shown
				}
				else if(mode == FlipbookMode.Loop) {
					increment = 1;
					counter = 0;
				}
				else if(mode == FlipbookMode.PingPong) {
					increment = -1;
					// Ping-pong turns back at the second-to-last frame so the last frame is not
					// shown twice.
					counter = frameCount - 2;
				}
			}
			else if(counter < 0) {//determines when the next increment will be applied
				increment = 1;
				// Going down, it turns at frame 0 and moves on to frame 1.
				counter = 1;
			}
			// Frames run along a row first, e.g. frame 5 with 4 columns is column 1, row 1.
			currentFrame = new Vector2(counter % columns, counter / columns);
			uvOffset = Vector2.Scale(currentFrame, texScale);
			
			theRenderer.materials[materialIndex].SetTextureOffset(texturePropertyName, uvOffset);
			elapsed = 0f;
		}
		else {
			elapsed += Time.deltaTime;
		}
	}
}

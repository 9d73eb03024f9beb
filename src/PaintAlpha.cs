/*
 * Adds a brush's alpha into a blend texture over a square found by casting two rays forward onto a
 * mesh. Start caches the texture, and Paint needs it. Paint turns the two hit UV coordinates into
 * pixel positions and sizes a square from their spread. It then adds brush alpha to each pixel,
 * clamped to 1, and uploads the result.
 */
using UnityEngine;

public class PaintAlpha : MonoBehaviour {
    private Texture2D texture;
    public Texture2D brush;

	// Use this for initialization
	void Start () {
        // Paint writes to this cached texture, read from this object's material slot _BlendTex,
        // not to the material of the mesh the rays hit.
        texture = (Texture2D)renderer.material.GetTexture("_BlendTex");        
	}

    public void Paint(Vector3 minRayOrigin, Vector3 maxRayOrigin) {
        if (Debug.isDebugBuild)
            Debug.Log(minRayOrigin.ToString() + " | " + maxRayOrigin.ToString());

        RaycastHit minTexCoord;
        // Each ray runs along +Z for at most 2 units; if either ray misses, the texture is left
        // unchanged.
        if (!Physics.Raycast(minRayOrigin, Vector3.forward, out minTexCoord, 2f))
            return;
        RaycastHit maxTexCoord;
        if (!Physics.Raycast(maxRayOrigin, Vector3.forward, out maxTexCoord, 2f))
            return;

        Renderer renderer = minTexCoord.collider.renderer;
        MeshCollider meshCollider = (MeshCollider)minTexCoord.collider;

        if (renderer == null || renderer.sharedMaterial == null || renderer.sharedMaterial.mainTexture == null || meshCollider == null)
            return;

        Vector2 min = minTexCoord.textureCoord;
        Vector2 max = maxTexCoord.textureCoord;

        // values between 0,1, need to get to actual texture size.
        min.x *= texture.width;
        min.y *= texture.height;
        max.x *= texture.width;
        max.y *= texture.height;

        // will draw a square, so calculate an area of the offset due to angle.
        int dxAbs = Mathf.Abs((int)(max.x - min.x));
        int dyAbs = Mathf.Abs((int)(max.y - min.y));
        int maxD = dxAbs;
        if (dyAbs > dxAbs)
            maxD = dyAbs;

        // Example: hits 10 pixels apart in x and 4 in y give maxD 10, then 40, so the square
        // starts 40 pixels below and left of min and, after doubling, is 80 pixels wide.
        maxD *= 4;

        Vector2 pos = new Vector2(min.x-maxD,min.y-maxD);
        maxD *= 2;

        if (Debug.isDebugBuild)
            Debug.Log("painting stars - " + pos.ToString() + " | " + maxD.ToString());

        // GetPixels returns the block row by row from its bottom-left corner, which is the order
        // index walks below and the order SetPixels writes back.
        Color[] c = texture.GetPixels((int)pos.x, (int)pos.y, maxD, maxD);
        Color[] b = brush.GetPixels();
        // Brush pixels per square pixel along each axis: a 64-pixel brush over an 80-pixel square
        // steps 0.8 brush pixels per column.
        float texWidth = (float)(brush.width) / (float)maxD;
        float texHeight = (float)(brush.height) / (float)maxD;

        if (Debug.isDebugBuild)
            Debug.Log(texWidth.ToString() + " - " + texHeight.ToString());

        int index = 0;
        float colW = 0;
        int tempX = 0;
        for (int i = 0; i < maxD; i++) {
            for (int j = 0; j < maxD; j++) {
                tempX = Mathf.FloorToInt(colW);
                c[index].a = Mathf.Clamp01(c[index].a + b[tempX].a);
                index++;
                colW += texWidth;
            }
            // At the end of each row, colW jumps to the start of brush row floor(i*texHeight) in
            // the flattened brush array; the inner loop then advances it by texWidth per column.
            colW = Mathf.Floor(i * texHeight) * brush.width;
        }
        
        texture.SetPixels((int)pos.x, (int)pos.y, maxD, maxD, c);
        // Apply uploads the changed pixels to the GPU; without it the painted alpha stays in CPU
        // memory only.
        texture.Apply();
    }
}

/*
 * Static helpers for a Unity project: an easing function that maps a 0 to 1 progress value through
 * one of several curves, extension methods that rotate a Vector3 in place about one axis, screen
 * and camera captures into textures with bilinear rescaling, quad mesh building, string truncation
 * and an animator parameter reset. The class holds no state except the public digit table, and
 * each method stands alone, except that ScreenCapture resizes through ScaleTexture and CreateQuad
 * gets its mesh from BuildQuad.
 */
using System;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Any easeType not matched below falls through and returns t unchanged, the same as Linear.
    /// </summary>
    public static float Ease(float t, EaseType easeType)
    {
        if (easeType == EaseType.Linear)
        {
            return t;
        }
        else if (easeType == EaseType.In)
        {
            // Mathf.Lerp clamps its third argument to 0..1, so this returns 1 - cos(t·π/2),
            // starting slowly and ending at full speed; t = 0.5 gives about 0.29.
            return Mathf.Lerp(0, 1, 1 - Mathf.Cos((t * Mathf.PI) * 0.5f));
        }
        else if (easeType == EaseType.Out)
        {
            return Mathf.Lerp(0, 1, Mathf.Sin((t * Mathf.PI) * 0.5f));
        }
        else if (easeType == EaseType.InOut)
        {
            return Mathf.SmoothStep(0, 1, t);
        }
        else if (easeType == EaseType.OutInQuad)
        {
            // OutIn 
            t *= 2;

            // The first half of t is squared and the second half mirrored, so t = 0.25 gives
            // 0.125, t = 0.5 gives 0.5 and t = 0.75 gives 0.875.
            if (t < 1)
            {
                return (t * t) * 0.5f;
            }
            else
            {
                t -= 1;
                return (t * (2f - t)) * 0.5f + 0.5f;
            }
        }
        else if (easeType == EaseType.OutInCubic)
        {
            // Remapping t to -1..1 makes (t³+1)/2 pass through 0, 0.5 and 1 at t = 0, 0.5 and 1,
            // changing fastest at the ends and flattening in the middle; the odd-power cases below
            // follow the same shape.
            t = 2 * t - 1;
            return (t * t * t + 1) * 0.5f;
        }
        else if (easeType == EaseType.OutInQuart)
        {
            // With an even power this returns 0 at t = 0 and t = 1 and reaches 1 at t = 0.5; the
            // Hex and Octo cases behave the same way.
            t = 2 * t - 1;
            return -(t * t * t * t) + 1;
        }
        else if (easeType == EaseType.OutInQuint)
        {
            t = 2 * t - 1;
            return (t * t * t * t * t + 1) * 0.5f;
        }
        else if (easeType == EaseType.OutInHex)
        {
            t = 2 * t - 1;
            return -(t * t * t * t * t * t) + 1;
        }
        else if (easeType == EaseType.OutInHept)
        {
            t = 2 * t - 1;
            return (t * t * t * t * t * t * t + 1) * 0.5f;
        }
        else if (easeType == EaseType.OutInOcto)
        {
            t = 2 * t - 1;
            return -(t * t * t * t * t * t * t * t) + 1;
        }
        else if (easeType == EaseType.Peak)
        {
            // This is a parabola on -1..1, for example t = 0.25 gives x = -0.5 and y = 0.75.
            var x = 2 * t - 1;
            var y = 1 - x * x;

            return y;
        }

        return t;
    }

    /// <summary>
    /// Rotates in X-axis.
    /// </summary>
    /// <param name="angle">angle in radian.</param>
    public static void RotateX(ref this Vector3 v, float angle)
    {
        var s = Mathf.Sin(angle);
        var c = Mathf.Cos(angle);

        // The old components are copied first because each new value needs both old ones; RotateZ
        // of (1,0,0) by π/2 gives (0,1,0).
        var y = v.y;
        var z = v.z;

        v.y = c * y - s * z;
        v.z = c * z + s * y;
    }

    /// <summary>
    /// Rotates in Y-axis.
    /// </summary>
    /// <param name="angle">angle in radian.</param>
    public static void RotateY(ref this Vector3 v, float angle)
    {
        var s = Mathf.Sin(angle);
        var c = Mathf.Cos(angle);

        var x = v.x;
        var z = v.z;

        // RotateY of (1,0,0) by π/2 gives x = 0 and z = -1.
        v.x = c * x + s * z;
        v.z = c * z - s * x;
    }

    /// <summary>
    /// Rotates in Z-axis.
    /// </summary>
    /// <param name="angle">angle in radian.</param>
    public static void RotateZ(ref this Vector3 v, float angle)
    {
        var s = Mathf.Sin(angle);
        var c = Mathf.Cos(angle);

        var x = v.x;
        var y = v.y;

        v.x = c * x - s * y;
        v.y = c * y + s * x;
    }

    public static Camera CreateUICamera()
    {
        var camera = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UICamera"));

        // The result is null if the instance is null, and also if it has no Camera component.
        if (camera != null)
        {
            return camera.GetComponent<Camera>();
        }

        return null;
    }

    public static void ScreenCapture(string filename)
    {
        Texture2D screen = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        // ReadPixels copies from the render target that is active when it is called, so the frame
        // must already be drawn.
        screen.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screen.Apply();

        //Resize to 16:9 aspect ratio
        Texture2D screenCut = Utils.ScaleTexture(screen, 1024, 576);

        // The image is always 1024×576 whatever the screen's aspect, and WriteAllBytes replaces
        // any existing file.
        var bytes = screenCut.EncodeToPNG();
        System.IO.File.WriteAllBytes(filename, bytes);
    }

    public static Texture2D ScaleTexture(Texture2D source, int targetWidth, int targetHeight)
    {
        Texture2D result = new Texture2D(targetWidth, targetHeight, source.format, true);
        Color[] rpixels = result.GetPixels(0);
        // incX works out to 1/targetWidth, so column px % targetWidth becomes a 0..1 UV; at width
        // 1024, px = 1025 gives column 1, row 1 and u = 1/1024.
        float incX = (1.0f / (float)source.width) * ((float)source.width / targetWidth);
        float incY = (1.0f / (float)source.height) * ((float)source.height / targetHeight);
        for (int px = 0; px < rpixels.Length; px++)
        {
            rpixels[px] = source.GetPixelBilinear(incX * ((float)px % targetWidth), incY * ((float)Mathf.Floor(px / targetWidth)));
        }
        result.SetPixels(rpixels, 0);
        result.Apply();
        return result;
    }

    /// <summary>
    /// Captures the screen by rendering from a given camera into a texture.
    /// </summary>
    /// <param name="cam">Camera to Render from.</param>
    /// <returns>Texture2D</returns>
    public static Texture2D CaptureScreen(Camera cam, float scale = 1)
    {
        // Sizes are ScreenSpace dimensions times scale, truncated, so a width of 1920 at scale 0.5
        // gives 960.
        int width = (int)(ScreenSpace.width * scale);
        int height = (int)(ScreenSpace.height * scale);

        var rt = new RenderTexture(width, height, 24);
        var image = new Texture2D(width, height, TextureFormat.RGB24, false);

        cam.targetTexture = rt;
        cam.Render();

        RenderTexture.active = rt;
        image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        image.Apply();

        // Resetting targetTexture and active returns rendering to the screen before the temporary
        // texture is destroyed.
        cam.targetTexture = null;
        RenderTexture.active = null;
        UnityEngine.Object.Destroy(rt);

        return image;
    }

    /// <summary>
    /// Captures the screen by rendering from the given cameras into a texture.
    /// </summary>
    /// <param name="cams">Cameras to Render from.</param>
    /// <returns>Texture2D</returns>
    public static Texture2D CaptureScreen(Camera[] cams, float scale = 1)
    {
        int width = (int)(ScreenSpace.width * scale);
        int height = (int)(ScreenSpace.height * scale);

        var rt = new RenderTexture(width, height, 24);
        var image = new Texture2D(width, height, TextureFormat.RGB24, false);

        // Each camera renders into the same texture in array order, so later cameras draw over
        // earlier ones as their clear flags allow.
        foreach (var cam in cams)
        {
            cam.targetTexture = rt;
            cam.Render();

            cam.targetTexture = null;
        }

        RenderTexture.active = rt;
        image.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        image.Apply();

        RenderTexture.active = null;
        UnityEngine.Object.Destroy(rt);

        return image;
    }

    public static GameObject CreateQuad(float width = 1, float height = 1)
    {
        var mesh = BuildQuad(width, height);
        mesh.name = "Quad Mesh";

        var quad = new GameObject("Quad");
        var meshFilter = quad.AddComponent<MeshFilter>();
        meshFilter.sharedMesh = mesh;
        quad.AddComponent<MeshRenderer>();

        return quad;
    }

    public static Mesh BuildQuad(float width, float height)
    {
        Mesh mesh = new Mesh();

        var vertices = new Vector3[4];
        float halfHeight = height * 0.5f;
        float halfWidth = width * 0.5f;
        // The quad is centred on the origin in the XY plane, and the uv corners match the vertices
        // one for one.
        vertices[0] = new Vector3(-halfWidth, -halfHeight, 0);
        vertices[1] = new Vector3(-halfWidth, halfHeight, 0);
        vertices[2] = new Vector3(halfWidth, -halfHeight, 0);
        vertices[3] = new Vector3(halfWidth, halfHeight, 0);

        var uv = new Vector2[vertices.Length];
        uv[0] = new Vector2(0, 0);
        uv[1] = new Vector2(0, 1);
        uv[2] = new Vector2(1, 0);
        uv[3] = new Vector2(1, 1);


        // Both triangles share the 1–2 edge and are wound clockwise as seen from negative Z.
        var triangles = new int[] { 0, 1, 2, 3, 2, 1 };
        var normals = new Vector3[vertices.Length];

        for (int i=0; i<normals.Length; i++)
        {
            normals[i] = Vector3.forward;
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.normals = normals;

        return mesh;
    }

    public static string Truncate(this string value, int maxLength)
    {
        // Null and empty strings come back unchanged, while a negative maxLength makes Substring
        // throw.
        if (string.IsNullOrEmpty(value)) return value;
        return value.Length <= maxLength ? value : value.Substring(0, maxLength);
    }

    /// <summary>
    /// Digits by value, for building number text without allocating.
    /// </summary>
    public static readonly char[] numberChars = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' };

    /// <summary>
    /// Puts every bool, float and int parameter back to its default and clears every trigger.
    /// </summary>
    public static void ResetAnimatorParameters(Animator animator)
    {
        // Parameters are set by nameHash, and any type not listed is left alone.
        foreach (AnimatorControllerParameter p in animator.parameters)
        {
            switch (p.type)
            {
                case AnimatorControllerParameterType.Bool: animator.SetBool(p.nameHash, p.defaultBool); break;
                case AnimatorControllerParameterType.Float: animator.SetFloat(p.nameHash, p.defaultFloat); break;
                case AnimatorControllerParameterType.Int: animator.SetInteger(p.nameHash, p.defaultInt); break;
                case AnimatorControllerParameterType.Trigger: animator.ResetTrigger(p.nameHash); break;
            }
        }
    }
}

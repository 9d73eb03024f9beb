/*
 * Holds the array of 3D text glyphs as a lazily loaded singleton asset: Instance loads the
 * Text3DGlyphs asset from Resources on first use and, if none exists, creates an empty instance.
 * Init initializes each glyph and does nothing when the array is null.
 */
using UnityEngine;
using PreviewLabs;

public class Text3DGlyphs : ScriptableObject
{
    public Text3DGlyph[] glyphs;

    private static Text3DGlyphs instance;

    public static Text3DGlyphs Instance
    {
        get
        {
            if (instance != null)
            {
                return instance;
            }

            instance = (Text3DGlyphs)Resources.Load("Text3DGlyphs", typeof(Text3DGlyphs));

            if (instance == null)
            {
                instance = CreateInstance<Text3DGlyphs>();
            }

            return instance;
        }
    }

    public void Init()
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log("Initing Text3D");
        }

        if(glyphs != null)
        {
            for (int i = 0; i < glyphs.Length; ++i)
            {
                glyphs[i].Init();
            }
        }
    }
}

/*
 * Collects a deduplicated list of text descriptions of fonts each time Unity rebuilds any font
 * texture. Awake keeps the object alive across scene loads and subscribes to the static
 * Font.textureRebuilt event. The handler turns each size and style run in the rebuilt font's
 * character info into one line and adds it to fontInfo if it is new.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

//this script is to use when finding all game fonts, collects font info in fontInfo
//instantiate a prefab with this attached
public class FontReporter : MonoBehaviour
{
    public List<string> fontInfo = new List<string>();

    void Awake()
    {
	    DontDestroyOnLoad(gameObject);
	    Font.textureRebuilt += HandletextureRebuilt;
    }

    void HandletextureRebuilt(Font obj)
    {
	    int oldFontSizesAtIndex = 0;
		// These starting values produce an entry for the first character unless that character is
		// size 0 and bold-italic.
		FontStyle oldFontStyles = FontStyle.Bold|FontStyle.Italic;
	    StringBuilder sb = new StringBuilder();
	    if (Debug.isDebugBuild) Debug.Log("FONT " + obj.name + " REBUILT");
	    if (obj.characterInfo.Length > 0)
	    {
		    for (int i = 0; i < obj.characterInfo.Length; i++)
		    {
			    // Compares only with the previous character, so a pair that comes back after a
			    // different one is rebuilt and then dropped by the Contains check.
			    if (oldFontSizesAtIndex != obj.characterInfo[i].size ||
				    oldFontStyles != obj.characterInfo[i].style)
			    {
					oldFontSizesAtIndex = obj.characterInfo[i].size;
					oldFontStyles = obj.characterInfo[i].style;
				    // Setting Length to 0 empties the builder, so one StringBuilder is reused for
				    // every entry.
				    sb.Length = 0;
				    sb.Append("font:");
				    for (int n = 0; n < obj.fontNames.Length; n++)
				    {
					    sb.Append(" ");
						sb.Append(obj.fontNames[n]);
				    }
					sb.Append(" - style: ");
					sb.Append(obj.characterInfo[i].style.ToString());
					sb.Append(" - size: ");
					sb.Append(oldFontSizesAtIndex.ToString());
				    if (!fontInfo.Contains(sb.ToString()))
				    {
						fontInfo.Add(sb.ToString());
				    }
			    }
		    }
	        
	    }
	    else
	    {
		    // With no character info, the line falls back to the font asset's name and fontSize,
		    // with no style.
		    oldFontSizesAtIndex = obj.fontSize;
		    sb.Length = 0;
		    sb.Append("font:");
		    sb.Append(" ");
		    sb.Append(obj.name);
			sb.Append(" - size: ");
			sb.Append(oldFontSizesAtIndex.ToString());
		    if (!fontInfo.Contains(sb.ToString()))
		    {
			    fontInfo.Add(sb.ToString());
		    }
	    }

    }
}

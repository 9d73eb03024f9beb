/*
 * Wraps each line of a TextMesh at spaces when its rendered width exceeds maxSize. A
 * LocalizedString text change sets isDirty, and the next Update runs FitToWidth once and then
 * clears the flag. Glyph widths are measured by rendering each character alone and are cached in
 * dict.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextMeshUtil : MonoBehaviour
{

    public bool isDirty;

    public TextMesh textMesh;
    public LocalizedString localizedString;

    public float maxSize = 1f;
    
	Dictionary<char, float> dict = new Dictionary<char, float>();


	void Start ()
	{
        if (textMesh == null)
        {
            textMesh = GetComponent<TextMesh>();
        }

	    if (textMesh == null)
	    {
	        return;
	    }

        if (localizedString == null)
        {
            localizedString = GetComponent<LocalizedString>();
        }

        if (localizedString != null)
        {
            localizedString.OnTextValueSet += (r) => SetDirty();
        }
	}
    
    void Update()
    {
        if (isDirty)
        {
            FitToWidth(maxSize);
            isDirty = false;
        }
    }
    
    void SetDirty()
    {
        isDirty = true;
    }

    public void FitToWidth(float wantedWidth)
	{
		float currWidth = textMesh.renderer.bounds.size.x;
		
		// Text already within the width is left as it is, so no trailing newline is added in that
		// case.
		if ( currWidth <= wantedWidth )
			return;

		string oldText = textMesh.text;
		textMesh.text = string.Empty;
		var lines = oldText.Split('\n');
		foreach ( var line in lines )
		{
			textMesh.text += WrapLine(line, wantedWidth);
			textMesh.text += "\n";
		}
	}

	string WrapLine(string s, float w)
	{
		if ( w == 0 || s.Length <= 0 )
			return s;

		char c;
		char[] A = s.ToCharArray();

		float t = 0f;
		float d = 0f;
		float f = 0f;
		string V = string.Empty;
		string F = string.Empty;
		// The text is saved here and restored before returning, because measuring a glyph
		// overwrites textMesh.text with that single character.
		string oldText = textMesh.text;

		for (int i = 0; i < A.Length; i++)
		{
			c = A[i];

		    if (dict.ContainsKey(c))
		    {
		        t = dict[c];
		    }
            else
		    {
                textMesh.text = string.Empty + c;
                t = textMesh.renderer.bounds.size.x;
                dict.Add(c, t);
            }

			if ( c == ' ' || i == A.Length-1 )
			{
				if ( c != ' ' )
				{
					V += c.ToString();
					d += t;
				}

				if (f + d < w)
				{
					f += d;
					F += V;
				}
				else
				{
					// An overflowing word starts a new line, so the running width restarts at that
					// word's width, and the space in front of it becomes the line break.
					f = d;
					F += V.Replace(" ", "\n");
				}
				
				V = string.Empty;
				d = 0f;
			}
			V += c.ToString();
			d += t;
		}

		textMesh.text = oldText;
		return F;
	}
}

/*
 * Lays out a string as a row of 3D glyph objects. Each change to a layout property calls Refresh.
 * Refresh destroys earlier instances, looks up each character in the glyphs array, instantiates a
 * copy of its object under a new parent, and advances a running width. It then optionally bends
 * the row along yCurve and zCurve in DeformText, and finally shifts it in AlignText; both work on
 * the textGlyphs list that Refresh filled. glyphs must be set before Refresh runs, because Reset
 * and the lookup loop index it directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class Text3D : MonoBehaviour 
{
	/// <summary>
	/// Each entry matches a character by the first char of its character string. When two entries
	/// share a first char, the earlier one wins, because the lookup stops at the first match.
	/// </summary>
	public Text3DGlyph[] glyphs;
	/// <summary>
	/// When non-empty, every Refresh replaces m_Text with the GameStrings value for this key.
	/// </summary>
	public string stringVariable;
	[SerializeField]
	public TextAlignment m_alignment;
	//glyph animations
	public RuntimeAnimatorController characterAnimatorController;
	/// <summary>
	/// Played on layer 0 of each added Animator; when empty, the controller's current state is
	/// replayed.
	/// </summary>
	public string animToPlay;//default is the current animation
	public bool animatorStartRandom;
	/// <summary>
	/// Without random start, this is a per-character step in normalized time: with 0.1, the
	/// character at index 3 of the string (spaces included) starts at 0.3. With random start, it is
	/// the lower bound of the range.
	/// </summary>
	public float animatorStartOffset;
	public Vector3 characterRotate;//rotate characters if they are standing way the wrong direction
	public bool applyDeformation;
	public bool yBank;
	public bool zBank;
	[SerializeField]
	protected string m_Text = string.Empty;
	[SerializeField]
	protected float m_letterSpacing = .01f;
	[SerializeField]
	protected float m_whiteSpaceWidth = .05f;
	[SerializeField]
	public bool m_allCaps = true;
	[SerializeField]
	public float m_capsScale = 1.5f;
	[SerializeField]
	public bool m_pivotCentered = true;

	//public rendering options
	public AnimationCurve yCurve = AnimationCurve.Linear(0, 0, 1, 0);//default to a straight line, since no deformation should have the string laying flat
	public AnimationCurve zCurve = AnimationCurve.Linear(0, 0, 1, 0);
	/// <summary>
	/// Parent transforms placed by the last Refresh, in string order; AlignText, DeformText and
	/// GetCharacterWidth all index into it.
	/// </summary>
	List<Transform> textGlyphs = new List<Transform>();

	public string text
	{
		get { return m_Text; }
		set 
		{
			// Null and empty are treated alike, so setting either on text that is already empty
			// does no layout work.
			if (string.IsNullOrEmpty(value))
			{
				if (string.IsNullOrEmpty(m_Text))
					return;
				m_Text = string.Empty;
				Refresh();
			}
			else if (m_Text != value)
			{
				m_Text = value;
				Refresh();
			}
		}
	}

	/// <summary>
	/// Like the other setters below, this relays out only when the value changes; writing the m_
	/// field directly skips Refresh.
	/// </summary>
	public TextAlignment alignment
	{
		get { return m_alignment; }
		set
		{
			if (m_alignment != value)
			{
				m_alignment = value;
				Refresh();
			}
		}
	}

	public float letterSpacing
	{
		get { return m_letterSpacing; }
		set
		{
			if (m_letterSpacing != value)
			{
				m_letterSpacing = value;
				Refresh();
			}
		}
	}

	public bool allCaps
	{
		get { return m_allCaps; }
		set
		{
			if (m_allCaps != value)
			{
				m_allCaps = value;
				Refresh();
			}
		}
	}

	public float capsScale
	{
		get { return m_capsScale; }
		set
		{
			if (m_capsScale != value)
			{
				m_capsScale = value;
				Refresh();
			}
		}
	}

	public float whiteSpaceWidth
	{
		get { return m_whiteSpaceWidth; }
		set
		{
			if (m_whiteSpaceWidth != value)
			{
				m_whiteSpaceWidth = value;
				Refresh();
			}
		}
	}
		
	public bool pivotCentered
	{
		get { return m_pivotCentered; }
		set
		{
			if (m_pivotCentered != value)
			{
				m_pivotCentered = value;
				Refresh();
			}
		}
	}

	/// <summary>
	/// Every enable rebuilds the layout, since Init calls Refresh whenever glyphs is set.
	/// </summary>
	void OnEnable()
	{
		if (Debug.isDebugBuild)
			Debug.Log("Enabled Text3D");
		Init();
	}

	public void Init()
	{
		if (Debug.isDebugBuild)
			Debug.Log("Initing Text3D");
		// Without glyphs nothing is laid out here, but the property setters still call Refresh,
		// which indexes glyphs.
		if (glyphs != null)
		{
			for (int i=0; i<glyphs.Length; i++)
			{
				glyphs[i].Init();
			}

			Refresh();
		}

	}

	public void Refresh()
	{
		if (Debug.isDebugBuild)
			Debug.Log("Refreshing Text3D");
		// Destroys the previous glyph objects and empties the lists before this layout fills
		// them again.
		Reset();
		float stringWidth = 0;
		bool characterFound = false;
		//do this one time for performance

		GameObject parent = gameObject;
		
		if (!string.IsNullOrEmpty(stringVariable))
		{
			// Writes the field rather than the text property, so this does not call Refresh again.
			m_Text = GameStrings.Get(stringVariable);
		}
		if (string.IsNullOrEmpty(m_Text))
			return;
		string localText = null;
		// localText is matched against glyphs, while text keeps the original case for the scaling
		// test below.
		if (m_allCaps)
			localText = text.ToUpper();
		else
			localText = text;
		for (int i = 0; i < localText.Length; i++)
		{
			characterFound = false;
			float characterWidth = 0;
			Vector3 characterPosition = Vector3.zero;
			// A space adds only m_whiteSpaceWidth: it gets no glyph and no letter spacing.
			if (localText[i] == ' ')
			{
				stringWidth += m_whiteSpaceWidth;
			}
			else
			{
				for (int j = 0; j < glyphs.Length; j++)
				{
					if (localText[i] == glyphs[j].character[0])
					{
						Transform glyph;
						GameObject obj;
						//build the game objects
						if (glyphs[j].instances.Count - 1 <= glyphs[j].instanceIndex)
						{
							//build a new one
							GameObject parentObject = new GameObject("glyph_"+glyphs[j].character+"_"+glyphs[j].instanceIndex.ToString());
							// The prefab copy sits under an empty parent named after the character
							// and its index; scale, rotation and position are set on that parent.
							obj = (GameObject)GameObject.Instantiate(glyphs[j].obj);
							obj.layer = parent.layer;
							glyph = parentObject.transform;
							obj.transform.SetParent(glyph, false);
							obj.transform.localPosition = characterPosition;
							glyphs[j].instances.Add(parentObject);
							glyph.SetParent(transform, false);
							glyph.localPosition = characterPosition;
						}
						else
						{

							glyph = glyphs[j].instances[glyphs[j].instanceIndex].transform;
							obj = glyph.GetChild(0).gameObject;
						}
						characterWidth = glyphs[j].dimensions.x;
						if (m_capsScale != 1)
						{
							// Both tests hold for characters that are upper case in text or have
							// no case, such as digits. A lower-case letter shown as a capital
							// under allCaps stays at normal scale.
							if ((m_allCaps && text[i] == localText[i]) || char.ToUpper(text[i]) == text[i])
							{
								glyph.localScale = Vector3.one * m_capsScale;

								//adjust pivot offsets for scale
								if (m_pivotCentered)
									characterPosition.y = (glyphs[j].dimensions.y * m_capsScale - glyphs[j].dimensions.y) / 2f;
								// A width of 0.2 at scale 1.5 becomes 0.2 + 0.2 * 0.5 = 0.3.
								characterWidth += characterWidth * (m_capsScale - 1f);
							}
						}
						// Each glyph is centered on its own width, so the row's left edge stays at
						// x 0: with stringWidth 0.3 and width 0.2, x is 0.4.
						glyph.localPosition = new Vector3(stringWidth + characterWidth*.5f, characterPosition.y, 0);
						glyph.Rotate(characterRotate);
						glyphs[j].instances[glyphs[j].instanceIndex].SetActive(true);
						//this lets it animate nicely in the text creator
						//animator should be on the active glyphs only
						if (characterAnimatorController != null)
						{
							Animator instanceAnimator = obj.AddComponent<Animator>();
							instanceAnimator.runtimeAnimatorController = characterAnimatorController;
							//offset animators
							float animatorOffset = 0;
							if (animatorStartRandom)
							{
								// The random start lies between animatorStartOffset and the length
								// of layer 0's current state, read right after AddComponent.
								animatorOffset = UnityEngine.Random.Range(animatorStartOffset, instanceAnimator.GetCurrentAnimatorStateInfo(0).length);
							}
							else
							{
								animatorOffset = animatorStartOffset * i;
							}
							if (!string.IsNullOrEmpty(animToPlay))
							{
								instanceAnimator.Play(animToPlay, 0, animatorOffset);
							}
							else
							{
								instanceAnimator.Play(instanceAnimator.GetCurrentAnimatorStateInfo(0).nameHash, 0, animatorOffset);
							}
						}
						glyphs[j].instanceIndex++;
						// Spacing follows each glyph unless it is the last character of localText.
						// Two 0.2-wide glyphs with spacing 0.01 give a width of 0.41.
						stringWidth += characterWidth;
						//letter spacing
						if (i != localText.Length - 1)
							stringWidth += m_letterSpacing;
						textGlyphs.Add(glyph);
						characterFound = true;
						break;
					}
				}
				
				// An unmatched character only logs a warning and adds no width.
				if (!characterFound)
				{
					if (Debug.isDebugBuild)
						Debug.LogWarning("Letter " + localText[i] + " is not in the glyphs.");
				}
				
			}
		}
		
		// Deformation runs before alignment, so curve positions are measured from left-aligned x
		// values that start at 0.
		if (applyDeformation)
			DeformText(stringWidth);
		
		AlignText(stringWidth);
	}
	
	//return all glyphs to off
	void Reset()
	{
		// Instances are destroyed rather than hidden, and each list and index is emptied, so every
		// Refresh builds its objects anew.
		for (int i = 0; i < glyphs.Length; i++ )
		{
			for (int j = glyphs[i].instances.Count-1; j >= 0; j-- )
			{
				if (glyphs[i].instances[j] != null)
				{
					Destroy(glyphs[i].instances[j]);
				}
			}
			glyphs[i].instances.Clear();
			glyphs[i].instanceIndex = 0;
			textGlyphs.Clear();
		}
	}
	
	//this is hardcoded for horizontal
	public void AlignText(TextAlignment align)
	{
		// Stores the alignment without a Refresh and passes width 0, so Right and Center leave the
		// current positions unchanged here.
		m_alignment = align;
		AlignText();
	}

	public void AlignText(float width = 0){
		if (Debug.isDebugBuild)
			Debug.Log("width: " + width);
		int length = textGlyphs.Count;
		// Shifts add to the current positions. Right moves the row back by its full width so it
		// ends at x 0; Center moves it back by half, so a width of 0.41 shifts each glyph by
		// 0.205.
		switch(m_alignment)
		{
		case TextAlignment.Right:
			for (int i = 0; i < length; i++)
			{
				Vector3 position = textGlyphs[i].localPosition;
				position.x -= width;
				textGlyphs[i].localPosition = position;
			}
			break;
		case TextAlignment.Center:
			float moveBack = width * .5f;
			for (int i = 0; i < length; i++)
			{
				Vector3 position = textGlyphs[i].localPosition;
				position.x -= moveBack;
				textGlyphs[i].localPosition = position;
			}
			break;
		case TextAlignment.Left:
			//nothing to do here with this design
			break;
		}

	}

	void DeformText(float stringWidth)
	{
		// Stops on a zero or negative width, which would otherwise be divided by below.
		if (stringWidth <= 0)
		{
			return;
		}

		int length = textGlyphs.Count;
		//if there is a custom curve use it
		Vector3 characterPosition;
		float curvePortion;
		Vector3 tangent;
		Vector3 tangentA;
		Vector3 tangentB;
		Vector3 tangentB2;
		Vector3 outTangentA;
		float offsetAmount = .01f;//arbitrary should use character widths to calc this
		for (int i = 0; i < length; i++)
		{
			// A glyph at x 0.1 in a 0.41 row samples both curves at about 0.24.
			characterPosition = textGlyphs[i].localPosition;
			//this assigns a tangent based on the string position
			curvePortion = characterPosition.x / stringWidth;
			//y is always up so scale it uniformly
			characterPosition.y += yCurve.Evaluate(curvePortion);
			characterPosition.z += zCurve.Evaluate(curvePortion);
			textGlyphs[i].localPosition = characterPosition;
			// Samples the curves offsetAmount before and after the glyph, clamped to 0..1. The
			// chord between the two samples, crossed with a horizontal perpendicular, gives a
			// normal that is flipped to point up.
			if (yBank || zBank)
			{
				tangentA = new Vector3();
				tangentB = new Vector3();

				tangentA.x = Mathf.Clamp01(curvePortion - offsetAmount);
				tangentB.x = Mathf.Clamp01(curvePortion + offsetAmount);

				if (yBank)
				{
					tangentA.y = yCurve.Evaluate(tangentA.x);
					tangentB.y = yCurve.Evaluate(tangentB.x);
				}
				if (zBank)
				{
					tangentA.z = yCurve.Evaluate(tangentA.z);
					tangentB.z = yCurve.Evaluate(tangentB.z);
				}

				tangentB2 = tangentB - tangentA;
				outTangentA = new Vector3(-tangentB2.z, 0, tangentB2.x);
				tangent = Vector3.Cross(tangentB2, outTangentA);
				//flip it if it's wrong way round
				if (tangent.y < 0)
				{
					tangent *= -1;
				}
			}
		}
		
	}

	//used for deformation
	public float GetTextWidth()
	{
		// Adds each entry's base width times the number of instances placed, plus one spacing
		// between neighbours; caps scaling and spaces are not included. With nothing placed, it
		// returns minus one letter spacing.
		float w = 0;
		int totalGlyphs = 0;
		for (int i = 0; i < glyphs.Length; i++)
		{
			w += glyphs[i].dimensions.x * glyphs[i].instanceIndex;
			totalGlyphs += glyphs[i].instanceIndex;
		}

		w += m_letterSpacing * (totalGlyphs-1);
		return w;

	}

	/// <summary>
	/// Finds the glyph entry that owns the transform at charIndex, then applies capsScale if that
	/// index in text is upper case. charIndex is used to index both textGlyphs and text.
	/// </summary>
	float GetCharacterWidth(int charIndex)
	{
		float width = 0;
		for (int i = 0; i < glyphs.Length; i++ )
		{
			for (int j = 0; j < glyphs[i].instanceIndex; j++ )
			{
				if (glyphs[i].instances[j].transform == textGlyphs[charIndex])
				{
					if (Debug.isDebugBuild)
						Debug.Log("first glyph width: " + glyphs[i].dimensions.x);
					width = glyphs[i].dimensions.x;
					if (m_capsScale != 1)
					{
						if (char.ToUpper(text[charIndex]) == text[charIndex])
						{
							width *= m_capsScale;
						}
					}
					break;
				}
			}
		}
		
		return width;

	}
	
}

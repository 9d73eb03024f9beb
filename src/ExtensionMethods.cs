using UnityEngine;
using System.Collections.Generic;

public static class ExtensionMethods
{
	//ColorExtensions

	/// <summary>
	/// Converts a color to its ARGB value.
	/// </summary>
	/// <param name="color">The color to convert.</param>
	public static int ToArgb(this Color color) 
	{
		int a = Mathf.CeilToInt(color.r * 255f);
		int r = Mathf.CeilToInt(color.g * 255f);
		int g = Mathf.CeilToInt(color.b * 255f);
		int b = Mathf.CeilToInt(color.a * 255f);

		return (int)(((uint)((byte)a << 16 | (byte)r << 8 | (byte)g | (byte)b << 24)) & 0xffffffff);
	}

	/// <summary>
	/// Converts an ARGB value to a color.
	/// </summary>
	/// <param name="color">Color.</param>
	/// <param name="value">The ARGB to convert.</param>
	public static Color FromArgb(this Color color, int value) 
	{
		// Only the value is read; the receiver is not used. The Color32 result converts to Color
		// with each byte divided by 255.
		byte a = (byte) ((value >> 24) & 255);
		byte r = (byte) ((value >> 16) & 255);
		byte g = (byte) ((value >> 8) & 255);
		byte b = (byte) (value & 255);

		return new Color32(r, g, b, a);
	}

	/// <summary>
	/// Sets the alpha of the color to the specified value.
	/// </summary>
	/// <param name="color">The color to modify.</param>
	/// <param name="alpha">The new alpha value (between 0 and 1).</param>
	public static void SetAlpha(ref this Color color, float alpha) 
	{
		Color newColor = new Color(color.r, color.g, color.b, alpha);
		color = newColor;
	}
//END ColorsExt

//IListExtensions
	/// <summary>
	/// Shuffles the elements of a list.
	/// </summary>
	/// <typeparam name="T">The list type.</typeparam>
	/// <param name="list">The list to shuffle.</param>
	public static void Shuffle<T>(this IList<T> list)  
	{  
		for (int i = 0; i < list.Count; i++) 
		{  
			T temp = list [i];  
			// The upper bound of Random.Range(int, int) is exclusive, so each slot swaps with
			// itself or a later one. An empty list is left unchanged.
			int randomIndex = UnityEngine.Random.Range(i, list.Count);
			list [i] = list [randomIndex];
			list [randomIndex] = temp;  
		}  
	}
//ENDIListExtensions

	/// <summary>
	/// Limits value to the range min..max.
	/// </summary>
	public static int Clamp(int value, int min, int max)
	{
		return value < min ? min : (value > max ? max : value);
	}

    /// <summary>
    /// Recursively searches the children of a transform for one with the given name.
    /// </summary>
    /// <param name="trans">The transform whose children are searched.</param>
    /// <param name="childName">The name of the child to find.</param>
    /// <param name="childTransform">The found child, or null.</param>
    public static bool FindChildRecursive(this Transform trans, string childName, out Transform childTransform)
    {
        // Checks all direct children first, then searches each child's subtree in order. A nearer
        // match therefore wins over a deeper one in an earlier branch.
        foreach (Transform trans_ in trans)               //for each transform in the array
        {
            if (trans_.name == childName)
            {
                childTransform = trans_;
                return true;
            }
        }
        foreach (Transform trans_ in trans)               //for each transform in the array
        {
            if (FindChildRecursive(trans_, childName, out childTransform))
            {
                return true;
            }
        }
        // Also reached for a transform with no children.
        childTransform = null;
        return false;
    }
}

/// <summary>
/// Nine-slice margins of a BorderedQuad: world-unit border widths, or the 0..1 texture
/// coordinates of the four slice lines.
/// </summary>
[System.Serializable]
public struct Border
{
	public float left;
	public float right;
	public float top;
	public float bottom;
}

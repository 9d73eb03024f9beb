using System;

namespace Eons {
	/// <summary>
	/// Ways the player can get past an obstacle, as a mask.
	/// </summary>
	[Flags]
	public enum ObstacleEscape {
		None = 0,
		Left = 1,
		Right = 2,
		Jump = 4,
		Slide = 8
	}
}

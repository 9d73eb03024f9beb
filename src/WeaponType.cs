using System;

/// <summary>
/// What hits a breakable; a breakable's mask says which hits damage it.
/// </summary>
[Flags]
public enum WeaponType {
	None = 0,
	Feet = 1,
	Flyer = 2,
	Shield = 4,
	Star = 8
}

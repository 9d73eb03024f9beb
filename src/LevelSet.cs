using System;

/// <summary>
/// Module sets an item may spawn on, as a mask; module set n is (LevelSet)(n + 1).
/// </summary>
[Flags]
public enum LevelSet {
	None = 0,
	Set1 = 1,
	Set2 = 2,
	Set3 = 4,
	Set4 = 8,
	Set5 = 16,
	Set6 = 32,
	Set7 = 64,
	Set8 = 128
}

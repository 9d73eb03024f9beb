using UnityEngine;

/// <summary>The "Menu" scene: GameState in its menu role, MenuUIManager and its windows, the level map, the
/// characters, the store and the other menu pieces, with the references they use.</summary>
public static class MenuScene
{
	public static void Build()
	{
	}

	/// <summary>The prefabs and assets that the menu loads from Resources.</summary>
	public static void RegisterPrefabs()
	{
	}
}

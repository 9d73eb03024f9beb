using UnityEngine;

/// <summary>A level scene: GameState in its level role, GameManager, the level builder and managers, the game UI and
/// its menus, the input object and the cameras, with the references they use.</summary>
public static class LevelScene
{
	public static void Build(string levelFile)
	{
	}

	/// <summary>The prefabs that a level loads from Resources: the player, the modules, obstacles, pickups, props,
	/// power-ups and effects.</summary>
	public static void RegisterPrefabs()
	{
	}
}

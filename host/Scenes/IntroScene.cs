using UnityEngine;

/// <summary>The "Intro" scene: IntroController and the references it uses.</summary>
public static class IntroScene
{
	public static void Build()
	{
	}
}

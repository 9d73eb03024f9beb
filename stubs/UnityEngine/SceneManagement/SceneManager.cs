// Stand-in for UnityEngine.SceneManagement (Unity engine): empty; it keeps the namespace that src/UILevelButton.cs names.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
	}
}

// Stand-in for UnityEngine.WrapMode (Unity engine): what an animation or curve does before its start and after its end.
namespace UnityEngine
{
	public enum WrapMode
	{
		Once = 1,
		Loop = 2,
		PingPong = 4,
		Default = 0,
		ClampForever = 8,
		Clamp = 1
	}
}

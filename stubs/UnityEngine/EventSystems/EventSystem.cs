// Stand-in for UnityEngine.EventSystems (Unity UI): the base of the UI components and the event system object that scenes hold; clicks come from the host (UnityEngine.StandIn.UIInput).
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
	}
}

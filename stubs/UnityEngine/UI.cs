// Stand-in for the Unity engine's UI module (UnityEngine.UI): Image, used only as a field type.
namespace UnityEngine.UI
{
	public class Image : MonoBehaviour { }
}

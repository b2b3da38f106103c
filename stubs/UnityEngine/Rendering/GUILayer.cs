// Stand-in for UnityEngine.GUILayer: the legacy camera component for GUI elements; state only.
namespace UnityEngine
{
    public class GUILayer : Behaviour
    {
    }
}

// Stand-in for UnityEngine.AnimationClip: a named clip with a length and frame rate; no curves.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }
    }
}

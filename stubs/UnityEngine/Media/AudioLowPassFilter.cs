// Stand-in for UnityEngine.AudioLowPassFilter: filter settings kept as state.
namespace UnityEngine
{
    public sealed class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency { get; set; } = 5000f;
    }
}

// Stand-in for UnityEngine.AudioSettings: the DSP clock follows the loop's unscaled time.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public static double dspTime
        {
            get { return Time.unscaledTime; }
        }
    }
}

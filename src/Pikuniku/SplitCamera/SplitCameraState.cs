/*
 * Whether the two players share one view or each has half the screen.
 */
namespace Pikuniku.SplitCamera
{
    public enum SplitCameraState
    {
        Merged,
        Split
    }
}

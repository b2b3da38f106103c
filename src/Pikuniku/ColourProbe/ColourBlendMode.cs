/*
 * How a RadialProbe's colour is laid over the colour beneath it; each mode matches one ColourUtils blend.
 */
namespace Pikuniku.ColourProbe
{
    public enum ColourBlendMode
    {
        Alpha,
        Lerp,
        Additive,
        Multiplicative
    }
}

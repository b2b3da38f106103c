/*
 * Checks three colour blends on worked values.
 */
using Pikuniku.ColourProbe;
using UnityEngine;
using Xunit;

public class ColourBlendTests
{
    [Fact]
    public void AlphaBlendUsesForegroundAlphaTimesBlend()
    {
        // Half-alpha red over blue mixes to (0.5, 0, 0.5) and comes out opaque.
        Color c = ColourUtils.AlphaBlend(Color.blue, new Color(1, 0, 0, 0.5f));
        Assert.Equal(new Color(0.5f, 0, 0.5f, 1), c);
    }

    [Fact]
    public void AdditiveAndMultiplicativeMoveFromBackgroundByBlend()
    {
        Color bg = new Color(0.5f, 0.5f, 0.5f, 1);
        Color fg = new Color(1f, 0.5f, 0f, 1);
        // Additive gives 0.5 + 0.5·(1, 0.5, 0) = (1, 0.75, 0.5); multiplicative gives bg·fg =
        // (0.5, 0.25, 0).
        Assert.Equal(new Color(1f, 0.75f, 0.5f, 1), ColourUtils.AdditiveBlend(bg, fg, 0.5f));
        Assert.Equal(new Color(0.5f, 0.25f, 0f, 1), ColourUtils.MultiplicativeBlend(bg, fg));
    }
}

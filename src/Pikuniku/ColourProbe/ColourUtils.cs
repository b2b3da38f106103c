/*
 * Blends a foreground colour onto a background by alpha, addition, multiplication or straight
 * interpolation. A blend factor scales how far the result moves from the background, and every
 * result has alpha 1.
 */
using UnityEngine;

namespace Pikuniku.ColourProbe
{
	public abstract class ColourUtils
	{
		public static Color AlphaBlend(Color background, Color foreground, float blend = 1)
		{
			// The effective opacity is foreground.a * blend: red at alpha 0.5 over blue at blend 1
			// gives (0.5, 0, 0.5).
			return new Color(
				(foreground.r * foreground.a * blend) + (background.r * (1f - foreground.a * blend)),
				(foreground.g * foreground.a * blend) + (background.g * (1f - foreground.a * blend)),
				(foreground.b * foreground.a * blend) + (background.b * (1f - foreground.a * blend)),
				1
				);
		}

		public static Color AdditiveBlend(Color background, Color foreground, float blend = 1)
		{
			// The sum can exceed 1 in any channel, and it is not clamped before the interpolation.
			Color blended = new Color(background.r + foreground.r, background.g + foreground.g, background.b + foreground.b, 1);
			return Color.Lerp(background, blended, blend);
		}

		public static Color MultiplicativeBlend(Color background, Color foreground, float blend = 1)
		{
			Color blended = new Color(background.r * foreground.r, background.g * foreground.g, background.b * foreground.b, 1);
			return Color.Lerp(background, blended, blend);
		}

		public static Color LerpBlend(Color background, Color foreground, float blend = 1)
		{
			// Ignores both alphas' role in mixing and interpolates all four channels, alpha
			// included.
			return Color.Lerp(background, foreground, blend);
		}
	}
}

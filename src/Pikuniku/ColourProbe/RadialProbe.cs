/*
 * Describes an elliptical colour region sized by the object's scale, whose colour fades from the
 * centre outwards and is blended into an incoming colour using one of several modes.
 */
using UnityEngine;

namespace Pikuniku.ColourProbe
{
    [ExecuteInEditMode]
    public class RadialProbe : Probe
    {
        public Rect Area;

        [Header("Radius")]
        public Color Color = Color.white;

        [Range(0,1)]
        public float Intensity = 1;

        [Range(1,10)]
        public float Sharpness = 1;

        public ColourBlendMode BlendMode = ColourBlendMode.Alpha;


        ///////////////////////////////////////////////////////////////////////////////////////////


        public override void Awake() 
        { 
            base.Awake();

            // The rect's corner is the object's position, not its centre, and its size is the
            // scale. It is taken once here, so later moves or rescales do not update it.
            Area = new Rect(transform.position, transform.localScale);
        }

        public Color BlendColourAtPosition(Color colour, Vector2 point)
        {
            // Passing localScale / 2 as the radii makes the scale the full width and height.
            // Points outside the ellipse pass through untouched.
            if (!Utils.PointInsideEllipse(point, this, transform.localScale/2)) return colour;

            float d = Utils.NormalisedDistanceFromEllipseCentre(point, this, transform.localScale/2);
            // Sharpness lies between 1 and 10. Values of d below 1 shrink under the power, so the
            // falloff is flatter near the centre. For example, d = 0.5 with Sharpness 2 gives
            // 0.25.
            d = Mathf.Pow(d, Sharpness);

            // For example, d = 0.25 with Intensity 0.8 gives 0.6. The clamp turns any d above 1
            // into 0 and caps the result at Intensity.
            float intensity = Mathf.Clamp((1 - d) * Intensity, 0, Intensity);

            switch (BlendMode)
            {
                case ColourBlendMode.Lerp:                      return ColourUtils.LerpBlend(colour, Color, intensity);
                case ColourBlendMode.Alpha:                     return ColourUtils.AlphaBlend(colour, Color, intensity);
                case ColourBlendMode.Additive:                  return ColourUtils.AdditiveBlend(colour, Color, intensity);
                case ColourBlendMode.Multiplicative:            return ColourUtils.MultiplicativeBlend(colour, Color, intensity);
                // A mode with no case here leaves the colour unchanged.
                default:                                        return colour;
            }
        }


        ///////////////////////////////////////////////////////////////////////////////////////////


        public static implicit operator Color(RadialProbe probe)
        {
            return probe.Color;
        }

    }
}

/*
 * Clamps an angle in degrees into the arc from Min to Max. When Max is below Min, the arc wraps
 * through 0. Angles outside the arc go to the nearer end.
 */
using UnityEngine;

[System.Serializable]
public struct EulerClamp
{
    [Range(0f, 359f)]
    public float Min;
    [Range(0f, 359f)]
    public float Max;

    public float Clamp(float angle)
    {
        angle = Range_0_359(angle);

        // FIXED interval
        if (Min < Max)
        {
            if (angle >= Min && angle <= Max)
                return (angle);

            float dmin = Mathf.Abs(Mathf.DeltaAngle(angle, Min));
            float dmax = Mathf.Abs(Mathf.DeltaAngle(angle, Max));

            if (dmin < dmax) return (Min);
            else return (Max);
        }

        // FLIPPED interval
        if (Max < Min)
        {
            // E.g. Min 300 and Max 60 allow 300..359 and 0..60. An angle of 100 is 160° from Min
            // and 40° from Max, so it returns 60. Ties return Max.
            if (angle >= Min || angle <= Max)
                return (angle);

            float dmin = Mathf.Abs(Mathf.DeltaAngle(angle, Min));
            float dmax = Mathf.Abs(Mathf.DeltaAngle(angle, Max));

            if (dmin < dmax) return (Min);
            else return (Max);
        }

        // Max == Min
        return (Min);
    }

    public static float Range_0_359(float angle)
    {
        // C# % keeps the sign, so −30 stays −30 here and then becomes 330.
        angle %= 360f;
        if (angle < 0f)
        {
            angle += 360f;
        }
        if (angle >= 360f)
        {
            angle -= 360f;
        }

        return (angle);
    }
}

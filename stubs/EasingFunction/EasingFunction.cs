// Stand-in for the EasingFunction single-file utility: Robert Penner's easing curves as
// float Name(start, end, value), value running from 0 to 1 (not clamped, except by Spring).
using UnityEngine;

/// <summary>
/// This stub carries only some of the library's curves. The library also has others, such as
/// Linear, Expo and Circ, along with their derivatives and a lookup from its Ease enum to a
/// function. None of these exist here, so code that names them does not build against this stub.
/// </summary>
public static class EasingFunction
{
    const float BackOvershoot = 1.70158f;

    public static float EaseInQuad(float start, float end, float value)
    {
        end -= start;
        return end * value * value + start;
    }

    public static float EaseOutQuad(float start, float end, float value)
    {
        end -= start;
        return -end * value * (value - 2f) + start;
    }

    public static float EaseInOutQuad(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * value * value + start;
        }
        value--;
        return -end * 0.5f * (value * (value - 2f) - 1f) + start;
    }

    public static float EaseInCubic(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value + start;
    }

    public static float EaseOutCubic(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value + 1f) + start;
    }

    public static float EaseInOutCubic(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * value * value * value + start;
        }
        value -= 2f;
        return end * 0.5f * (value * value * value + 2f) + start;
    }

    public static float EaseInQuart(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value * value + start;
    }

    public static float EaseOutQuart(float start, float end, float value)
    {
        value--;
        end -= start;
        return -end * (value * value * value * value - 1f) + start;
    }

    public static float EaseInQuint(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value * value * value + start;
    }

    public static float EaseInSine(float start, float end, float value)
    {
        end -= start;
        return -end * Mathf.Cos(value * (Mathf.PI * 0.5f)) + end + start;
    }

    public static float EaseOutSine(float start, float end, float value)
    {
        end -= start;
        return end * Mathf.Sin(value * (Mathf.PI * 0.5f)) + start;
    }

    public static float EaseInOutSine(float start, float end, float value)
    {
        end -= start;
        return -end * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
    }

    public static float EaseInBack(float start, float end, float value)
    {
        end -= start;
        float s = BackOvershoot;
        return end * value * value * ((s + 1f) * value - s) + start;
    }

    public static float EaseOutBack(float start, float end, float value)
    {
        end -= start;
        float s = BackOvershoot;
        value -= 1f;
        return end * (value * value * ((s + 1f) * value + s) + 1f) + start;
    }

    public static float EaseOutBounce(float start, float end, float value)
    {
        end -= start;
        if (value < 1f / 2.75f)
        {
            return end * (7.5625f * value * value) + start;
        }
        if (value < 2f / 2.75f)
        {
            value -= 1.5f / 2.75f;
            return end * (7.5625f * value * value + 0.75f) + start;
        }
        if (value < 2.5f / 2.75f)
        {
            value -= 2.25f / 2.75f;
            return end * (7.5625f * value * value + 0.9375f) + start;
        }
        value -= 2.625f / 2.75f;
        return end * (7.5625f * value * value + 0.984375f) + start;
    }

    public static float EaseInElastic(float start, float end, float value)
    {
        return Elastic(start, end, value, true);
    }

    public static float EaseOutElastic(float start, float end, float value)
    {
        return Elastic(start, end, value, false);
    }

    // Exact at both ends; between them the change times a wobble with a 0.3 period, growing toward the end (in)
    // or dying away from the start (out).
    static float Elastic(float start, float end, float value, bool easeIn)
    {
        end -= start;
        if (value == 0f || value == 1f)
        {
            return value == 0f ? start : start + end;
        }
        float period = 0.3f;
        float shift = period / 4f;
        float x = easeIn ? value - 1f : value;
        float wave = Mathf.Sin((x - shift) * (2f * Mathf.PI) / period);
        return easeIn ? -(end * Mathf.Pow(2f, 10f * x) * wave) + start : end * Mathf.Pow(2f, -10f * x) * wave + end + start;
    }

    // Overshoots the end and settles on it with a damped wobble.
    public static float Spring(float start, float end, float value)
    {
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + 1.2f * (1f - value));
        return start + (end - start) * value;
    }
}

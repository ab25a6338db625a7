using UnityEngine;

/*
 * Sine and cosine for any angle in radians.
 * The fast path wraps the angle into -PI..PI and uses a parabola,
 * refined once more when high precision is asked for.
 */
public static class FastSine
{
    private const float B = 4f / Mathf.PI;
    private const float C = -4f / (Mathf.PI * Mathf.PI);
    private const float P = 0.225f;

    public static float GetSin(float rad, bool useFast, bool highPrecision)
    {
        if (!useFast)
        {
            return Mathf.Sin(rad);
        }

        // wrap into -PI..PI
        float x = rad % (2f * Mathf.PI);
        if (x > Mathf.PI)
        {
            x -= 2f * Mathf.PI;
        }
        else if (x < -Mathf.PI)
        {
            x += 2f * Mathf.PI;
        }

        float y = B * x + C * x * Mathf.Abs(x);
        if (highPrecision)
        {
            y = P * (y * Mathf.Abs(y) - y) + y;
        }
        return y;
    }

    public static float GetCos(float rad, bool useFast, bool highPrecision)
    {
        if (!useFast)
        {
            return Mathf.Cos(rad);
        }
        return GetSin(rad + Mathf.PI / 2f, true, highPrecision);
    }
}

using UnityEngine;
using System;

public static class MathUtils
{
    /// <summary>
    /// A Singleton of Random for this class.
    /// </summary>
    public static UnityEngine.Random Random = new UnityEngine.Random();

    /// <summary>
    /// Used during <see cref="DateTimeToInt(DateTime)"/> and <see cref="IntToDateTime(int)"/> in order to calculate seconds.
    /// </summary>
    public static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);

    /// <summary>
    /// Returns a random int between two
    /// </summary>
    /// <param name="max">The maximum value of the random number</param>
    /// <param name="min">The minimum value of the random number</param>
    /// <returns>A random number that can at times match the min given, but never the max. Will never not be within the range though.</returns>
    public static int GetRandomInt(int min, int max)
    {
        // The integer overload excludes max: (0, 100) returns 0 through 99.
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Returns a random float between two
    /// </summary>
    /// <param name="max">The maximum value of the random number</param>
    /// <param name="min">The minimum value of the random number</param>
    /// <returns>A random number that can at times match the min or max given. Will never not be within the range though.</returns>
    public static float GetRandomFloat(float min, float max)
    {
        // The float overload can return max as well as min.
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// Exponentiation by squaring; overflow wraps silently in unchecked int. Example: 3^5 = 3 * 81
    /// = 243.
    /// </summary>
    public static int GetPowerOfInt(int x, uint pow)
    {
        int ret = 1;
        while (pow != 0)
        {
            if ((pow & 1) == 1)
                ret *= x;
            x *= x;
            pow >>= 1;
        }
        return ret;
    }

    public static int DateTimeToInt(DateTime d)
    {
        // Truncated to seconds; int overflows after 2038-01-19 and for dates that far before the
        // epoch.
        return (int)Math.Floor((d - UnixEpoch).TotalSeconds);
    }

    public static DateTime IntToDateTime(int i)
    {
        return UnixEpoch.AddSeconds(i);
    }

    /// <summary>
    /// Takes components in the 0 to 255 range; alpha is always opaque.
    /// </summary>
    public static Color rgbToColor(float r, float g, float b)
    {
        return new Color(r / 255.0F, g / 255.0F, b / 255.0F, 1.0F);
    }

    /// <summary>
    /// h is in degrees, and s and v are in the 0 to 1 range.
    /// </summary>
    public static Color HSVToColor(float h, float s, float v)
    {
        int r;
        int g;
        int b;

        HsvToRgb(h, s, v, out r, out g, out b);

        return new Color(r/255.0F, g/255.0F, b/255.0F, 1.0F);
    }

    private static void HsvToRgb(double h, double S, double V, out int r, out int g, out int b)
    {
        // Wraps hue into 0 up to but not including 360; example: -30 becomes 330.
        double H = h;
        while (H < 0) { H += 360; };
        while (H >= 360) { H -= 360; };
        double R, G, B;
        if (V <= 0)
        { R = G = B = 0; }
        else if (S <= 0)
        {
            R = G = B = V;
        }
        else
        {
            // Splits the hue into a sextant index i and a fraction f within it; example: 90° gives
            // i = 1 and f = 0.5.
            double hf = H / 60.0;
            int i = (int)Math.Floor(hf);
            double f = hf - i;
            double pv = V * (1 - S);
            double qv = V * (1 - S * f);
            double tv = V * (1 - S * (1 - f));
            switch (i)
            {

                // Red is the dominant color

                case 0:
                    R = V;
                    G = tv;
                    B = pv;
                    break;

                // Green is the dominant color

                case 1:
                    R = qv;
                    G = V;
                    B = pv;
                    break;

                case 2:
                    R = pv;
                    G = V;
                    B = tv;
                    break;

                // Blue is the dominant color

                case 3:
                    R = pv;
                    G = qv;
                    B = V;
                    break;

                case 4:
                    R = tv;
                    G = pv;
                    B = V;
                    break;

                // Red is the dominant color

                case 5:
                    R = V;
                    G = pv;
                    B = qv;
                    break;

                // Just in case we overshoot on our math by a little, we put these here. Since its a switch it won't slow us down at all to put these here.

                case 6:
                    R = V;
                    G = tv;
                    B = pv;
                    break;
                case -1:
                    R = V;
                    G = pv;
                    B = qv;
                    break;

                // The color is not defined.

                default:
                    R = G = B = V; // Just pretend its black/white
                    break;
            }
        }
        // Truncates rather than rounds, then clamps to 0 to 255; example: V = 0.5 gives 127.
        r = Clamp((int)(R * 255.0));
        g = Clamp((int)(G * 255.0));
        b = Clamp((int)(B * 255.0));
    }

    private static int Clamp(int i)
    {
        if (i < 0) return 0;
        if (i > 255) return 255;
        return i;
    }
}

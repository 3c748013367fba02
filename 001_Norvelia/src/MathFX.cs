using UnityEngine;

/// <summary>
/// Static easing helpers. Value is progress from 0 to 1; the Lerp-based ones clamp it to that
/// range.
/// </summary>
public class MathFX {
    
    // Interpolates linearly towards the end value based on curve
    public static float Flat(float start, float end, float value) {
        // Smoothstep weight: 0.5 stays 0.5, while 0.25 becomes 0.15625, so it is slow at both
        // ends.
        return Mathf.Lerp(start, end, value * value * (3f - 2f * value));
    }
    
    // Interpolates linearly towards the end value based on curve
    public static Vector3 Flat(Vector3 start, Vector3 end, float value) {
        Vector3 temp = new Vector3(Mathf.Lerp(start.x, end.x, value * value * (3f - 2f * value)),
                                   Mathf.Lerp(start.y, end.y, value * value * (3f - 2f * value)),
                                   Mathf.Lerp(start.z, end.z, value * value * (3f - 2f * value)));
        return temp;
    }
    
    public static float EaseOut(float start, float end, float value) {
        // Quarter sine: fast start, slow finish; 0.5 becomes about 0.707.
        return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
    }

    public static Vector3 EaseOut(Vector3 start, Vector3 end, float value) {
        Vector3 temp = new Vector3(Mathf.Lerp(start.x, end.x, Mathf.Sin(value * Mathf.PI * 0.5f)),
                                   Mathf.Lerp(start.y, end.y, Mathf.Sin(value * Mathf.PI * 0.5f)),
                                   Mathf.Lerp(start.z, end.z, Mathf.Sin(value * Mathf.PI * 0.5f)));
        return temp;
    }
    
    public static float EaseIn(float start, float end, float value) {
        // One minus cosine: slow start, fast finish; 0.5 becomes about 0.293.
        return Mathf.Lerp(start, end, 1f - Mathf.Cos(value * Mathf.PI * 0.5f));
    }
    
    public static Vector3 EaseIn(Vector3 start, Vector3 end, float value) {
        Vector3 temp = new Vector3(Mathf.Lerp(start.x, end.x, 1f - Mathf.Cos(value * Mathf.PI * 0.5f)),
                                   Mathf.Lerp(start.y, end.y, 1f - Mathf.Cos(value * Mathf.PI * 0.5f)),
                                   Mathf.Lerp(start.z, end.z, 1f - Mathf.Cos(value * Mathf.PI * 0.5f)));
        return temp;
    }
    
    public static float Burp(float start, float end, float value) {
        value = Mathf.Clamp01(value);
        // Returns 0 at value 0 and exactly 1 at value 1, but passes 1 on the way; 0.5 gives about
        // 1.05.
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
        // Unclamped on purpose, so the overshoot carries the result past end.
        return start + (end - start) * value;
    }
    
    public static Vector3 Burp(Vector3 start, Vector3 end, float value) {
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + (1.2f * (1f - value)));
        Vector3 temp = new Vector3(start.x + (end.x - start.x) * value, start.y + (end.y - start.y) * value, start.z + (end.z - start.z) * value);
        return temp;
    }
    
    public static float Bounce(float x) {
        // The (1 - x) factor shrinks each bounce linearly to zero at x = 1.
        return Mathf.Abs(Mathf.Sin(6.28f * (x + 1f) * (x + 1f)) * (1f - x));
    }
    
    // test for value that is near specified float (due to floating point inprecision)
    public static bool Approx(float val, float about, float range) {
        // Strict less-than, so a difference equal to range does not count.
        return ((Mathf.Abs(val - about) < range));
    }
    
    // test if a Vector3 is close to another Vector3 (due to floating point inprecision)
    // compares the square of the distance to the square of the range as this 
    // avoids calculating a square root which is much slower than squaring the range
    public static bool Approx(Vector3 val, Vector3 about, float range) {
        return ((val - about).sqrMagnitude < range * range);
    }

    /// <summary>
    /// Angle lerp in degrees that takes the shorter way round 360. Results are not wrapped back
    /// into 0..360.
    /// </summary>
    public static float Clerp(float start, float end, float value){
        float min = 0.0f;
        float max = 360.0f;
        float half = Mathf.Abs((max - min) / 2.0f);
        float retval = 0.0f;
        float diff = 0.0f;
        if ((end - start) < -half){
            // Start 350, end 10: diff is 20 * value, so value 0.5 gives 360, not 0.
            diff = ((max - start) + end) * value;
            retval = start + diff;
        } else if ((end - start) > half){
            // Start 10, end 350: diff is -20 * value, so value 0.5 gives 0.
            diff = -((max - end) + start) * value;
            retval = start + diff;
        }else retval = start + (end - start) * value;
        return retval;
    }
        
}

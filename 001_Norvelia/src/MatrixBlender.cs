/*
 * Blends the attached camera's projection matrix toward a target over a given duration by
 * interpolating all sixteen elements every frame. BlendToMatrix stops every coroutine on this
 * component, then starts the blend from the current matrix.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MatrixBlender : MonoBehaviour
{
    public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
    {
        Matrix4x4 ret = new Matrix4x4();

        for(int i=0; i<16; i++)
            ret[i] = Mathf.Lerp(from[i], to[i], time);

        return ret;
    }

    IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration)
    {
        float startTime = Time.time;
        while (Time.time - startTime < duration)
        {
            this.GetComponent<Camera>().projectionMatrix = MatrixLerp(src, dest, (Time.time - startTime) / duration);
            yield return 1;
        }

        // The loop ends before the fraction reaches 1, so the exact target is assigned once the
        // duration has passed.
        this.GetComponent<Camera>().projectionMatrix = dest;
    }

    public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
    {
        StopAllCoroutines();
        return StartCoroutine(LerpFromTo(this.GetComponent<Camera>().projectionMatrix, targetMatrix, duration));
    }
}

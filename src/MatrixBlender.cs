/*
 * Blends the main camera's projection matrix toward a target over a duration, one frame at a time,
 * through a coroutine.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MatrixBlender : MonoBehaviour
{
    public static Matrix4x4 MatrixLerp(Matrix4x4 from, Matrix4x4 to, float time)
    {
        Matrix4x4 ret = new Matrix4x4();
        // Each of the 16 entries is lerped on its own.
        for (int i = 0; i < 16; i++)
            ret[i] = Mathf.Lerp(from[i], to[i], time);
        return ret;
    }

    System.Collections.IEnumerator LerpFromTo(Matrix4x4 src, Matrix4x4 dest, float duration)
    {
        var startTime = Time.time;
        while (Time.time - startTime < duration)
        {
           Camera.main.projectionMatrix = MatrixLerp(src, dest, (Time.time - startTime) / duration);
            yield return 1;
        }
        // The loop stops before t reaches 1, so this sets the exact target.
        Camera.main.projectionMatrix = dest;
    }

    public Coroutine BlendToMatrix(Matrix4x4 targetMatrix, float duration)
    {
        // A new blend replaces a running one and starts from the current, part-blended matrix.
        StopAllCoroutines();
        return StartCoroutine(LerpFromTo(Camera.main.projectionMatrix, targetMatrix, duration));
    }
}

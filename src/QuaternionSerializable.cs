using UnityEngine;
using System;

/// <summary>
/// Quaternion that can be serialized into JSON. Default Unity quaternion is not serializable so this class can be
/// Used in its place. 
/// </summary>
[Serializable]
public class QuaternionSerializable
{
    public float x;
    public float y;
    public float z;
    public float w;

    /// <summary>
    /// Components are stored as given; nothing normalises them.
    /// </summary>
    public QuaternionSerializable(float rX, float rY, float rZ, float rW)
    {
        x = rX;
        y = rY;
        z = rZ;
        w = rW;
    }

    public override string ToString()
    {
        // Prints like [0, 0, 0, 1].
        return String.Format("[{0}, {1}, {2}, {3}]", x, y, z, w);
    }

    /// <summary>
    /// Converts to unity quaternion. Returns quaternion
    /// </summary>
    /// <param name="rValue"></param>
    /// <returns></returns>
    public static implicit operator Quaternion(QuaternionSerializable rValue)
    {
        return new Quaternion(rValue.x, rValue.y, rValue.z, rValue.w);
    }

    /// <summary>
    /// Converts to VELTEREL Serializable quaternion
    /// </summary>
    /// <param name="rValue"></param>
    /// <returns></returns>
    public static implicit operator QuaternionSerializable(Quaternion rValue)
    {
        return new QuaternionSerializable(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}

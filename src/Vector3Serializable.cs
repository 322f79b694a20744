/*
 * Stores a Vector3's x, y and z in a class marked Serializable.
 */
using UnityEngine;
using System;

[Serializable]
public class Vector3Serializable {
    private float x, y, z;
    public Vector3Serializable() {
    }
    public Vector3Serializable(Vector3 vec3) {
        x = vec3.x; y = vec3.y; z = vec3.z;
    }
    /// <summary>
    /// From Vector3 the conversion is implicit.
    /// </summary>
    public static implicit operator Vector3Serializable(Vector3 vec3) {
        return new Vector3Serializable(vec3);
    }
    /// <summary>
    /// Back to Vector3 it needs an explicit cast.
    /// </summary>
    public static explicit operator Vector3(Vector3Serializable vec3s) {
        return new Vector3(vec3s.x, vec3s.y, vec3s.z);
    }
}

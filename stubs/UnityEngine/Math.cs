// Stand-in for the Unity engine: vectors, colours and numbers. Not Unity's code; only what the
// scripts, the example and the tests call.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        // Degrees about z, then x, then y.
        public static Quaternion Euler(Vector3 euler)
        {
            double Half(float degrees) => degrees * Math.PI / 360;
            double cx = Math.Cos(Half(euler.x)), sx = Math.Sin(Half(euler.x));
            double cy = Math.Cos(Half(euler.y)), sy = Math.Sin(Half(euler.y));
            double cz = Math.Cos(Half(euler.z)), sz = Math.Sin(Half(euler.z));
            return new Quaternion((float)(sx * cy * cz + cx * sy * sz), (float)(cx * sy * cz - sx * cy * sz),
                (float)(cx * cy * sz - sx * sy * cz), (float)(cx * cy * cz + sx * sy * sz));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        /// <summary>
        /// Prints r, g and b with at most three decimals and leaves out alpha, unlike Unity, which
        /// prints RGBA with all four.
        /// </summary>
        public override string ToString() => $"({r:0.###}, {g:0.###}, {b:0.###})";
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // The max is excluded.
        public static int Range(int min, int max) => random.Next(min, max);
    }
}

// Stand-in for Unity: maths, meshes, sound, the camera and other engine types. What would be
// seen or heard prints a line.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public override string ToString()
        {
            return string.Format("({0:0.00}, {1:0.00}, {2:0.00})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public static Quaternion identity
        {
            get { return new Quaternion { w = 1 }; }
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];

        public int vertexCount
        {
            get { return vertices.Length; }
        }

        /// <summary>
        /// The extent of the vertices on each axis.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0)
                {
                    return new Bounds();
                }
                Vector3 min = vertices[0];
                Vector3 max = vertices[0];
                foreach (Vector3 v in vertices)
                {
                    min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                    max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
                }
                return new Bounds { size = max - min };
            }
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        private Mesh ownMesh;

        /// <summary>
        /// As in Unity, the first read makes this filter its own copy of the shared mesh.
        /// </summary>
        public Mesh mesh
        {
            get
            {
                if (ownMesh == null && sharedMesh != null)
                {
                    // Only colors are cloned; vertices stays the same array as the shared mesh's,
                    // while Unity copies the whole mesh.
                    ownMesh = new Mesh { name = sharedMesh.name, vertices = sharedMesh.vertices, colors = (Color[])sharedMesh.colors.Clone() };
                }
                return ownMesh;
            }
        }
    }

    public class Animator : Component
    {
        public float speed = 1;

        public void SetTrigger(string trigger)
        {
            Debug.LogFormat("[animation] {0}: {1} at speed {2:0.00}", gameObject.name, trigger, speed);
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public float pitch = 1;

        public void PlayOneShot(AudioClip clip)
        {
            Debug.LogFormat("[sound] {0} at pitch {1:0.00}", clip == null ? "(none)" : clip.name, pitch);
        }
    }

    public class Camera : Component
    {
        public static Camera main
        {
            get
            {
                // This takes the first camera on an active object, with no tag check; Unity's
                // Camera.main returns an enabled camera tagged MainCamera.
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && go.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }
    }

    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }

    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        public static float Clamp01(float value)
        {
            return value < 0 ? 0 : value > 1 ? 1 : value;
        }

        public static float SmoothStep(float from, float to, float t)
        {
            t = Clamp01(t);
            t = -2f * t * t * t + 3f * t * t;
            return to * t + from * (1f - t);
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta)
            {
                return target;
            }
            return current + Math.Sign(target - current) * maxDelta;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Sin(float f)
        {
            return (float)Math.Sin(f);
        }

        public static float Floor(float f)
        {
            return (float)Math.Floor(f);
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f);
        }
    }

    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// A float between min and max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }

        /// <summary>
        /// An int from min up to but not including max.
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : random.Next(min, max);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public static void LogException(Exception exception)
        {
            Exception inner = exception.InnerException;
            // This prints just the type and the messages, with no stack trace such as Unity's
            // console gives.
            Console.WriteLine("Exception: {0}: {1}{2}", exception.GetType().Name, exception.Message, inner == null ? string.Empty : " " + inner.Message);
        }
    }
}

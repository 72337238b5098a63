// Stand-in for the Unity engine: not Unity, only the values and components that the game's scripts use.
using System;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y) : this(x, y, 0) { }

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

        // zero for a zero vector
        public Vector3 normalized { get { return magnitude > 0 ? this * (1 / magnitude) : new Vector3(); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y); }

        public static float Distance(Vector3 a, Vector3 b)
        {
            return (a - b).magnitude;
        }

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 toTarget = target - current;
            float distance = toTarget.magnitude;
            return distance <= maxDistanceDelta ? target : current + toTarget * (maxDistanceDelta / distance);
        }

        // t clamped to 0..1
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return a + (b - a) * Math.Clamp(t, 0f, 1f);
        }
    }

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

    public struct Quaternion
    {
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public class SerializeField : Attribute { }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Animator : Behaviour
    {
        // the state it plays, kept for the host to read
        public string state { get; private set; } = string.Empty;

        public void Play(string stateName)
        {
            // Only records the name in this stub, unlike Unity, where Play switches the animator's
            // state machine to that state.
            state = stateName;
        }
    }

    public class SpriteRenderer : Behaviour { }

    public class Camera : Behaviour
    {
        // the scene's camera
        public static Camera main
        {
            get
            {
                // Takes the first camera found, ignoring tags and enabled, unlike Unity, which
                // returns the first enabled camera tagged MainCamera.
                Camera[] cameras = FindObjectsOfType<Camera>();
                return cameras.Length > 0 ? cameras[0] : null;
            }
        }
    }

    public class CircleCollider2D : Behaviour
    {
        public float radius = 0.5f;
    }

    /// <summary>
    /// Only a holder for isKinematic in this stub, with no simulation, unlike Unity's body.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public bool isKinematic;
    }

    public class Collision2D
    {
        public Collision2D(GameObject gameObject)
        {
            this.gameObject = gameObject;
        }

        public GameObject gameObject { get; private set; }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
    }
}

// Stand-in for Unity's 2D/3D physics types (Rigidbody2D, colliders, Collision2D, Cloth, Physics2D): they hold
// their values only. No physics is simulated; the host delivers OnTriggerEnter2D/OnCollisionEnter2D itself.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    public enum ForceMode2D
    {
        Force,
        Impulse
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public float angularVelocity { get; set; }

        public float drag { get; set; }

        public float angularDrag { get; set; } = 0.05f;

        public float gravityScale { get; set; } = 1f;

        public RigidbodyType2D bodyType { get; set; }

        public bool isKinematic
        {
            get { return bodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        // Force: velocity += force * fixedDeltaTime; Impulse: velocity += force (unit mass).
        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            float k = mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f;
            Vector2 v = velocity;
            velocity = new Vector2(v.x + force.x * k, v.y + force.y * k);
        }

        public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
        {
            angularVelocity += torque * (mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f);
        }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
    }

    public sealed class PolygonCollider2D : Collider2D
    {
    }

    public sealed class CircleCollider2D : Collider2D
    {
    }

    public class Collider : Component
    {
    }

    public sealed class SphereCollider : Collider
    {
    }

    // What OnCollisionEnter2D/OnCollisionExit2D receive; the host makes one for the other object.
    public class Collision2D
    {
        public Collision2D(GameObject other)
        {
            gameObject = other;
            collider = other ? other.GetComponent<Collider2D>() : null;
        }

        public GameObject gameObject { get; }

        public Collider2D collider { get; }
    }

    public struct ClothSphereColliderPair
    {
        public ClothSphereColliderPair(SphereCollider a)
        {
            first = a;
            second = null;
        }

        public ClothSphereColliderPair(SphereCollider a, SphereCollider b)
        {
            first = a;
            second = b;
        }

        public SphereCollider first { get; set; }

        public SphereCollider second { get; set; }
    }

    public sealed class Cloth : Component
    {
        private ClothSphereColliderPair[] m_SphereColliders = new ClothSphereColliderPair[0];

        public ClothSphereColliderPair[] sphereColliders
        {
            get { return (ClothSphereColliderPair[])m_SphereColliders.Clone(); }
            set { m_SphereColliders = value == null ? new ClothSphereColliderPair[0] : (ClothSphereColliderPair[])value.Clone(); }
        }
    }

    public static class Physics2D
    {
        private static readonly HashSet<(Collider2D, Collider2D)> s_Ignored = new HashSet<(Collider2D, Collider2D)>();

        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
            if (ignore)
            {
                s_Ignored.Add((collider1, collider2));
                s_Ignored.Add((collider2, collider1));
            }
            else
            {
                s_Ignored.Remove((collider1, collider2));
                s_Ignored.Remove((collider2, collider1));
            }
        }

        public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2)
        {
            return s_Ignored.Contains((collider1, collider2));
        }
    }
}

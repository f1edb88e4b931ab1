// Stand-in for Unity's 2D/3D physics types (Rigidbody2D, colliders, Collision2D, Cloth, Physics2D): they hold
// their values only. No physics is simulated; the host delivers OnTriggerEnter2D itself.
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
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

        public RigidbodyType2D bodyType { get; set; }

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

    public sealed class SphereCollider : Component
    {
    }

    // What OnCollisionEnter2D/OnCollisionExit2D receive; the host delivers none.
    public class Collision2D
    {
        /// <summary>
        /// This has no setter and is never assigned, so it is always null, whereas Unity gives the
        /// other object in the contact.
        /// </summary>
        public GameObject gameObject { get; }
    }

    public struct ClothSphereColliderPair
    {
        public ClothSphereColliderPair(SphereCollider a)
        {
            first = a;
        }

        public SphereCollider first { get; set; }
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
        /// <summary>
        /// The body is empty and the ignore flag is not stored, unlike Unity, which stops contacts
        /// between the two colliders.
        /// </summary>
        public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
        {
        }
    }
}

// Stand-in for the Unity engine (UnityEngine), written for this project: not Unity's code.
// Physics: colliders and bodies hold their settings; there is no simulation and casts hit nothing;
// a character controller stops on the ground below it.
namespace UnityEngine
{
    /// <summary>
    /// Physics queries: there is no physics world, so every cast hits nothing.
    /// </summary>
    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            return false;
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            return new RaycastHit[0];
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            return new RaycastHit[0];
        }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            return false;
        }

        public static bool SphereCast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            return false;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// OverlapPoint always returns null in this stub, unlike Unity, which returns a 2D collider
        /// that overlaps the point on the given layers.
        /// </summary>
        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            return null;
        }
    }

    public struct RaycastHit
    {
        public Transform transform { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; }
        public bool isTrigger { get; set; }

        public Collider()
        {
            enabled = true;
        }

        public Bounds bounds
        {
            // Bounds here are a zero-size box at the transform's position, unlike Unity, where
            // they enclose the collider's shape in world space.
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
    }

    /// <summary>
    /// A character controller: Move moves its transform by the motion. A downward motion stops on
    /// the top of the ground below (an enabled, solid box collider on the "Ground" layer), which
    /// grounds the controller for that move and sends it OnControllerColliderHit; nothing else
    /// is collided with.
    /// </summary>
    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }

        public bool isGrounded { get; private set; }

        public CollisionFlags Move(Vector3 motion)
        {
            float feet = center.y - height * 0.5f;
            float from = transform.position.y + feet;
            Vector3 to = transform.position + motion;
            transform.position = to;
            isGrounded = false;
            if (motion.y >= 0f)
            {
                return CollisionFlags.None;
            }
            ControllerColliderHit hit = null;
            int ground = LayerMask.NameToLayer("Ground");
            foreach (BoxCollider box in FindObjectsOfType<BoxCollider>())
            {
                Vector3 size = Vector3.Scale(box.size, box.transform.lossyScale);
                Bounds bounds = new Bounds(box.transform.TransformPoint(box.center), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z)));
                float top = bounds.max.y;
                // A skin of 0.01 keeps a controller standing on the top it was put on.
                if (box.enabled && !box.isTrigger && box.gameObject.layer == ground && from >= top - 0.01f && to.y + feet < top &&
                    to.x >= bounds.min.x && to.x <= bounds.max.x && to.z >= bounds.min.z && to.z <= bounds.max.z && (hit == null || top > hit.point.y))
                {
                    hit = new ControllerColliderHit { collider = box, point = new Vector3(to.x, top, to.z), normal = Vector3.up };
                }
            }
            if (hit == null)
            {
                return CollisionFlags.None;
            }
            transform.position = new Vector3(to.x, hit.point.y - feet, to.z);
            isGrounded = true;
            SendMessage("OnControllerColliderHit", hit, SendMessageOptions.DontRequireReceiver);
            return CollisionFlags.Below;
        }
    }

    public enum CollisionFlags
    {
        None = 0,
        Sides = 1,
        Above = 2,
        Below = 4
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collider2D : Behaviour
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float drag { get; set; }
        public bool useGravity { get; set; }
        public bool isKinematic { get; set; }
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }

        /// <summary>
        /// The empty body leaves velocity unchanged, unlike Unity, where a VelocityChange force is
        /// added straight to the body's velocity.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
        }
    }

    public enum ForceMode
    {
        VelocityChange = 2
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None,
        Interpolate,
        Extrapolate
    }
}

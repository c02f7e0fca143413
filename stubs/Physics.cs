// Stand-in for Unity's physics and camera: Rigidbody, Collider, BoxCollider, Physics.Raycast, Ray,
// RaycastHit and Camera. Plain: no physics engine. A step moves each body by its forces and drag;
// colliders are boxes, taken along the world axes for trigger overlaps.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float drag;
        public float mass = 1;
        Vector3 force;

        public void AddForce(Vector3 f) => force += f;

        internal void Step(float dt)
        {
            velocity += force / mass * dt;
            velocity *= MathF.Max(0, 1 - drag * dt);
            transform.position += velocity * dt;
            force = Vector3.zero;
        }
    }

    public abstract class Collider : Component
    {
        public bool isTrigger;
        internal abstract Bounds WorldBox();
        internal abstract bool Raycast(Ray ray, out float distance);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // The box scaled and rotated with its object, then boxed again along the world axes.
        internal override Bounds WorldBox()
        {
            Vector3 s = transform.localScale;
            Bounds box = new Bounds(transform.position + transform.rotation * Scale(center, s), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                box.Encapsulate(transform.position + transform.rotation * Scale(center + Scale(corner, size), s));
            }
            return box;
        }

        // Against the box itself, as Unity does: the ray taken into the box's own axes and scale.
        internal override bool Raycast(Ray ray, out float distance)
        {
            Quaternion back = Quaternion.Inverse(transform.rotation);
            Vector3 s = transform.localScale;
            Ray local = new Ray { origin = Unscale(back * (ray.origin - transform.position), s), direction = Unscale(back * ray.direction, s) };
            return new Bounds(center, size).IntersectRay(local, out distance);
        }

        static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Vector3 Unscale(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        // The nearest active collider that the ray meets within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            foreach (Collider c in Player.Components<Collider>())
                if (c.Raycast(ray, out float d) && d <= maxDistance && (hitInfo.collider == null || d < hitInfo.distance))
                    hitInfo = new RaycastHit { collider = c, distance = d };
            return hitInfo.collider != null;
        }

        // Moves the bodies, then OnTriggerStay to both objects of each overlapping pair of which
        // one is a trigger and one has a Rigidbody.
        internal static void Step(float dt)
        {
            Player.Components<Rigidbody>().ForEach(b => b.Step(dt));
            var colliders = Player.Components<Collider>();
            var boxes = colliders.Select(c => c.WorldBox()).ToList();
            var bodies = colliders.Select(c => c.GetComponent<Rigidbody>() != null).ToList();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && (bodies[i] || bodies[j])
                        && boxes[i].Intersects(boxes[j]))
                    {
                        Player.SendAll(a.gameObject, "OnTriggerStay", b);
                        Player.SendAll(b.gameObject, "OnTriggerStay", a);
                    }
                }
        }
    }

    // Perspective, field of view 60 (vertical), an 800 x 600 screen with its origin bottom left,
    // looking along the rotation's forward.
    public class Camera : Behaviour
    {
        public const float width = 800, height = 600;
        public Color backgroundColor;
        public float fieldOfView = 60;

        public static Camera main =>
            GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        float Tan => MathF.Tan(fieldOfView * MathF.PI / 360);

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position,
            transform.rotation * new Vector3((pos.x / width * 2 - 1) * Tan * width / height, (pos.y / height * 2 - 1) * Tan, 1));

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((l.x / (l.z * Tan * width / height) + 1) / 2 * width, (l.y / (l.z * Tan) + 1) / 2 * height, l.z);
        }
    }
}

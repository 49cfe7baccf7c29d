// Stand-in for Unity's 2D physics: bodies moved by gravity and velocity, one-way distance joints, box colliders
// with contact messages and push-out from static colliders, and point and line queries. No solver.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
        public bool isKinematic;
        public float gravityScale = 1f;
        public float mass = 1f;

        internal bool Simulated
        {
            get { return !destroyed && !isKinematic && gameObject.activeInHierarchy; }
        }

        public void AddForce(Vector2 force)
        {
            AddForce(force, ForceMode2D.Force);
        }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            float m = mass > 0f ? mass : 1f;
            velocity += mode == ForceMode2D.Impulse ? force / m : force / m * Time.fixedDeltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        public Rigidbody2D attachedRigidbody
        {
            get { return rigidbody2D; }
        }


        internal virtual bool Contains(Vector2 point)
        {
            return false;
        }

        internal virtual bool Crosses(Vector2 start, Vector2 end, out float fraction)
        {
            fraction = 0f;
            return false;
        }

        internal virtual Rect Bounds
        {
            get { return new Rect(transform.position.x, transform.position.y, 0f, 0f); }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 center;

        Vector2 Local(Vector2 world)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * ((Vector3)world - transform.position);
            Vector3 s = transform.lossyScale;
            return new Vector2(s.x == 0f ? 0f : p.x / s.x, s.y == 0f ? 0f : p.y / s.y) - center;
        }

        internal override bool Contains(Vector2 point)
        {
            Vector2 p = Local(point);
            return Mathf.Abs(p.x) <= size.x / 2f && Mathf.Abs(p.y) <= size.y / 2f;
        }

        internal override bool Crosses(Vector2 start, Vector2 end, out float fraction)
        {
            Vector2 a = Local(start), d = Local(end) - a;
            float enter = 0f, exit = 1f;
            fraction = 0f;
            for (int axis = 0; axis < 2; axis++)
            {
                float origin = axis == 0 ? a.x : a.y, dir = axis == 0 ? d.x : d.y, half = (axis == 0 ? size.x : size.y) / 2f;
                if (Mathf.Abs(dir) < 1e-7f)
                {
                    if (Mathf.Abs(origin) > half)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half - origin) / dir, t2 = (half - origin) / dir;
                enter = Mathf.Max(enter, Mathf.Min(t1, t2));
                exit = Mathf.Min(exit, Mathf.Max(t1, t2));
                if (enter > exit)
                {
                    return false;
                }
            }
            fraction = enter;
            return true;
        }

        internal override Rect Bounds
        {
            get
            {
                float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
                for (int i = 0; i < 4; i++)
                {
                    var corner = new Vector3(center.x + size.x / 2f * (i % 2 == 0 ? -1 : 1), center.y + size.y / 2f * (i < 2 ? -1 : 1), 0f);
                    Vector3 worldCorner = transform.position + transform.rotation * Vector3.Scale(transform.lossyScale, corner);
                    minX = Mathf.Min(minX, worldCorner.x);
                    maxX = Mathf.Max(maxX, worldCorner.x);
                    minY = Mathf.Min(minY, worldCorner.y);
                    maxY = Mathf.Max(maxY, worldCorner.y);
                }
                return new Rect(minX, minY, maxX - minX, maxY - minY);
            }
        }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor;
        public Vector2 connectedAnchor;
    }

    public class DistanceJoint2D : AnchoredJoint2D
    {
        public float distance;
    }

    /// <summary>
    /// Step only acts on distance joints, so this spring joint and the wheel joint below, motor
    /// included, do nothing here, unlike Unity's joints.
    /// </summary>
    public class SpringJoint2D : AnchoredJoint2D
    {
    }

    public struct JointMotor2D
    {
        public float motorSpeed;
        public float maxMotorTorque;
    }

    public class WheelJoint2D : AnchoredJoint2D
    {
        public JointMotor2D motor;
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Collider2D collider;
        public Collider2D otherCollider;
    }

    public class Collision2D
    {
        public Vector2 relativeVelocity;
        public ContactPoint2D[] contacts;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float fraction;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        internal static HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();

        static List<T> Live<T>() where T : Component
        {
            return new List<T>(Object.FindObjectsOfType<T>());
        }

        static List<Collider2D> Colliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (Collider2D c in Live<Collider2D>())
            {
                if (c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                {
                    list.Add(c);
                }
            }
            return list;
        }

        public static Collider2D OverlapPoint(Vector2 point, int layerMask)
        {
            Collider2D best = null;
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (c.Contains(point) && (best == null || c.transform.position.z < best.transform.position.z))
                {
                    best = c;
                }
            }
            return best;
        }

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Colliders(layerMask))
            {
                if (c.Crosses(start, end, out float fraction))
                {
                    hits.Add(new RaycastHit2D { collider = c, fraction = fraction });
                }
            }
            hits.Sort((a, b) => a.fraction.CompareTo(b.fraction));
            return hits.ToArray();
        }

        internal static void Step(float dt)
        {
            // A body's world pose is its own: all poses are worked out first and set parents first,
            // so a parent body's move does not carry a simulated child.
            List<Rigidbody2D> bodies = Live<Rigidbody2D>().FindAll(b => b.Simulated);
            bodies.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            var poses = new List<(Vector3 position, Quaternion rotation)>();
            foreach (Rigidbody2D body in bodies)
            {
                body.velocity += gravity * body.gravityScale * dt;
                poses.Add((body.transform.position + (Vector3)(body.velocity * dt), Quaternion.AngleAxis(body.angularVelocity * dt, Vector3.forward) * body.transform.rotation));
            }
            for (int i = 0; i < bodies.Count; i++)
            {
                bodies[i].transform.position = poses[i].position;
                bodies[i].transform.rotation = poses[i].rotation;
            }
            foreach (DistanceJoint2D joint in Live<DistanceJoint2D>())
            {
                Rigidbody2D body = joint.GetComponent<Rigidbody2D>();
                if (!joint.enabled || body == null || !body.Simulated)
                {
                    continue;
                }
                Vector3 own = joint.transform.TransformPoint(joint.anchor);
                Vector3 other = joint.connectedBody ? joint.connectedBody.transform.TransformPoint(joint.connectedAnchor) : (Vector3)joint.connectedAnchor;
                Vector3 gap = other - own;
                gap.z = 0f;
                if (gap.magnitude > joint.distance)
                {
                    // Only this joint's body is moved, whereas Unity's joint acts on both
                    // connected bodies.
                    body.transform.position += gap - gap.normalized * joint.distance;
                }
                if (joint.connectedBody)
                {
                    // Copies the connected body's velocity outright, which Unity's joint, working
                    // through forces, does not do.
                    body.velocity = joint.connectedBody.velocity;
                }
            }
            Contacts();
        }

        static int Depth(Transform transform)
        {
            int depth = 0;
            for (Transform t = transform.parent; t != null; t = t.parent)
            {
                depth++;
            }
            return depth;
        }

        static void Contacts()
        {
            List<Collider2D> colliders = Live<Collider2D>().FindAll(c => c.enabled);
            var touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
                    // Layers are never checked, so every pair is tested, unlike Unity, which skips
                    // layer pairs turned off in the collision matrix.
                    if (bodyA == bodyB || !((bodyA != null && bodyA.Simulated) || (bodyB != null && bodyB.Simulated)))
                    {
                        continue;
                    }
                    // Overlap is tested on axis-aligned bounds, so a rotated box counts as
                    // touching wherever its bounding rectangle does, whereas Unity tests the
                    // boxes' real outlines.
                    Rect ra = a.Bounds, rb = b.Bounds;
                    float overlapX = Mathf.Min(ra.xMax, rb.xMax) - Mathf.Max(ra.xMin, rb.xMin);
                    float overlapY = Mathf.Min(ra.yMax, rb.yMax) - Mathf.Max(ra.yMin, rb.yMin);
                    if (overlapX <= 0f || overlapY <= 0f)
                    {
                        continue;
                    }
                    touching.Add((a, b));
                    // Only OnCollisionEnter2D is sent, whereas Unity also sends OnCollisionStay2D
                    // while a pair keeps touching and OnCollisionExit2D when it parts.
                    if (!overlapping.Contains((a, b)))
                    {
                        // One contact at the centre of the bounds overlap, whereas Unity reports
                        // points where the colliders' outlines meet.
                        var point = new Vector2(Mathf.Max(ra.xMin, rb.xMin) + overlapX / 2f, Mathf.Max(ra.yMin, rb.yMin) + overlapY / 2f);
                        Vector2 va = bodyA != null ? bodyA.velocity : Vector2.zero, vb = bodyB != null ? bodyB.velocity : Vector2.zero;
                        a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = vb - va, contacts = new[] { new ContactPoint2D { point = point, collider = b, otherCollider = a } } }, SendMessageOptions.DontRequireReceiver);
                        b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = va - vb, contacts = new[] { new ContactPoint2D { point = point, collider = a, otherCollider = b } } }, SendMessageOptions.DontRequireReceiver);
                    }
                    // Only a simulated body against a collider without a body is pushed out,
                    // whereas Unity's solver also separates dynamic bodies from other bodies.
                    if (bodyB == null && bodyA != null && bodyA.Simulated)
                    {
                        PushOut(bodyA, ra, rb);
                    }
                    else if (bodyA == null && bodyB != null && bodyB.Simulated)
                    {
                        PushOut(bodyB, rb, ra);
                    }
                }
            }
            overlapping = touching;
        }

        /// <summary>Moves the body out along the axis of least penetration and stops it on that axis.</summary>
        static void PushOut(Rigidbody2D body, Rect moving, Rect fixedBox)
        {
            bool above = moving.y + moving.height / 2f >= fixedBox.y + fixedBox.height / 2f;
            bool right = moving.x + moving.width / 2f >= fixedBox.x + fixedBox.width / 2f;
            float depthY = above ? fixedBox.yMax - moving.yMin : moving.yMax - fixedBox.yMin;
            float depthX = right ? fixedBox.xMax - moving.xMin : moving.xMax - fixedBox.xMin;
            // No friction or bounciness is applied, unlike Unity, which uses the colliders'
            // physics materials.
            if (depthY <= depthX)
            {
                body.transform.position += new Vector3(0f, above ? depthY : -depthY, 0f);
                body.velocity = new Vector2(body.velocity.x, 0f);
            }
            else
            {
                body.transform.position += new Vector3(right ? depthX : -depthX, 0f, 0f);
                body.velocity = new Vector2(0f, body.velocity.y);
            }
        }
    }
}

// Plain stand-in for Unity's engine: a simple physics world, not a physics engine. Bodies linked by
// joints to a kinematic body move with it; other bodies fall, take forces and keep their velocity;
// spheres and boxes are pushed apart, bounce as their materials say, and report when they start
// touching.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force,
        Impulse,
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezeRotation = 112,
    }

    /// <summary>How two materials' bounciness combine: Maximum wins over Average.</summary>
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Maximum = 3,
    }

    public class PhysicMaterial : Object
    {
        public float bounciness;
        public PhysicMaterialCombine bounceCombine;

        /// <summary>The bounciness of a contact; a collider without a material counts as 0, Average.</summary>
        internal static float Bounce(PhysicMaterial a, PhysicMaterial b)
        {
            float first = a != null ? a.bounciness : 0;
            float second = b != null ? b.bounciness : 0;
            bool maximum = (a != null && a.bounceCombine == PhysicMaterialCombine.Maximum) || (b != null && b.bounceCombine == PhysicMaterialCombine.Maximum);
            return maximum ? Math.Max(first, second) : (first + second) / 2;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;

        private static int _count;
        internal readonly int _id = ++_count;
        internal Vector3 _force;
        internal Rigidbody _anchor;
        internal Rigidbody _group;
        internal Rigidbody _groupAnchor;
        internal Vector3 _offset;
        internal Vector3 _placed;

        public Vector3 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        /// <summary>A force acts over the next step; an impulse changes the velocity at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                _force += force;
            }
        }

        /// <summary>
        /// Pushes away from the centre, which counts as upwardsModifier below itself for the direction;
        /// weaker with distance and nothing past the radius.
        /// </summary>
        public void AddExplosionForce(float force, Vector3 centre, float radius, float upwardsModifier)
        {
            float distance = Vector3.Distance(position, centre);
            if (distance <= radius)
            {
                Vector3 direction = (position - (centre - Vector3.up * upwardsModifier)).normalized;
                AddForce(direction * force * (1 - distance / radius));
            }
        }
    }

    public class Collider : Component
    {
        private static int _count;
        internal readonly int _id = ++_count;

        public bool enabled = true;
        public bool isTrigger;
        public PhysicMaterial material;

        /// <summary>
        /// Only the collider's own GameObject is searched, while Unity also finds a Rigidbody on a
        /// parent.
        /// </summary>
        public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody;
        /// <summary>
        /// The axis is never read: joints here have no limits or hinge motion, only holding linked
        /// bodies at a fixed offset from a kinematic body and leaving other groups unconstrained,
        /// while Unity's joints constrain bodies according to their type.
        /// </summary>
        public Vector3 axis;
    }

    public class HingeJoint : Joint
    {
    }

    public class Collision
    {
        /// <summary>
        /// Only the other collider is set, while Unity's Collision also carries contacts, impulse
        /// and relativeVelocity.
        /// </summary>
        public Collider collider { get; internal set; }
        public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public static class Physics
    {
        /// <summary>
        /// Read-only here, whereas Unity's Physics.gravity can be set.
        /// </summary>
        public static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        private const float TouchDistance = 0.01f;

        private static HashSet<long> _touching = new HashSet<long>();

        /// <summary>Enabled colliders that reach into the sphere.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            var found = new List<Collider>();
            foreach (var shape in Shapes())
            {
                if (shape.DistanceTo(position) < radius)
                {
                    found.Add(shape.Collider);
                }
            }
            return found.ToArray();
        }

        private class Shape
        {
            public Collider Collider;
            public Rigidbody Body;
            public bool Free;
            public Vector3 Centre;
            public float Radius;
            public Vector3 HalfSize;
            public Quaternion Rotation;
            public Vector3 Min;
            public Vector3 Max;

            public bool IsSphere { get { return Collider is SphereCollider; } }

            /// <summary>From the point to the shape's surface, 0 inside.</summary>
            public float DistanceTo(Vector3 point)
            {
                return IsSphere ? Math.Max(0, Vector3.Distance(point, Centre) - Radius) : Vector3.Distance(point, ClosestPoint(point));
            }

            public Vector3 ClosestPoint(Vector3 point)
            {
                Vector3 local = Quaternion.Inverse(Rotation) * (point - Centre);
                local = new Vector3(Mathf.Clamp(local.x, -HalfSize.x, HalfSize.x), Mathf.Clamp(local.y, -HalfSize.y, HalfSize.y), Mathf.Clamp(local.z, -HalfSize.z, HalfSize.z));
                return Centre + Rotation * local;
            }
        }

        private static List<Shape> Shapes()
        {
            var shapes = new List<Shape>();
            foreach (var go in Engine.Objects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                foreach (var component in go._components)
                {
                    var collider = component as Collider;
                    if (collider == null || !collider.enabled || collider._destroyed)
                    {
                        continue;
                    }
                    var shape = new Shape { Collider = collider, Body = go.rigidbody, Centre = go.transform.position, Rotation = go.transform.rotation };
                    Vector3 scale = go.transform.lossyScale;
                    scale = new Vector3(Math.Abs(scale.x), Math.Abs(scale.y), Math.Abs(scale.z));
                    Vector3 extent;
                    if (collider is SphereCollider sphere)
                    {
                        shape.Radius = sphere.radius * Math.Max(scale.x, Math.Max(scale.y, scale.z));
                        extent = Vector3.one * shape.Radius;
                    }
                    else
                    {
                        shape.HalfSize = Vector3.Scale(((BoxCollider)collider).size, scale) / 2;
                        extent = Vector3.zero;
                        foreach (var axis in new[] { Vector3.right, Vector3.up, Vector3.forward })
                        {
                            Vector3 a = shape.Rotation * Vector3.Scale(axis, shape.HalfSize);
                            extent += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
                        }
                    }
                    shape.Min = shape.Centre - extent;
                    shape.Max = shape.Centre + extent;
                    shapes.Add(shape);
                }
            }
            return shapes;
        }

        /// <summary>One step: moves the bodies, pushes overlaps apart, then reports new contacts.</summary>
        internal static void Step(float dt)
        {
            // Bodies never rotate in this stub: neither contacts nor forces change rotation or
            // give angular velocity as they would in Unity, and contacts apply no friction.
            var bodies = new List<Rigidbody>();
            var joints = new List<Joint>();
            foreach (var go in Engine.Objects)
            {
                if (go.activeInHierarchy)
                {
                    foreach (var component in go._components)
                    {
                        if (component is Rigidbody body && !body._destroyed)
                        {
                            bodies.Add(body);
                        }
                        else if (component is Joint joint && !joint._destroyed && joint.connectedBody != null && joint.connectedBody.gameObject._inScene && joint.connectedBody.gameObject.activeInHierarchy)
                        {
                            joints.Add(joint);
                        }
                    }
                }
            }

            // Bodies linked by joints form a group; a group that holds a kinematic body moves with it.
            foreach (var body in bodies)
            {
                body._group = body;
                body._groupAnchor = null;
            }
            var linked = new HashSet<long>();
            foreach (var joint in joints)
            {
                var own = joint.rigidbody;
                if (own != null)
                {
                    Find(own)._group = Find(joint.connectedBody);
                    linked.Add(Key(own._id, joint.connectedBody._id));
                }
            }
            foreach (var body in bodies)
            {
                if (body.isKinematic && Find(body)._groupAnchor == null)
                {
                    Find(body)._groupAnchor = body;
                }
            }
            var held = new HashSet<Rigidbody>();
            var anchorPositions = new Dictionary<Rigidbody, Vector3>();
            foreach (var body in bodies)
            {
                if (body.isKinematic)
                {
                    continue;
                }
                var kinematic = Find(body)._groupAnchor;
                if (kinematic != null)
                {
                    // The offset from the kinematic body is kept, and taken anew when a script moved
                    // the body since the last step.
                    held.Add(body);
                    if (!anchorPositions.TryGetValue(kinematic, out var anchorPosition))
                    {
                        anchorPositions[kinematic] = anchorPosition = kinematic.position;
                    }
                    Vector3 position = body.position;
                    if (body._anchor != kinematic || (position - body._placed).sqrMagnitude > 1e-8f)
                    {
                        body._anchor = kinematic;
                        body._offset = position - anchorPosition;
                    }
                    if ((anchorPosition + body._offset - position).sqrMagnitude > 0)
                    {
                        body.position = anchorPosition + body._offset;
                        position = body.position;
                    }
                    body._placed = position;
                    body.velocity = Vector3.zero;
                }
                else
                {
                    body._anchor = null;
                    Vector3 acceleration = body._force / body.mass + (body.useGravity ? gravity : Vector3.zero);
                    body.velocity += acceleration * dt;
                    body.position += body.velocity * dt;
                }
                body._force = Vector3.zero;
            }
            var shapes = Shapes();
            foreach (var shape in shapes)
            {
                shape.Free = shape.Body != null && !shape.Body.isKinematic && !held.Contains(shape.Body);
            }
            shapes.Sort((a, b) => a.Min.z.CompareTo(b.Min.z));
            var touching = new HashSet<long>();
            var events = new List<Shape[]>();
            for (int i = 0; i < shapes.Count; i++)
            {
                var first = shapes[i];
                for (int j = i + 1; j < shapes.Count && shapes[j].Min.z <= first.Max.z + TouchDistance; j++)
                {
                    var second = shapes[j];
                    // Bodies joined by a joint do not collide, as in Unity.
                    if ((first.Body == null && second.Body == null) || first.Collider.gameObject == second.Collider.gameObject
                        || (!first.IsSphere && !second.IsSphere)
                        || second.Min.x > first.Max.x + TouchDistance || first.Min.x > second.Max.x + TouchDistance
                        || second.Min.y > first.Max.y + TouchDistance || first.Min.y > second.Max.y + TouchDistance
                        || (first.Body != null && second.Body != null && linked.Contains(Key(first.Body._id, second.Body._id))))
                    {
                        // Among the pairs skipped here are any two boxes, which in Unity would
                        // collide with each other.
                        continue;
                    }
                    // a is a sphere; the normal points from b to a.
                    var a = first.IsSphere ? first : second;
                    var b = first.IsSphere ? second : first;
                    Vector3 closest = b.IsSphere ? b.Centre + (a.Centre - b.Centre).normalized * b.Radius : b.ClosestPoint(a.Centre);
                    Vector3 offset = a.Centre - closest;
                    float gap = b.IsSphere ? Vector3.Distance(a.Centre, b.Centre) - a.Radius - b.Radius : offset.magnitude - a.Radius;
                    Vector3 normal = offset.magnitude > 1e-5f ? offset.normalized : (b.IsSphere ? Vector3.up : FaceNormal(b, a.Centre));
                    if (!b.IsSphere && offset.magnitude <= 1e-5f)
                    {
                        gap = -a.Radius - Depth(b, a.Centre);
                    }
                    if (gap > TouchDistance)
                    {
                        continue;
                    }
                    long key = Key(a.Collider._id, b.Collider._id);
                    touching.Add(key);
                    if (gap < 0 && !a.Collider.isTrigger && !b.Collider.isTrigger)
                    {
                        Separate(a, b, normal, -gap);
                    }
                    if (!_touching.Contains(key))
                    {
                        events.Add(new[] { a, b });
                    }
                }
            }
            // Only new contacts are reported, while Unity also sends Stay and Exit messages for
            // pairs that keep touching or part.
            _touching = touching;

            foreach (var pair in events)
            {
                Report(pair[0], pair[1]);
            }
        }

        private static Rigidbody Find(Rigidbody body)
        {
            while (body._group != body)
            {
                body._group = body._group._group;
                body = body._group;
            }
            return body;
        }

        private static Vector3 FaceNormal(Shape box, Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(box.Rotation) * (point - box.Centre);
            Vector3 room = box.HalfSize - new Vector3(Math.Abs(local.x), Math.Abs(local.y), Math.Abs(local.z));
            Vector3 axis = room.x < room.y && room.x < room.z ? new Vector3(Math.Sign(local.x), 0, 0)
                : room.y < room.z ? new Vector3(0, Math.Sign(local.y), 0) : new Vector3(0, 0, Math.Sign(local.z));
            return box.Rotation * axis;
        }

        private static float Depth(Shape box, Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(box.Rotation) * (point - box.Centre);
            Vector3 room = box.HalfSize - new Vector3(Math.Abs(local.x), Math.Abs(local.y), Math.Abs(local.z));
            return Math.Min(room.x, Math.Min(room.y, room.z));
        }

        /// <summary>
        /// Free bodies leave the overlap; the speed that drove them in turns back out, scaled by the
        /// contact's bounciness (none at 0, all at 1).
        /// </summary>
        private static void Separate(Shape a, Shape b, Vector3 normal, float depth)
        {
            float bounce = PhysicMaterial.Bounce(a.Collider.material, b.Collider.material);
            if (a.Free && b.Free)
            {
                Push(a.Body, normal, depth / 2, bounce);
                Push(b.Body, -normal, depth / 2, bounce);
            }
            else if (a.Free)
            {
                Push(a.Body, normal, depth, bounce);
            }
            else if (b.Free)
            {
                Push(b.Body, -normal, depth, bounce);
            }
        }

        private static void Push(Rigidbody body, Vector3 normal, float depth, float bounce)
        {
            body.position += normal * depth;
            float into = Vector3.Dot(body.velocity, normal);
            if (into < 0)
            {
                body.velocity -= normal * into * (1 + bounce);
            }
        }

        /// <summary>OnTriggerEnter on both when either is a trigger, else OnCollisionEnter, the moving body's first.</summary>
        private static void Report(Shape a, Shape b)
        {
            if (a.Collider.isTrigger || b.Collider.isTrigger)
            {
                Engine.SendToObject(a.Collider.gameObject, "OnTriggerEnter", b.Collider);
                Engine.SendToObject(b.Collider.gameObject, "OnTriggerEnter", a.Collider);
                return;
            }
            float speedA = a.Body != null ? a.Body.velocity.sqrMagnitude : 0;
            float speedB = b.Body != null ? b.Body.velocity.sqrMagnitude : 0;
            if (speedB > speedA || (!a.Free && b.Free))
            {
                var swap = a;
                a = b;
                b = swap;
            }
            // Collision messages go out here even when neither body is free, such as a kinematic
            // body against a static collider, a pair for which Unity sends no collision messages.
            Engine.SendToObject(a.Collider.gameObject, "OnCollisionEnter", new Collision { collider = b.Collider });
            Engine.SendToObject(b.Collider.gameObject, "OnCollisionEnter", new Collision { collider = a.Collider });
        }

        private static long Key(int a, int b)
        {
            return a < b ? ((long)a << 32) | (uint)b : ((long)b << 32) | (uint)a;
        }
    }
}

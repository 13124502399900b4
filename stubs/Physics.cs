// Stand-in for the Unity engine's 2D physics (not the engine): axis-aligned boxes and circles
// (rays meet a box turned about z), gravity, push-out from static solids, trigger and collision
// messages, layers that ignore each other, and queries. Kept plain.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public abstract class Collider2D : Behaviour
    {
        private static int nextId;
        internal int id = nextId++;
        public bool isTrigger;
        public Vector2 offset;

        internal Vector2 center
        {
            get
            {
                Vector3 scale = transform.localScale;
                return (Vector2)transform.position + new Vector2(offset.x * Math.Abs(scale.x), offset.y * Math.Abs(scale.y));
            }
        }

        /// <summary>Half the width and height of the shape's box.</summary>
        internal abstract Vector2 extents { get; }
        internal virtual float radius2D => -1;

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D body = t.GetComponent<Rigidbody2D>();
                    if (body != null)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        internal bool usable => enabled && gameObject.activeInHierarchy;

        /// <summary>The point of this shape nearest to p.</summary>
        internal Vector2 Closest(Vector2 p)
        {
            Vector2 c = center;
            if (radius2D >= 0)
            {
                Vector2 d = p - c;
                return d.magnitude <= radius2D ? p : c + d.normalized * radius2D;
            }
            Vector2 e = extents;
            return new Vector2(Mathf.Clamp(p.x, c.x - e.x, c.x + e.x), Mathf.Clamp(p.y, c.y - e.y, c.y + e.y));
        }

        internal bool Overlaps(Collider2D other)
        {
            const float touch = 0.01f;
            if (radius2D >= 0)
            {
                return (other.Closest(center) - center).magnitude <= radius2D + touch;
            }
            if (other.radius2D >= 0)
            {
                return other.Overlaps(this);
            }
            Vector2 d = other.center - center;
            return Math.Abs(d.x) <= extents.x + other.extents.x + touch && Math.Abs(d.y) <= extents.y + other.extents.y + touch;
        }

        internal override Component Copy()
        {
            Collider2D copy = (Collider2D)base.Copy();
            copy.id = nextId++;
            return copy;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override Vector2 extents => new Vector2(size.x * Math.Abs(transform.localScale.x), size.y * Math.Abs(transform.localScale.y)) / 2;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override float radius2D => radius * Math.Max(Math.Abs(transform.localScale.x), Math.Abs(transform.localScale.y));
        internal override Vector2 extents => new Vector2(radius2D, radius2D);
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
        public float mass = 1;

        public void AddForce(Vector2 force) => velocity += force * Time.fixedDeltaTime / mass;
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
        internal static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();
        internal static readonly Dictionary<(int, int), (Collider2D, Collider2D, bool)> touching = new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();

        private static (int, int) Key(Collider2D a, Collider2D b) => a.id < b.id ? (a.id, b.id) : (b.id, a.id);
        private static (int, int) Key(int layer1, int layer2) => (Math.Min(layer1, layer2), Math.Max(layer1, layer2));

        public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true)
        {
            if (ignore)
            {
                ignored.Add(Key(a, b));
            }
            else
            {
                ignored.Remove(Key(a, b));
            }
        }

        /// <summary>The project settings' layer collision matrix: such layers send no messages and don't push.</summary>
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                ignoredLayers.Add(Key(layer1, layer2));
            }
            else
            {
                ignoredLayers.Remove(Key(layer1, layer2));
            }
        }

        private static bool Apart(Collider2D a, Collider2D b) =>
            ignored.Contains(Key(a, b)) || ignoredLayers.Contains(Key(a.gameObject.layer, b.gameObject.layer));

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius) =>
            Colliders().Where(c => (c.Closest(point) - point).magnitude <= radius).ToArray();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            direction = direction.normalized;
            RaycastHit2D nearest = new RaycastHit2D { distance = float.MaxValue };
            foreach (Collider2D collider in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                // A box turns with its transform about z: the ray is taken into the box's own axes.
                Quaternion turn = collider.radius2D < 0 ? collider.transform.rotation : Quaternion.identity;
                Quaternion back = new Quaternion(-turn.x, -turn.y, -turn.z, turn.w);
                // A circle is tested as its bounding square with no turn, so a ray passing near a
                // corner of that square reports a hit that Unity's circle would not.
                Vector2 from = back * (Vector3)(origin - collider.center);
                Vector2 along = back * (Vector3)direction;
                Vector2 e = collider.extents;
                float enter = 0;
                float exit = distance;
                Vector2 normal = -along;
                bool hit = true;
                for (int axis = 0; axis < 2 && hit; axis++)
                {
                    float o = axis == 0 ? from.x : from.y;
                    float d = axis == 0 ? along.x : along.y;
                    float max = axis == 0 ? e.x : e.y;
                    if (Math.Abs(d) < 1e-6f)
                    {
                        hit = o >= -max && o <= max;
                        continue;
                    }
                    float t1 = (-max - o) / d;
                    float t2 = (max - o) / d;
                    if (Math.Min(t1, t2) > enter)
                    {
                        enter = Math.Min(t1, t2);
                        normal = axis == 0 ? new Vector2(-Math.Sign(d), 0) : new Vector2(0, -Math.Sign(d));
                    }
                    exit = Math.Min(exit, Math.Max(t1, t2));
                    hit = enter <= exit;
                }
                if (hit && enter < nearest.distance)
                {
                    nearest = new RaycastHit2D { collider = collider, point = origin + direction * enter, normal = turn * (Vector3)normal, distance = enter };
                }
            }
            return nearest.collider == null ? new RaycastHit2D() : nearest;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) => Raycast(start, end - start, (end - start).magnitude, layerMask);

        private static List<Collider2D> Colliders() =>
            Engine.objects.SelectMany(g => g.components).OfType<Collider2D>().Where(c => c.usable).ToList();

        /// <summary>Moves the bodies, pushes them out of static solids, then sends the messages.</summary>
        internal static void Step()
        {
            List<Collider2D> colliders = Colliders();
            foreach (Rigidbody2D body in Engine.objects.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody2D>()).Where(b => b != null).ToList())
            {
                body.velocity += new Vector2(0, -9.81f) * body.gravityScale * Time.fixedDeltaTime;
                body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
                foreach (Collider2D own in body.gameObject.components.OfType<Collider2D>().Where(c => c.usable && !c.isTrigger))
                {
                    // Only colliders with no body push a body out, so two bodies pass through each
                    // other; in Unity two dynamic bodies collide.
                    foreach (Collider2D other in colliders.Where(c => !c.isTrigger && c.gameObject != body.gameObject && c.attachedRigidbody == null && !Apart(own, c)))
                    {
                        PushOut(body, own, other);
                    }
                }
            }
            Dictionary<(int, int), (Collider2D, Collider2D, bool)> now = new Dictionary<(int, int), (Collider2D, Collider2D, bool)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody;
                    Rigidbody2D bodyB = b.attachedRigidbody;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Solid pairs count only when exactly one side has a body, so two bodies never
                    // send each other collision messages, unlike Unity.
                    bool paired = trigger ? bodyA != null || bodyB != null : (bodyA == null) != (bodyB == null);
                    if (paired && a.gameObject != b.gameObject && !Apart(a, b) && a.Overlaps(b))
                    {
                        now[Key(a, b)] = (a, b, trigger);
                    }
                }
            }
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D, bool)> pair in now)
            {
                (Collider2D a, Collider2D b, bool trigger) = pair.Value;
                bool entered = !touching.ContainsKey(pair.Key);
                if (trigger)
                {
                    Send(entered ? "OnTriggerEnter2D" : "OnTriggerStay2D", a, b, false);
                }
                else if (entered)
                {
                    Send("OnCollisionEnter2D", a, b, true);
                }
            }
            // Only trigger pairs get an exit message, and solid pairs never get a stay message,
            // while Unity also sends OnCollisionStay2D and OnCollisionExit2D.
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D, bool)> pair in touching.Where(p => !now.ContainsKey(p.Key) && p.Value.Item3))
            {
                Send("OnTriggerExit2D", pair.Value.Item1, pair.Value.Item2, false);
            }
            touching.Clear();
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D, bool)> pair in now)
            {
                touching[pair.Key] = pair.Value;
            }
        }

        private static void PushOut(Rigidbody2D body, Collider2D own, Collider2D other)
        {
            Vector2 d = own.center - other.center;
            float overlapX = own.extents.x + other.extents.x - Math.Abs(d.x);
            float overlapY = own.extents.y + other.extents.y - Math.Abs(d.y);
            if (overlapX <= 0 || overlapY <= 0)
            {
                return;
            }
            if (overlapX < overlapY)
            {
                float side = d.x < 0 ? -1 : 1;
                body.transform.position += new Vector3(side * overlapX, 0, 0);
                body.velocity.x = body.velocity.x * side < 0 ? 0 : body.velocity.x;
            }
            else
            {
                float side = d.y < 0 ? -1 : 1;
                body.transform.position += new Vector3(0, side * overlapY, 0);
                body.velocity.y = body.velocity.y * side < 0 ? 0 : body.velocity.y;
            }
        }

        private static void Send(string message, Collider2D a, Collider2D b, bool collision)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { (a, b), (b, a) })
            {
                foreach (MonoBehaviour behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToArray())
                {
                    // A behaviour that is disabled or not yet started gets no message here; Unity
                    // also sends trigger and collision messages to disabled behaviours.
                    if (behaviour.live)
                    {
                        behaviour.Send(message, collision ? new Collision2D { collider = other } : other);
                    }
                }
            }
        }
    }
}

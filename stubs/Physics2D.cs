// Stand-in for Unity's 2D physics, written from the scripts' own calls: axis-aligned boxes, gravity,
// blocking by static solids, triggers, raycasts and circle overlaps. No renderer and no real physics engine.
namespace UnityEngine;

public class Rigidbody2D : Component
{
    public Vector2 velocity;
    public float gravityScale = 1;
    public float mass = 1;
    /// <summary>Linear drag, as the inspector sets it.</summary>
    public float drag;
    /// <summary>The ground material's friction, slowing x while resting on a solid.</summary>
    public float friction;

    public Vector2 position
    {
        get => transform.position;
        set => transform.position = value;
    }

    public void AddForce(Vector2 force) => velocity += force * (Time.fixedDeltaTime / mass);
}

/// <summary>Every collider is an axis-aligned box of size, scaled by its object's scale.</summary>
public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 size = Vector2.one;
    internal virtual Vector2 Size => size;

    internal Vector2 Min => (Vector2)transform.position - Half;
    internal Vector2 Max => (Vector2)transform.position + Half;
    Vector2 Half => new(Size.x * MathF.Abs(transform.localScale.x) / 2, Size.y * MathF.Abs(transform.localScale.y) / 2);

    internal bool Overlaps(Collider2D o) => Min.x < o.Max.x && o.Min.x < Max.x && Min.y < o.Max.y && o.Min.y < Max.y;
}

public class BoxCollider2D : Collider2D { }

public class CapsuleCollider2D : Collider2D { }

/// <summary>Taken as the square around the circle.</summary>
public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
    internal override Vector2 Size => new(2 * radius, 2 * radius);
}

public struct RaycastHit2D
{
    public Collider2D collider;
    public float distance;
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
}

public static class Physics2D
{
    internal static HashSet<(Collider2D, Collider2D)> contacts = new();

    static List<Collider2D> Colliders(int mask = -1) =>
        Engine.All<Collider2D>().Where(c => c.enabled && (mask & (1 << c.gameObject.layer)) != 0).ToList();

    /// <summary>Nearest collider on the layers of layerMask that the ray meets within distance.</summary>
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
    {
        var d = direction.normalized;
        var best = new RaycastHit2D { distance = distance };
        foreach (var c in Colliders(layerMask))
        {
            float near = 0, far = distance;
            foreach (var (o, v, lo, hi) in new[] { (origin.x, d.x, c.Min.x, c.Max.x), (origin.y, d.y, c.Min.y, c.Max.y) })
            {
                if (v == 0)
                {
                    if (o < lo || o > hi)
                        far = -1;
                    continue;
                }
                float t1 = (lo - o) / v, t2 = (hi - o) / v;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            if (near <= far && near <= best.distance)
                best = new RaycastHit2D { collider = c, distance = near };
        }
        return best;
    }

    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
        Colliders(layerMask).Where(c =>
        {
            var nearest = new Vector2(Math.Clamp(point.x, c.Min.x, c.Max.x), Math.Clamp(point.y, c.Min.y, c.Max.y));
            return Vector2.Distance(point, nearest) <= radius;
        }).ToArray();

    public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1) =>
        OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

    /// <summary>One fixed step: move each body axis by axis, then send the trigger messages.</summary>
    internal static void Step()
    {
        float dt = Time.fixedDeltaTime;
        var solids = Colliders().Where(c => !c.isTrigger).ToList();
        // Only colliders of objects without a Rigidbody2D block a body, so two bodies pass through
        // each other, unlike Unity, where dynamic bodies collide.
        var walls = solids.Where(c => !c.GetComponent<Rigidbody2D>()).ToList();
        foreach (var rb in Engine.All<Rigidbody2D>())
        {
            var own = solids.Where(c => c.gameObject == rb.gameObject).ToList();
            rb.velocity.y -= 9.81f * rb.gravityScale * dt;
            rb.velocity *= 1 / (1 + rb.drag * dt);
            for (int axis = 0; axis < 2; axis++)
            {
                var start = rb.transform.position;
                var step = axis == 0 ? new Vector3(rb.velocity.x * dt, 0) : new Vector3(0, rb.velocity.y * dt);
                rb.transform.position = start + step;
                if (!own.Any(c => walls.Any(c.Overlaps)))
                    continue;
                rb.transform.position = start;
                if (axis == 0)
                    rb.velocity.x = 0;
                else
                {
                    float grip = rb.friction * 9.81f * rb.gravityScale * dt;
                    if (rb.velocity.y < 0)
                        rb.velocity.x -= Math.Clamp(rb.velocity.x, -grip, grip);
                    rb.velocity.y = 0;
                }
            }
        }

        var all = Colliders();
        var now = new List<(Collider2D, Collider2D)>();
        foreach (var a in all)
            foreach (var b in all)
                if (a.id < b.id && (a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b))
                    now.Add((a, b));
        var before = contacts;
        contacts = new(now);
        foreach (var (a, b) in now)
        {
            if (!before.Contains((a, b)))
                Pair(a, b, "OnTriggerEnter2D");
            Pair(a, b, "OnTriggerStay2D");
        }
        foreach (var (a, b) in before.Where(p => !contacts.Contains(p)))
            Pair(a, b, "OnTriggerExit2D");
    }

    static void Pair(Collider2D a, Collider2D b, string message)
    {
        Engine.Send(a.gameObject, message, b);
        Engine.Send(b.gameObject, message, a);
    }
}

// Replaces the A* Pathfinding Project's Seeker and Path, written from EnemyMoving's calls: a grid A*
// over 1-unit cells, run at once when asked.
using UnityEngine;

namespace Pathfinding;

public class Path
{
    public bool error;
    public List<Vector3> vectorPath = new();
}

public delegate void OnPathDelegate(Path p);

public class Seeker : Behaviour
{
    /// <summary>How far around start and end the search may go, in cells.</summary>
    const int margin = 10;

    /// <summary>A search runs within StartPath and is over when it returns.</summary>
    public bool IsDone() => true;

    /// <summary>
    /// A* over 1-unit cells with 8 neighbours, a cell blocked where a solid collider of an object
    /// with no Rigidbody2D covers its centre; calls back with start, the cell centres and end, or
    /// with error set when no route exists.
    /// </summary>
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
    {
        var walls = Engine.All<Collider2D>().Where(c => c.enabled && !c.isTrigger && !c.GetComponent<Rigidbody2D>()).ToList();
        (int, int) Cell(Vector3 p) => ((int)MathF.Floor(p.x), (int)MathF.Floor(p.y));
        Vector2 Centre((int x, int y) c) => new(c.x + 0.5f, c.y + 0.5f);
        var (from, to) = (Cell(start), Cell(end));
        int lo_x = Math.Min(from.Item1, to.Item1) - margin, hi_x = Math.Max(from.Item1, to.Item1) + margin;
        int lo_y = Math.Min(from.Item2, to.Item2) - margin, hi_y = Math.Max(from.Item2, to.Item2) + margin;
        bool Open((int x, int y) c) => c.x >= lo_x && c.x <= hi_x && c.y >= lo_y && c.y <= hi_y
            && !walls.Any(w => w.Min.x <= c.x + 0.5f && c.x + 0.5f <= w.Max.x && w.Min.y <= c.y + 0.5f && c.y + 0.5f <= w.Max.y);

        var cost = new Dictionary<(int, int), float> { [from] = 0 };
        var came = new Dictionary<(int, int), (int, int)>();
        var open = new PriorityQueue<(int x, int y), float>();
        open.Enqueue(from, 0);
        var path = new Path { error = true };
        while (open.TryDequeue(out var cell, out _))
        {
            if (cell == to)
            {
                path.error = false;
                for (var c = to; c != from; c = came[c])
                    path.vectorPath.Insert(0, Centre(c));
                path.vectorPath.Insert(0, start);
                path.vectorPath.Add(end);
                break;
            }
            for (int dx = -1; dx <= 1; dx++)
                for (int dy = -1; dy <= 1; dy++)
                {
                    var next = (cell.x + dx, cell.y + dy);
                    float g = cost[cell] + MathF.Sqrt(dx * dx + dy * dy);
                    if (next == cell || !Open(next) || cost.TryGetValue(next, out var known) && known <= g)
                        continue;
                    cost[next] = g;
                    came[next] = cell;
                    open.Enqueue(next, g + Vector2.Distance(Centre(next), Centre(to)));
                }
        }
        callback?.Invoke(path);
        return path;
    }
}

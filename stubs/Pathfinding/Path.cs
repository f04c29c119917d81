// Stand-in for the A* Pathfinding Project (Path, FleePath): not the real library.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Which nodes a path may use.</summary>
    public class TraversalConstraint
    {
        public BlockManager.TraversalProvider traversalProvider;
    }

    public abstract class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public TraversalConstraint traversalConstraint = new TraversalConstraint();

        private bool calculated;

        /// <summary>True when no path was found.</summary>
        public bool error { get; private set; }

        /// <summary>Works the path out now, if it is not done yet.</summary>
        public void BlockUntilCalculated()
        {
            if (calculated)
            {
                return;
            }
            calculated = true;
            vectorPath = Calculate();

            // There is no graph to route around blocked nodes: the path fails when it ends on one.
            var provider = traversalConstraint.traversalProvider;
            error = provider != null && provider.IsBlocked(vectorPath[vectorPath.Count - 1]);
        }

        protected abstract List<Vector3> Calculate();
    }

    /// <summary>A path away from a point: one straight leg.</summary>
    public class FleePath : Path
    {
        public float aimStrength;
        public int spread;

        private Vector3 start;
        private Vector3 avoid;
        private int length;

        /// <summary>
        /// A path from start, directly away from avoid (horizontally), length / 1000 units long (the length is
        /// in thousandths of a unit, as A*'s path costs).
        /// </summary>
        public static FleePath Construct(Vector3 start, Vector3 avoid, int length)
        {
            return new FleePath { start = start, avoid = avoid, length = length };
        }

        protected override List<Vector3> Calculate()
        {
            var away = start - avoid;
            away.y = 0;
            // Standing right on the point to avoid: any way is away, so it takes forward.
            var direction = away.sqrMagnitude > 0 ? away.normalized : Vector3.forward;
            return new List<Vector3> { start, start + direction * (length / 1000f) };
        }
    }
}

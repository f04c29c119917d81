// Stand-in for the A* Pathfinding Project (AIPath: the agent that follows paths): not the real library.
using System;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Moves its object straight toward the end of its path at maxSpeed, horizontally (through its
    /// CharacterController when that is enabled), facing the way it goes. There is no graph: a search for the
    /// destination is one straight leg, and with canSearch the agent searches again each frame.
    /// </summary>
    public class AIPath : MonoBehaviour
    {
        /// <summary>Slack for float rounding when comparing distances.</summary>
        private const float Tolerance = 0.001f;

        public float maxSpeed = 1;
        public float endReachedDistance = 0.2f;
        public bool canSearch = true;
        public bool simulateMovement = true;

        /// <summary>Where the agent should go; positive infinity means nowhere.</summary>
        public Vector3 destination = Vector3.positiveInfinity;

        /// <summary>The end of the path being followed; positive infinity when there is none.</summary>
        [NonSerialized] private Vector3 target = Vector3.positiveInfinity;

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>Within endReachedDistance of the destination, horizontally.</summary>
        public bool reachedDestination => !IsNone(destination) && HorizontalDistance(transform.position, destination) <= endReachedDistance + Tolerance;

        /// <summary>Heads for the destination (none stops the agent).</summary>
        public void SearchPath()
        {
            target = destination;
        }

        /// <summary>Follows the path to its last point; null clears the path and the agent stops.</summary>
        public void SetPath(Path path, bool updateDestinationFromPath = true)
        {
            if (path == null)
            {
                target = Vector3.positiveInfinity;
                return;
            }

            path.BlockUntilCalculated();
            if (path.error)
            {
                target = Vector3.positiveInfinity;
                return;
            }

            target = path.vectorPath[path.vectorPath.Count - 1];
            if (updateDestinationFromPath)
            {
                destination = target;
            }
        }

        private void Update()
        {
            if (canSearch)
            {
                SearchPath();
            }

            if (!simulateMovement || IsNone(target))
            {
                return;
            }

            var position = transform.position;
            var way = target - position;
            way.y = 0;
            float distance = way.magnitude;
            if (distance <= endReachedDistance + Tolerance)
            {
                return;
            }

            var motion = distance <= maxSpeed * Time.deltaTime ? way : way / distance * (maxSpeed * Time.deltaTime);
            var controller = GetComponent<CharacterController>();
            if (controller != null && controller.enabled)
            {
                controller.Move(motion);
            }
            else
            {
                transform.position = position + motion;
            }

            transform.rotation = Quaternion.LookRotation(way);
        }

        private static bool IsNone(Vector3 point)
        {
            return float.IsInfinity(point.x) || float.IsInfinity(point.y) || float.IsInfinity(point.z);
        }

        private static float HorizontalDistance(Vector3 a, Vector3 b)
        {
            var d = a - b;
            d.y = 0;
            return d.magnitude;
        }
    }
}

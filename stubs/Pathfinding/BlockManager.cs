// Stand-in for the A* Pathfinding Project (BlockManager, SingleNodeBlocker: blocked nodes): not the real library.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>Keeps which node (on a grid of 1 unit) each SingleNodeBlocker blocks.</summary>
    public class BlockManager : MonoBehaviour
    {
        public enum BlockMode
        {
            OnlySelectedNodes,
            AllExceptSelector
        }

        /// <summary>Blocked node (x, z rounded to the grid) -> its blocker.</summary>
        public Dictionary<(int x, int z), SingleNodeBlocker> BlockedNodes { get; } = new Dictionary<(int x, int z), SingleNodeBlocker>();

        internal static (int x, int z) NodeAt(Vector3 position)
        {
            return ((int)Math.Round(position.x, MidpointRounding.AwayFromZero), (int)Math.Round(position.z, MidpointRounding.AwayFromZero));
        }

        /// <summary>Which of the manager's blocked nodes a path may not use.</summary>
        public class TraversalProvider
        {
            private readonly BlockManager manager;
            private readonly BlockMode mode;
            private readonly List<SingleNodeBlocker> selector;

            public TraversalProvider(BlockManager manager, BlockMode mode, List<SingleNodeBlocker> selector)
            {
                this.manager = manager;
                this.mode = mode;
                this.selector = selector;
            }

            /// <summary>
            /// OnlySelectedNodes: blocked when a blocker of the selector is on the node. AllExceptSelector: blocked
            /// when any other blocker is on it.
            /// </summary>
            internal bool IsBlocked(Vector3 position)
            {
                if (!manager.BlockedNodes.TryGetValue(NodeAt(position), out var blocker) || blocker == null)
                {
                    return false;
                }
                bool selected = selector != null && selector.Contains(blocker);
                return mode == BlockMode.OnlySelectedNodes ? selected : !selected;
            }
        }
    }

    /// <summary>Blocks the one node under it in its manager.</summary>
    public class SingleNodeBlocker : MonoBehaviour
    {
        public BlockManager manager;

        [NonSerialized] private (int x, int z)? blockedNode;

        /// <summary>Blocks the node at the current position, in place of the one blocked before.</summary>
        public void BlockAtCurrentPosition()
        {
            if (manager == null)
            {
                throw new InvalidOperationException("SingleNodeBlocker " + name + " has no BlockManager");
            }

            if (blockedNode.HasValue && manager.BlockedNodes.TryGetValue(blockedNode.Value, out var previous) && previous == this)
            {
                manager.BlockedNodes.Remove(blockedNode.Value);
            }

            blockedNode = BlockManager.NodeAt(transform.position);
            manager.BlockedNodes[blockedNode.Value] = this;
        }
    }
}

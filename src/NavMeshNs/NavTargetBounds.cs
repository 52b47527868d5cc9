/*
 * Adds navigation helpers to a box volume: a random point inside it, and the nearest point to a
 * position, each snapped onto the NavMesh when a sample succeeds.
 */
using FrameworkNs.UtilitiesNs;
using UnityEngine;
using UnityEngine.AI;

namespace FrameworkNs.NavMeshNs
{
    public class NavTargetBounds : BoundsBase
    {
        public bool SamplePosition = true;
        public float SampleDistance = 1;

        public Vector3 GetRandomPosition()
        {
            // Each axis draws Offset plus a value in [0, Size], and the half-size shift below
            // centers it: with Offset x 1 and Size x 4 the result lies in [-1, 3] in local space.
            Vector3 position = new Vector3(
                Offset.x + Random.Range(0, Size.x),
                Offset.y + Random.Range(0, Size.y),
                Offset.z + Random.Range(0, Size.z));
            // Offset表示的是GetBounds的中心
            position.x -= Size.x * 0.5f;
            position.y -= Size.y * 0.5f;
            position.z -= Size.z * 0.5f;
            // The point is still local, so the transform's position, rotation and scale are
            // applied here.
            position = transform.localToWorldMatrix.MultiplyPoint(position);
            // If no NavMesh point lies within SampleDistance, the unsnapped point is returned.
            if (SamplePosition &&
                NavMesh.SamplePosition(position, out var hit, SampleDistance, NavMesh.AllAreas))
                position = hit.position;
            return position;
        }

        /// <summary>
        /// Snaps regardless of the SamplePosition flag, and falls back to the box's closest point
        /// when sampling fails.
        /// </summary>
        public Vector3 ClosestPointInNavMesh(Vector3 position)
        {
            var point = ClosestPoint(position);
            if (NavMesh.SamplePosition(point, out var hit, SampleDistance, NavMesh.AllAreas))
                return hit.position;
            return point;
        }
    }
}

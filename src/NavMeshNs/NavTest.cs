/*
 * Debug component that computes a NavMesh path from StartPoint to TargetPoint, either every frame
 * when AutoUpdate is set or whenever UpdateNav is called. The destination can be a random point in
 * a NavTargetBounds on the target, and can then be snapped onto the NavMesh.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.AI;

namespace FrameworkNs.NavMeshNs
{
    public class NavTest : MonoBehaviour
    {
        public GameObject StartPoint;
        public GameObject TargetPoint;
        public bool AutoUpdate;


        public bool UseBounds;
        public bool SamplePosition;
        public float SampleDistance;
        public float PreviewSize = 0.3f;
        public Color PreviewColor = Color.red;
        public Color PreviewLineColor = Color.red;

        /// <summary>
        /// Created once in Start and refilled by each CalculatePath call.
        /// </summary>
        private NavMeshPath navMeshPath;
        /// <summary>
        /// Result of the last CalculatePath call, true when it reported a path.
        /// </summary>
        private bool findPath;

        private void Start()
        {
            navMeshPath = new NavMeshPath();
        }

        private void Update()
        {
            if (!AutoUpdate)
                return;
            UpdateNav();
        }

        public void UpdateNav()
        {
            // A missing endpoint skips the calculation and leaves the previous path and findPath
            // unchanged.
            if (StartPoint == null)
                return;
            if (TargetPoint == null)
                return;
            var src = StartPoint.transform.position;
            var destination = TargetPoint.transform.position;
            // Bounds are used only when the target carries a NavTargetBounds; that call may
            // already snap the point, and the sample below can move it again.
            if (UseBounds && TargetPoint.TryGetComponent<NavTargetBounds>(out var bounds))
                destination = bounds.GetRandomPosition();
            if (SamplePosition && NavMesh.SamplePosition(destination, out var hit, SampleDistance, NavMesh.AllAreas))
                destination = hit.position;
            findPath = NavMesh.CalculatePath(src, destination, NavMesh.AllAreas, navMeshPath);
        }
    }
}

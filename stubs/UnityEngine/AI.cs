// Stand-in of Unity's navigation mesh (UnityEngine.AI): there is no baked mesh, all space is walkable, so a
// sampled position is the position itself and a path always exists.
namespace UnityEngine.AI
{
    public static class NavMesh
    {
        public const int AllAreas = -1;

        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit(sourcePosition);
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            return true;
        }
    }

    public struct NavMeshHit
    {
        private readonly Vector3 m_Position;

        internal NavMeshHit(Vector3 position)
        {
            m_Position = position;
        }

        public Vector3 position => m_Position;
    }

    public sealed class NavMeshPath
    {
    }
}

using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
    public class BoundsBase : MonoBehaviour
    {
        public Vector3 Offset;
        public Vector3 Size;

        public Bounds GetBounds()
        {
            return new Bounds(transform.position + Offset, Size);
        }
        
        public Vector3 ClosestPoint(Vector3 position)
        {
            var localPosition = transform.InverseTransformPoint(position);
            localPosition = new Bounds(Offset, Size).ClosestPoint(localPosition);
            return transform.TransformPoint(localPosition);
        }

        public bool InOutSide(Vector3 position)
        {
            var localPosition = transform.InverseTransformPoint(position);
            localPosition -= Offset;
            if (localPosition.x > Size.x || localPosition.x < Size.x)
                return true;
            if (localPosition.y > Size.y || localPosition.y < Size.y)
                return true;
            if (localPosition.z > Size.z || localPosition.z < Size.z)
                return true;
            return false;
        }
    }
}

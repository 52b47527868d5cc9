/*
 * Box volume defined by Offset and Size relative to the object's transform, with helpers for world
 * bounds, the nearest point and an outside test.
 */
using UnityEngine;

namespace FrameworkNs.UtilitiesNs
{
    public class BoundsBase : MonoBehaviour
    {
        public Vector3 Offset;
        public Vector3 Size;

        public Bounds GetBounds()
        {
            // Offset is added along world axes and Size is used as given, so the transform's
            // rotation and scale do not affect this Bounds.
            return new Bounds(transform.position + Offset, Size);
        }
        
        public Vector3 ClosestPoint(Vector3 position)
        {
            var localPosition = transform.InverseTransformPoint(position);
            // Clamping happens in local space, so the transform's rotation and scale are
            // respected.
            localPosition = new Bounds(Offset, Size).ClosestPoint(localPosition);
            return transform.TransformPoint(localPosition);
        }

        public bool InOutSide(Vector3 position)
        {
            var localPosition = transform.InverseTransformPoint(position);
            localPosition -= Offset;
            // Returns true when the point is beyond half the size on any axis; a point exactly on
            // a face counts as inside, e.g. with Size.x 2 a local x of 1 is inside and 1.01 is
            // outside.
            if (localPosition.x > Size.x * 0.5f || localPosition.x < -Size.x * 0.5f)
                return true;
            if (localPosition.y > Size.y * 0.5f || localPosition.y < -Size.y * 0.5f)
                return true;
            if (localPosition.z > Size.z * 0.5f || localPosition.z < -Size.z * 0.5f)
                return true;
            return false;
        }
    }
}

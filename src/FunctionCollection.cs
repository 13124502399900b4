using UnityEngine;

namespace Functions
{
    public static class FunctionCollection
    {
        /// <summary>
        /// The rotation about z that points the transform's x axis at the target.
        /// </summary>
        public static Quaternion lookAt2D(Transform transform, Vector3 target)
        {
            Vector3 difference = target - transform.position;
            return Quaternion.AngleAxis(Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg, Vector3.forward);
        }

        /// <summary>
        /// The direction of the x axis under the rotation, the inverse of lookAt2D.
        /// </summary>
        public static Vector3 RotationToDirection(Quaternion rotation)
        {
            return rotation * Vector3.right;
        }
    }
}

/*
 * Snaps an animator's transform onto its parent by zeroing the local position and setting an
 * identity local rotation; local scale is left as it is.
 */
#region

using UnityEngine;

#endregion

namespace Code.Infrastructure.Utils
{
    public static class AnimatorExtensions
    {
        public static void ResetAnimatorPosition(this Animator animator)
        {
            animator.transform.localPosition = Vector3.zero;
            animator.transform.localRotation = Quaternion.identity;
        }
    }
}

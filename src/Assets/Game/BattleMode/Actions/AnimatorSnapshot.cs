/*
 * Records an Animator's per-layer playback state, its controller parameters, and the local pose
 * and root-motion setting of its transform, so they can be replayed onto an Animator later.
 * GetSnapshot or CaptureFrom fills the snapshot. RestoreTo writes the parameters first and then
 * rebuilds each layer's current state or in-progress transition with zero-length Update calls. It
 * restores the transform and root motion last. Layers are matched by index and parameters by name
 * hash, so the target is expected to use a controller with the same layout.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct AnimatorSnapshot
    {
        /// <summary>
        /// One layer's playback at capture time; the Next* and transition fields are filled only
        /// when IsInTransition was true, and otherwise they stay zero.
        /// </summary>
        public struct LayerStateSnapshot
        {
            public int FullPathHash;
            public float NormalizedTime;
            /// <summary>
            /// Seconds, floored at 0.0001 on capture; on restore it is multiplied by NormalizedTime
            /// to get the time offset inside the state.
            /// </summary>
            public float StateLength;
            public float LayerWeight;
            public bool IsInTransition;
            // Look-Ahead state properties
            public int NextFullPathHash;
            public float NextNormalizedTime;
            public float NextStateLength;
            /// <summary>
            /// Both transition fields are in seconds, whatever duration unit the transition used.
            /// </summary>
            public float TotalTransitionDuration;
            public float ElapsedTransitionTime;
        }

        /// <summary>
        /// Only the value field matching Type is filled; a Trigger keeps its state in BoolValue.
        /// </summary>
        public struct ParameterSnapshot
        {
            public int NameHash;
            public AnimatorControllerParameterType Type;
            public float FloatValue;
            public int IntValue;
            public bool BoolValue;
        }
        
        /// <summary>
        /// Indexed by layer index, and null until the first successful capture, which RestoreTo
        /// treats as nothing to restore. Copying the struct copies the array references, but each
        /// capture allocates new arrays, so earlier copies keep their own data.
        /// </summary>
        private LayerStateSnapshot[] _layers;
        private ParameterSnapshot[] _parameters;

        // Store root motor state so we reset it deterministically
        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private float _speed;
        private bool _applyRootMotion;

        public static AnimatorSnapshot GetSnapshot(Animator animator)
        {
            AnimatorSnapshot snapshot = new AnimatorSnapshot();
            snapshot.CaptureFrom(animator);
            return snapshot;
        }

        /// <summary>
        /// Overwrites every field from the animator; on a null animator it returns at once and the
        /// previous contents stay.
        /// </summary>
        public void CaptureFrom(Animator animator)
        {
            if (animator == null) return;

            Transform root = animator.transform;
            _localPosition = root.localPosition;
            _localRotation = root.localRotation;
            _speed = animator.speed;
            _applyRootMotion = animator.applyRootMotion;

            // Capture Layers
            int layerCount = animator.layerCount;
            _layers = new LayerStateSnapshot[layerCount];
            for (int i = 0; i < layerCount; i++)
            {
                AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(i);
                bool inTransition = animator.IsInTransition(i);

                LayerStateSnapshot layerSnapshot = new LayerStateSnapshot
                {
                    FullPathHash = stateInfo.fullPathHash,
                    NormalizedTime = stateInfo.normalizedTime,
                    StateLength = Mathf.Max(0.0001f, stateInfo.length),
                    LayerWeight = animator.GetLayerWeight(i),
                    IsInTransition = inTransition
                };

                // Capture transition metrics if the animator is mid-transition
                if (inTransition)
                {
                    AnimatorStateInfo nextStateInfo = animator.GetNextAnimatorStateInfo(i);
                    AnimatorTransitionInfo transitionInfo = animator.GetAnimatorTransitionInfo(i);

                    // Check transition unit (DurationUnit.Fixed returns time in seconds, Normalized fractions)
                    float durationSeconds = transitionInfo.durationUnit == DurationUnit.Fixed 
                        ? transitionInfo.duration 
                        : transitionInfo.duration * stateInfo.length;

                    layerSnapshot.NextFullPathHash = nextStateInfo.fullPathHash;
                    layerSnapshot.NextNormalizedTime = nextStateInfo.normalizedTime;
                    layerSnapshot.NextStateLength = Mathf.Max(0.0001f, nextStateInfo.length);
                    layerSnapshot.TotalTransitionDuration = durationSeconds;
                    // Example: a normalized duration of 0.25 on a 2 s current state gives 0.5 s;
                    // with transition progress 0.4 the elapsed time is 0.2 s.
                    layerSnapshot.ElapsedTransitionTime = durationSeconds * transitionInfo.normalizedTime;
                }

                 _layers[i] = layerSnapshot;
            }

            // Capture Parameters
            int paramCount = animator.parameterCount;
            _parameters = new ParameterSnapshot[paramCount];
            for (var i = 0; i < paramCount; i++)
            {
                AnimatorControllerParameter parameter = animator.GetParameter(i);
                int nameHash = parameter.nameHash;

                ParameterSnapshot paramSnapshot = new ParameterSnapshot
                {
                    NameHash = nameHash,
                    Type = parameter.type
                };

                switch (parameter.type)
                {
                    case AnimatorControllerParameterType.Float:
                        paramSnapshot.FloatValue = animator.GetFloat(nameHash);
                        break;
                    case AnimatorControllerParameterType.Int:
                        paramSnapshot.IntValue = animator.GetInteger(nameHash);
                        break;
                    case AnimatorControllerParameterType.Bool:
                    // Triggers are read with GetBool so RestoreTo can set or reset them to match.
                    case AnimatorControllerParameterType.Trigger:
                        paramSnapshot.BoolValue = animator.GetBool(nameHash);
                        break;
                }

                 _parameters[i] = paramSnapshot;
            }
        }

        /// <summary>
        /// Does nothing when the target is null or nothing has been captured. Parameters go in
        /// before the layer states, so the Update(0f) calls below run with the restored values
        /// already in place.
        /// </summary>
        public void RestoreTo(Animator targetAnimator)
        {
            if (targetAnimator == null || _layers == null) return;

            // Disable root motion on target so SetFloat calls don't apply un-scaled delta translations
            targetAnimator.applyRootMotion = false; 
            targetAnimator.speed = _speed;

            // Restore Parameters
            if (_parameters != null)
            {
                for (var i = 0; i < _parameters.Length; i++)
                {
                    ParameterSnapshot param = _parameters[i];
                    // Curve-driven parameters are skipped because the animator's own curves write
                    // them during evaluation.
                    if (targetAnimator.IsParameterControlledByCurve(param.NameHash)) continue;

                    switch (param.Type)
                    {
                        case AnimatorControllerParameterType.Float:
                            targetAnimator.SetFloat(param.NameHash, param.FloatValue);
                            break;
                        case AnimatorControllerParameterType.Int:
                            targetAnimator.SetInteger(param.NameHash, param.IntValue);
                            break;
                        case AnimatorControllerParameterType.Bool:
                            targetAnimator.SetBool(param.NameHash, param.BoolValue);
                            break;
                        case AnimatorControllerParameterType.Trigger:
                            // A trigger that was set is set again and one that was not is reset,
                            // so a pending trigger on the target does not carry over.
                            if (param.BoolValue) targetAnimator.SetTrigger(param.NameHash);
                            else targetAnimator.ResetTrigger(param.NameHash);
                            break;
                    }
                }
            }

            // Only layers present in both are restored; for example, a 3-layer snapshot on a
            // 2-layer target restores layers 0 and 1 and leaves nothing else touched.
            int layerCount = Mathf.Min(_layers.Length, targetAnimator.layerCount);
            for (var i = 0; i < layerCount; i++)
            {
                LayerStateSnapshot layerState = _layers[i];
                targetAnimator.SetLayerWeight(i, layerState.LayerWeight);

                // Reconstruct simple states
                if (!layerState.IsInTransition || layerState.NextFullPathHash == 0)
                {
                    // This branch handles layers that are not in transition, or whose next-state
                    // hash is zero. Example: NormalizedTime 1.5 on a 2 s state gives an offset of
                    // 3 s into the state.
                    float timeInState = layerState.NormalizedTime * layerState.StateLength;
                    // A zero duration makes the cross-fade an immediate switch, and the offset is
                    // in seconds because of the FixedTime variant.
                    targetAnimator.CrossFadeInFixedTime(layerState.FullPathHash, 0f, i, timeInState);
                    targetAnimator.Update(0f); // flush graph evaluation
                    continue;
                }

                // Look-ahead Transition Reconstruction
                // Both states are set at their captured times and the blend is started at its captured
                // progress, so no other layer is advanced.
                
                float timeInCurrentState = layerState.NormalizedTime * layerState.StateLength;
                // The next state's offset is also in seconds. The blend starts at
                // ElapsedTransitionTime / TotalTransitionDuration; for example, 0.2 s of 0.5 s
                // starts it at 0.4.
                float timeInNextState = layerState.NextNormalizedTime * layerState.NextStateLength;

                // Initialize base state with an instant cross-fade
                targetAnimator.CrossFadeInFixedTime(layerState.FullPathHash, 0f, i, timeInCurrentState);
                targetAnimator.Update(0f);      // Force graph initialization

                // Blend to target state over the full transition duration, from the elapsed part of it
                targetAnimator.CrossFadeInFixedTime(layerState.NextFullPathHash, layerState.TotalTransitionDuration, i, timeInNextState,
                                                    layerState.ElapsedTransitionTime / layerState.TotalTransitionDuration);
                targetAnimator.Update(0f);      // flush graph evaluation
            }

            // The transform is put back after all Update calls, and root motion is switched back
            // on only after the pose is set.
            Transform root = targetAnimator.transform;
            root.localPosition = _localPosition;
            root.localRotation = _localRotation;
            targetAnimator.applyRootMotion = _applyRootMotion;
        }
    }
}

// Stand-in for UnityEngine.Animator: one layer, every state one second long, parameters created when
// first set, cross-fades as timed transitions to the next state. No clips, no pose, no root motion.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DurationUnit
    {
        Fixed,
        Normalized
    }

    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        internal float Value;

        public int nameHash { get; internal set; }

        public AnimatorControllerParameterType type { get; internal set; }
    }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }

        /// <summary>
        /// In this stub the short name hash is the full path hash; in Unity the full path hash
        /// includes the layer path, so the two differ.
        /// </summary>
        public int shortNameHash => fullPathHash;

        public float normalizedTime { get; internal set; }

        public float length => 1f;
    }

    public struct AnimatorTransitionInfo
    {
        /// <summary>
        /// Always Fixed in this stub; in Unity the unit depends on how the transition was set.
        /// </summary>
        public DurationUnit durationUnit => DurationUnit.Fixed;

        public float duration { get; internal set; }

        public float normalizedTime { get; internal set; }
    }

    public class AnimationClip : Object
    {
    }

    public class Animator : Behaviour
    {
        private readonly List<AnimatorControllerParameter> _parameters = new List<AnimatorControllerParameter>();

        private AnimatorStateInfo _current;

        private AnimatorStateInfo _next;

        private AnimatorTransitionInfo _transition;

        private bool _inTransition;

        private float _layerWeight = 1f;

        public bool applyRootMotion { get; set; }

        public float speed { get; set; } = 1f;

        public int layerCount => 1;

        public int parameterCount => _parameters.Count;

        public static int StringToHash(string name)
        {
            int hash = 0;

            foreach (char character in name)
                hash = hash * 31 + character;

            return hash;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime) =>
            CrossFadeInFixedTime(stateNameHash, 0f, layer, normalizedTime * _current.length);

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1,
                                         float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            AnimatorStateInfo state = new AnimatorStateInfo { fullPathHash = stateHashName, normalizedTime = fixedTimeOffset };
            _inTransition = fixedTransitionDuration > 0f;

            if (_inTransition)
            {
                _next = state;
                _transition = new AnimatorTransitionInfo { duration = fixedTransitionDuration, normalizedTime = normalizedTransitionTime };
            }
            else
            {
                _current = state;
            }
        }

        public void Update(float deltaTime)
        {
            float step = deltaTime * speed;
            _current.normalizedTime += step;

            if (!_inTransition)
                return;

            _next.normalizedTime += step;
            _transition.normalizedTime += step / _transition.duration;

            if (_transition.normalizedTime < 1f)
                return;

            _current = _next;
            _inTransition = false;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => _current;

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => _inTransition ? _next : default;

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex) => _inTransition ? _transition : default;

        public bool IsInTransition(int layerIndex) => _inTransition;

        public float GetLayerWeight(int layerIndex) => _layerWeight;

        public void SetLayerWeight(int layerIndex, float weight) => _layerWeight = weight;

        public AnimatorControllerParameter GetParameter(int index) => _parameters[index];

        /// <summary>
        /// Always false in this stub; Unity returns true when an animation curve drives the
        /// parameter.
        /// </summary>
        public bool IsParameterControlledByCurve(int id) => false;

        public float GetFloat(int id) => Find(id)?.Value ?? 0f;

        public void SetFloat(int id, float value) => Set(id, AnimatorControllerParameterType.Float, value);

        public int GetInteger(int id) => (int)GetFloat(id);

        public void SetInteger(int id, int value) => Set(id, AnimatorControllerParameterType.Int, value);

        public bool GetBool(int id) => GetFloat(id) != 0f;

        public void SetBool(int id, bool value) => Set(id, AnimatorControllerParameterType.Bool, value ? 1f : 0f);

        public void SetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, 1f);

        public void ResetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, 0f);

        private AnimatorControllerParameter Find(int id) => _parameters.Find(x => x.nameHash == id);

        private void Set(int id, AnimatorControllerParameterType type, float value)
        {
            AnimatorControllerParameter parameter = Find(id);

            if (parameter == null)
                _parameters.Add(parameter = new AnimatorControllerParameter { nameHash = id, type = type });

            parameter.Value = value;
        }
    }
}

// Stand-in for Unity's Animator (not Unity): plays the clip of the state that the controller's
// transitions select from the int and bool parameters, advances it with the scaled time and its
// speed, fires the clip's animation events on the object's behaviours, loops or holds, and calls
// StateMachineBehaviour.OnStateEnter. The controllers are data that the host's prefabs hold.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1;
        public AnimatorUpdateMode updateMode;
        [NonSerialized] private readonly Dictionary<string, int> _parameters = new Dictionary<string, int>();
        [NonSerialized] private AnimatorState _state;
        [NonSerialized] private float _time;

        /// <summary>
        /// This stub stores any name, keeping bools as 0 or 1 in the same map. Unity uses the
        /// parameters the controller declares and warns on unknown ones.
        /// </summary>
        public void SetInteger(string name, int value) => _parameters[name] = value;
        public void SetBool(string name, bool value) => _parameters[name] = value ? 1 : 0;
        public int GetInteger(string name) => _parameters.TryGetValue(name, out var value) ? value : 0;

        /// <summary>Name of the state that plays, for the host's screen.</summary>
        public string CurrentStateName => _state?.Name;

        /// <summary>
        /// The layer index is ignored and the result carries only the state name, so only IsName
        /// works. Unity reports the given layer's state, including its timing.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(_state?.Name);

        internal void Advance(float deltaTime)
        {
            var controller = runtimeAnimatorController;
            if (controller == null || controller.States.Count == 0) return;
            if (_state == null) Enter(controller.States[0]);
            if (!_state.ExitTime || _time >= (_state.Clip?.length ?? 0)) TryTransition();
            var clip = _state.Clip;
            if (clip == null) return;
            var from = _time;
            var to = _time + deltaTime * speed;
            for (var loops = 0; loops < 100; loops++)
            {
                var state = _state;
                var end = Math.Min(to, clip.length);
                foreach (var animationEvent in clip.events.Where(e => e.time > from && e.time <= end))
                {
                    SendEvent(animationEvent);
                    if (_state != state || IsDestroyed) return;
                }
                if (!clip.loop || to < clip.length || clip.length <= 0) { _time = end; return; }
                to -= clip.length;
                from = _time = -1e-6f;
                if (state.ExitTime && TryTransition()) return;
            }
        }

        private bool TryTransition()
        {
            var next = runtimeAnimatorController.AnyState.FirstOrDefault(t => t.To != _state.Name && Holds(t))
                       ?? _state.Transitions.FirstOrDefault(Holds);
            if (next == null) return false;
            Enter(runtimeAnimatorController.States.First(s => s.Name == next.To));
            return true;
        }

        private void SendEvent(AnimationEvent animationEvent)
        {
            var receivers = gameObject.GetComponents<MonoBehaviour>()
                .Where(b => Engine.Find(b.GetType(), animationEvent.functionName, 0) != null).ToList();
            if (receivers.Count == 0) Debug.LogError("AnimationEvent '" + animationEvent.functionName + "' on " + gameObject.name + " has no receiver");
            foreach (var receiver in receivers) Engine.Call(receiver, animationEvent.functionName);
        }

        private bool Holds(AnimatorTransition transition) => transition.Parameter == null || GetInteger(transition.Parameter) == transition.Value;

        private void Enter(AnimatorState state)
        {
            _state = state;
            _time = -1e-6f;
            foreach (var behaviour in state.Behaviours) behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public List<AnimatorState> States = new List<AnimatorState>();
        public List<AnimatorTransition> AnyState = new List<AnimatorTransition>();
        public AnimationClip[] animationClips => States.Where(s => s.Clip != null).Select(s => s.Clip).Distinct().ToArray();
    }

    public class AnimatorState
    {
        public string Name;
        public AnimationClip Clip;
        /// <summary>The clip plays to its end (or to the end of a loop) before any transition.</summary>
        public bool ExitTime;
        public List<AnimatorTransition> Transitions = new List<AnimatorTransition>();
        public List<StateMachineBehaviour> Behaviours = new List<StateMachineBehaviour>();
    }

    /// <summary>Goes to state To when the int or bool Parameter equals Value (always when Parameter is null).</summary>
    public class AnimatorTransition
    {
        public string To;
        public string Parameter;
        public int Value;
    }

    public enum AnimatorUpdateMode { Normal, UnscaledTime }

    public class AnimationClip : Object
    {
        public float length;
        public bool loop;
        public AnimationEvent[] events = new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public struct AnimatorStateInfo
    {
        private readonly string _name;
        public AnimatorStateInfo(string name) { _name = name; }
        /// <summary>
        /// Unity matches the bare state name or the full path, such as "Base Layer." plus the name.
        /// This stub accepts "Base." plus the name instead.
        /// </summary>
        public bool IsName(string name) => name == _name || name == "Base." + _name;
    }

    public abstract class StateMachineBehaviour
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}

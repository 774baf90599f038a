// Stand-in for Unity's UI, events and scene management (not Unity): the controls keep their values and
// fire the value-changed events that a scene wires; SceneManager loads the scenes the host registered.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>A call wired in a scene or prefab: a method by name on a target object, copied with it.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object Target;
        public string Method;
        public string Argument;
    }

    [Serializable]
    public class UnityEventBase
    {
        public List<PersistentCall> PersistentCalls = new List<PersistentCall>();

        /// <summary>Wires a method by name on a target, as a scene's inspector does.</summary>
        public void AddPersistentListener(Object target, string method, string argument = null)
            => PersistentCalls.Add(new PersistentCall { Target = target, Method = method, Argument = argument });

        protected void InvokePersistent(object[] args)
        {
            foreach (var call in PersistentCalls.ToArray())
            {
                var callArgs = call.Argument != null ? new object[] { call.Argument } : args;
                if (call.Target) Engine.Call(call.Target, call.Method, Engine.Find(call.Target.GetType(), call.Method, callArgs.Length) != null ? callArgs : new object[0]);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] private List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => (_listeners ??= new List<UnityAction>()).Add(call);

        public void Invoke()
        {
            InvokePersistent(new object[0]);
            foreach (var listener in (_listeners ?? new List<UnityAction>()).ToArray()) listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] private List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => (_listeners ??= new List<UnityAction<T0>>()).Add(call);

        public void Invoke(T0 arg)
        {
            InvokePersistent(new object[] { arg });
            foreach (var listener in (_listeners ?? new List<UnityAction<T0>>()).ToArray()) listener(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
        public bool supportRichText = true;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        private float _value;

        public float value
        {
            get => _value;
            // Unlike Unity's Slider, which clamps the value to its minValue..maxValue range, this
            // stub stores any float as given.
            set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); }
        }
    }

    public class Dropdown : Selectable
    {
        public List<string> options = new List<string>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        private int _value;

        public int value
        {
            get => _value;
            // Unity's Dropdown clamps the value to the option indices; this stub stores any int,
            // even with no options.
            set { if (_value == value) return; _value = value; onValueChanged.Invoke(value); }
        }
    }

    public class InputField : Selectable
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        private string _text = "";

        public string text
        {
            get => _text;
            set { if (_text == value) return; _text = value; onValueChanged.Invoke(value); }
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
    }

    public class ScrollRect : Behaviour { }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation(sceneName);

        /// <summary>
        /// Returns a scene with the asked name whether or not it exists, where Unity gives an
        /// invalid scene for a name that is not loaded.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene { name = name };

        /// <summary>
        /// Changes nothing here: it only reports whether the scene is already the engine's active
        /// one, while Unity makes a loaded scene active.
        /// </summary>
        public static bool SetActiveScene(Scene scene) => scene.name == Engine.ActiveScene;
    }
}

namespace UnityEngine
{
    /// <summary>A background scene load: it holds at progress 0.9 until allowSceneActivation, then the scene loads.</summary>
    public class AsyncOperation
    {
        private readonly string _scene;
        private bool _allow;

        internal AsyncOperation(string scene) { _scene = scene; }

        public float progress => isDone ? 1 : 0.9f;
        public bool isDone { get; private set; }

        public bool allowSceneActivation
        {
            get => _allow;
            set
            {
                _allow = value;
                if (!value || isDone) return;
                isDone = true;
                Engine.RequestScene(_scene);
            }
        }
    }
}

// Stand-in for the Unity engine: the canvas and its UI. Not Unity's code; only what the scripts, the
// example and the tests call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1;
        internal override void CopyFrom(Component source, Func<Object, Object> remap) => alpha = ((CanvasGroup)source).alpha;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    // Calls wired in the scene (a component's method by name, as Unity's inspector keeps them) and
    // listeners added at run time.
    public class UnityEvent
    {
        internal readonly List<(Component target, string method, object[] args)> persistent = new List<(Component, string, object[])>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddPersistentListener(Component target, string method, params object[] args) => persistent.Add((target, method, args));
        public void AddListener(UnityAction call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var (target, method, args) in persistent.ToList())
                target.GetType().GetMethod(method).Invoke(target, args);
            foreach (var listener in listeners.ToList())
                listener();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1, 1, 1);

        internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            color = ((Graphic)source).color;
        }
    }

    public sealed class Image : Graphic { }

    public sealed class Text : Graphic
    {
        public string text = "";

        internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            text = ((Text)source).text;
        }
    }

    public sealed class CanvasScaler : Behaviour
    {
        public float matchWidthOrHeight;
    }

    public sealed class Button : Behaviour
    {
        public bool interactable = true;
        public ButtonClickedEvent onClick { get; private set; } = new ButtonClickedEvent();

        public class ButtonClickedEvent : UnityEvent { }

        // The clone keeps the calls wired in the scene, aimed at its own components; run-time
        // listeners are not copied.
        internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            interactable = ((Button)source).interactable;
            foreach (var (target, method, args) in ((Button)source).onClick.persistent)
                onClick.persistent.Add(((Component)remap(target), method, args));
        }
    }
}

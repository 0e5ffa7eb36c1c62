// Stand-in for the Unity engine: the player's side. It loads the scene that the example built, steps
// frames and passes a press, the back key and the app's pause to the game. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static bool loaded, backKey;
        internal static int frameCount;
        internal static double time, unscaledTime;
        internal static bool paused;
        public static bool quitting;

        // Every object of the scene, parents before children in sibling order; prefabs are not in it.
        public static IEnumerable<GameObject> SceneObjects() => roots.ToList().SelectMany(Tree);

        public static IEnumerable<GameObject> Tree(GameObject root) =>
            new[] { root }.Concat(root.transform.Cast<Transform>().SelectMany(t => Tree(t.gameObject)));

        // Takes an object out of the scene: it becomes a prefab, to be instantiated.
        public static void Prefab(GameObject root) => roots.Remove(root);

        public static void Load()
        {
            foreach (var method in AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(n => n.Name == "UnityEngine"))
                .SelectMany(a => a.GetTypes())
                .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(m => m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()?.loadType == RuntimeInitializeLoadType.BeforeSceneLoad))
                method.Invoke(null, null);
            loaded = true;
            foreach (var root in roots.ToList())
                Awaken(root);
        }

        internal static void Awaken(GameObject root)
        {
            foreach (var component in Tree(root).Where(o => o.activeInHierarchy).SelectMany(o => o.components).ToList())
            {
                if (!component.awoken)
                {
                    component.awoken = true;
                    Send(component, "Awake");
                }
            }
        }

        // Calls a script's message (Awake, Start, Update, OnApplicationPause) when it has one.
        static void Send(Component component, string message, params object[] args)
        {
            var key = (component.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
                messages[key] = method = key.Item1.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (component is MonoBehaviour && method != null)
                Guard(() => method.Invoke(component, args));
        }

        // As in Unity, an exception in a script is logged and the frame goes on.
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogError((e as TargetInvocationException)?.InnerException ?? e);
            }
        }

        static List<MonoBehaviour> Running() => SceneObjects().Where(o => o.activeInHierarchy)
            .SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();

        public static void Frame()
        {
            if (paused)
                return;
            frameCount++;
            time += Time.timeScale / 60.0;
            unscaledTime += 1 / 60.0;
            var behaviours = Running();
            foreach (var behaviour in behaviours.Where(b => b.enabled && !b.started))
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b.enabled && b.started && b.gameObject.activeInHierarchy))
                Send(behaviour, "Update");
            foreach (var coroutine in coroutines.ToList())
                if (coroutines.Contains(coroutine) && frameCount >= coroutine.resumeFrame && time + 1e-6 >= coroutine.resumeAt)
                    Step(coroutine);
        }

        internal static void Step(Coroutine coroutine)
        {
            var more = false;
            Guard(() => more = coroutine.routine.MoveNext());
            if (!more)
            {
                coroutines.Remove(coroutine);
                return;
            }
            coroutine.resumeFrame = frameCount + 1;
            coroutine.resumeAt = coroutine.routine.Current is WaitForSeconds wait ? time + wait.seconds : 0;
        }

        public static void Wait(float seconds)
        {
            for (var i = 0; i < (int)Math.Round(seconds * 60); i++)
                Frame();
        }

        // A tap on a button: nothing happens while the EventSystem is off or the button can't be pressed.
        public static bool Press(Button button)
        {
            var eventSystem = roots.FirstOrDefault(o => o.name == "EventSystem");
            if (eventSystem?.activeSelf == false || !button.enabled || !button.interactable || !button.gameObject.activeInHierarchy)
                return false;
            Guard(button.onClick.Invoke);
            return true;
        }

        // The Android back key: down for one frame.
        public static void Back()
        {
            backKey = true;
            Frame();
            backKey = false;
        }

        // The app goes to the background (true) or comes back (false); no frames run meanwhile.
        public static void Pause(bool pause)
        {
            paused = pause;
            foreach (var behaviour in Running())
                Send(behaviour, "OnApplicationPause", pause);
        }

        // The app ends: PlayerPrefs are written, as Unity does at quit.
        public static void Quit()
        {
            quitting = true;
            PlayerPrefs.Save();
        }

        // Back to a machine that has not started the app: no scene, time at 0, PlayerPrefs read anew.
        public static void Reset()
        {
            roots.Clear();
            coroutines.Clear();
            loaded = paused = quitting = false;
            frameCount = 0;
            time = unscaledTime = 0;
            Time.timeScale = 1;
            PlayerPrefs.values = null;
        }
    }
}

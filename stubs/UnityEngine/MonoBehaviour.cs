// Stand-in for the Unity engine: behaviours, coroutines and time. Not Unity's code; only what the
// scripts, the example and the tests call.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Runs the routine at once up to its first yield; the player steps it on later frames.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = this, routine = routine };
            Player.coroutines.Add(coroutine);
            Player.Step(coroutine);
            return coroutine;
        }

        public void StopCoroutine(IEnumerator routine) => Player.coroutines.RemoveAll(c => c.routine == routine);

        // Instantiate copies the public fields of the script, as Unity copies serialized ones.
        internal override void CopyFrom(Component source, Func<Object, Object> remap)
        {
            base.CopyFrom(source, remap);
            foreach (var field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Where(f => f.DeclaringType.Assembly != typeof(MonoBehaviour).Assembly))
            {
                var value = field.GetValue(source);
                if (value is Object reference)
                    value = remap(reference);
                else if (value is Object[] references)
                {
                    var copy = (Object[])references.Clone();
                    for (var i = 0; i < copy.Length; i++)
                        copy[i] = remap(copy[i]);
                    value = copy;
                }
                field.SetValue(this, value);
            }
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int resumeFrame;
        internal double resumeAt;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    // Virtual time: 60 frames a second, scaled by timeScale.
    public static class Time
    {
        public static float timeScale = 1;
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) => this.loadType = loadType;
    }
}

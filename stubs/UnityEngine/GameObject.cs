// Stand-in for UnityEngine's GameObject, Component, Behaviour, MonoBehaviour and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal SceneData sceneData;
        internal bool asset, dying;
        private bool active = true;
        /// <summary>
        /// This is a plain field, so any string is kept. Unity's tag property throws when the tag
        /// isn't defined in the project's tag list.
        /// </summary>
        public string tag = "Untagged";

        public GameObject(string name)
        {
            this.name = name;
            sceneData = SceneManager.Target;
            Engine.objects.Add(this);
            new Transform().Attach(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);
        // Active as far as its own hierarchy goes (an asset's too): what GetComponent(s)InChildren/InParent look at.
        internal bool ActiveChain => active && (transform.parent == null || transform.parent.gameObject.ActiveChain);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            Engine.Refresh(this);
        }

        internal void SetActiveRaw(bool value) { active = value; }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component c = (Component)Engine.Create(type);
            c.Attach(this);
            if (c is MonoBehaviour mb) Engine.RefreshBehaviour(mb, activeInHierarchy);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => InChildren<T>(includeInactive).ToArray();
        public T GetComponentInParent<T>() => InParents<T>().FirstOrDefault();

        private IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !ActiveChain) yield break;
            foreach (T c in GetComponents<T>()) yield return c;
            foreach (Transform child in transform.children.ToArray())
                foreach (T c in child.gameObject.InChildren<T>(includeInactive)) yield return c;
        }

        private IEnumerable<T> InParents<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
                if (t.gameObject.ActiveChain)
                    foreach (T c in t.gameObject.GetComponents<T>()) yield return c;
        }

        public static GameObject Find(string name) => Engine.FindByPath(name);
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner?.transform;
        public override string name { get => owner != null ? owner.name : base.name; set { if (owner != null) owner.name = value; else base.name = value; } }

        internal virtual void Attach(GameObject go)
        {
            owner = go;
            go.components.Add(this);
        }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T[] GetComponents<T>() => owner.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (this is MonoBehaviour mb && owner != null) Engine.RefreshBehaviour(mb, owner.activeInHierarchy);
            }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, live, started;

        internal override void Attach(GameObject go)
        {
            base.Attach(go);
            Engine.behaviours.Add(this);
        }

        // Runs the first step at once; later steps in the frames' coroutine phase until the object goes inactive or away.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (owner == null || !owner.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            Engine.Step(c);
            return c;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal double until;
        internal int frame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly double until;
        public WaitForSecondsRealtime(float time) { until = Time.unscaledTimeD + time; }
        public override bool keepWaiting => Time.unscaledTimeD + 1e-6 < until;
    }

    /// <summary>
    /// This carries none of Unity's members, such as isDone, progress or completed, and serves only
    /// as a type.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
    }
}

// Stand-in for the Unity engine's scene objects and frame loop: only what the launcher's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        public static Object Instantiate(Object original)
        {
            var map = new Dictionary<Object, Object>();
            var clone = ((GameObject)original).CloneInto(map);
            clone.name = original.name + "(Clone)";
            foreach (var component in map.Values.OfType<Component>())
                foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (field.GetValue(component) is Object value && map.TryGetValue(value, out var copy))
                        field.SetValue(component, copy);
            return clone;
        }

        public static void Destroy(Object obj)
        {
            GameObject.All.Remove((GameObject)obj);
            MonoBehaviour.All.RemoveAll(behaviour => behaviour.gameObject == obj);
        }

        internal Object Copy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        readonly List<Component> _components = new List<Component>();

        public readonly Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            transform.gameObject = this;
            All.Add(this);
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new() => (T)Add(new T());

        Component Add(Component component)
        {
            component.gameObject = this;
            _components.Add(component);
            if (component is MonoBehaviour behaviour)
                behaviour.Register();
            return component;
        }

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : class =>
            GetComponent<T>() ?? transform.children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);

        public void SendMessage(string methodName)
        {
            foreach (var component in _components.ToArray())
                MonoBehaviour.Call(component, methodName);
        }

        internal GameObject CloneInto(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name) { activeSelf = activeSelf };
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.localScale = transform.localScale;
            clone.transform.localPosition = transform.localPosition;
            foreach (var component in _components)
                map[component] = clone.Add((Component)component.Copy());
            foreach (var child in transform.children)
                child.gameObject.CloneInto(map).transform.parent = clone.transform;
            return clone;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        Transform _parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        public Vector3 localPosition;

        public Transform parent
        {
            get => _parent;
            set
            {
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }
    }

    public class MonoBehaviour : Component
    {
        internal static readonly List<MonoBehaviour> All = new List<MonoBehaviour>();
        List<Routine> _routines;
        bool _started;

        class Routine
        {
            public IEnumerator body;
            public object wait;

            // Goes on after null the next frame, after WaitForEndOfFrame at the end of the frame, after a WWW once it is done.
            public bool Step(bool endOfFrame)
            {
                if (wait is WWW www && !www.isDone || wait is WaitForEndOfFrame != endOfFrame)
                    return true;
                try
                {
                    if (!body.MoveNext())
                        return false;
                    wait = body.Current;
                    return true;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    return false;
                }
            }
        }

        internal void Register()
        {
            _routines = new List<Routine>();
            _started = false;
            All.Add(this);
        }

        public void StartCoroutine(IEnumerator routine)
        {
            var entry = new Routine { body = routine };
            if (entry.Step(false))
                _routines.Add(entry);
        }

        public void StopAllCoroutines() => _routines.Clear();

        internal static void Call(object target, string methodName)
        {
            try
            {
                target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        // One frame of the player loop: Awake and Start on new behaviours, Update, the coroutines, then those at the end of the frame.
        internal static void Frame()
        {
            var behaviours = All.Where(behaviour => behaviour.gameObject.activeInHierarchy).ToArray();
            foreach (var behaviour in behaviours.Where(behaviour => !behaviour._started))
            {
                behaviour._started = true;
                Call(behaviour, "Awake");
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours)
                Call(behaviour, "Update");
            foreach (var endOfFrame in new[] { false, true })
                foreach (var behaviour in All.ToArray())
                    foreach (var routine in behaviour._routines.ToArray())
                        if (behaviour._routines.Contains(routine) && !routine.Step(endOfFrame))
                            behaviour._routines.Remove(routine);
        }
    }
}

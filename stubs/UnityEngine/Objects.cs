// Stand-in for the engine's object model: objects, game objects, components, transforms, behaviours and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null, as in the engine.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// Unity's Equals treats a destroyed object as equal to null, as its == does, but here
        /// Equals compares references only, so a destroyed object is not Equals(null).
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return RuntimeHelpers.GetHashCode(this);
        }

        public override string ToString()
        {
            // Unity prints the full type name with its namespace, as in "Cube
            // (UnityEngine.GameObject)", while this stub prints only the short type name.
            return name + " (" + GetType().Name + ")";
        }

        /// <summary>
        /// Destroys at the end of the frame, as the engine does.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is null))
            {
                Engine.destroyQueue.Add(obj);
            }
        }

        /// <summary>
        /// Unity acts only on root objects and logs a warning otherwise, whereas this stub silently
        /// marks the root of whatever hierarchy the object belongs to.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.persistent = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Clones the whole hierarchy; the clone is parented before it wakes.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only GameObjects and Components can be cloned here; any other Object throws a
            // NullReferenceException at this line, where Unity would clone it.
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            GameObject clone = Cloner.Clone(source, parent);
            if (original is GameObject)
            {
                return clone as T;
            }
            int index = source.components.IndexOf(original as Component);
            return clone.components[index] as T;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true;
        internal bool isAsset;
        internal bool persistent;
        private Transform _transform;

        /// <summary>
        /// Any string is accepted as a tag in this stub, whereas Unity throws when a tag that is
        /// not defined in the project is assigned or searched for.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool isRect = components != null && components.Contains(typeof(RectTransform));
            _transform = isRect ? new RectTransform() : new Transform();
            Attach(_transform);
            Engine.allObjects.Add(this);
            if (components != null)
            {
                foreach (Type t in components.Where(c => c != typeof(RectTransform) && c != typeof(Transform)))
                {
                    AddComponent(t);
                }
            }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfValue && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value == activeSelfValue)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelfValue = value;
            Engine.ActivationChanged(this, was);
        }

        public bool CompareTag(string value)
        {
            return tag == value;
        }

        internal void Attach(Component c)
        {
            c.go = this;
            c.name = name;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                // A required RectTransform is skipped in this stub, while Unity replaces the
                // existing Transform with one.
                if (req.type != typeof(RectTransform) && GetComponent(req.type) == null)
                {
                    AddComponent(req.type);
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb)
            {
                Engine.behaviours.Add(mb);
                Engine.Wake(mb);
            }
            return c;
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public T[] GetComponents<T>()
        {
            return components.Where(c => !c.destroyed).OfType<T>().ToArray();
        }

        /// <summary>
        /// Depth first, this object first; inactive objects are left out unless asked for.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return Hierarchy(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        }

        /// <summary>
        /// The walk finds components on inactive objects and disabled behaviours too, whereas
        /// Unity's parameterless GetComponentInParent skips inactive GameObjects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = _transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default(T);
        }

        internal IEnumerable<GameObject> Hierarchy(bool includeInactive = true)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                yield break;
            }
            yield return this;
            foreach (Transform child in _transform.children.ToList())
            {
                foreach (GameObject g in child.gameObject.Hierarchy(includeInactive))
                {
                    yield return g;
                }
            }
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return Engine.allObjects.Where(g => !g.destroyed && g.tag == tag && g.activeInHierarchy).ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject
        {
            get { return go; }
        }

        public Transform transform
        {
            get { return go.transform; }
        }

        public string tag
        {
            get { return go.tag; }
            set { go.tag = value; }
        }

        public bool CompareTag(string value)
        {
            return go.CompareTag(value);
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return go.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return go.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }
    }

    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        /// <summary>
        /// Turning a behaviour on or off on an active object sends OnEnable or OnDisable.
        /// </summary>
        public bool enabled
        {
            get { return enabledValue; }
            set
            {
                if (value == enabledValue)
                {
                    return;
                }
                enabledValue = value;
                if (this is MonoBehaviour mb && go.activeInHierarchy)
                {
                    if (value)
                    {
                        Engine.Wake(mb);
                    }
                    else
                    {
                        Engine.Disable(mb);
                    }
                }
            }
        }

        internal bool isActiveAndEnabled
        {
            get { return enabledValue && go.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal bool enableSent;
        internal Messages messages;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + go.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Engine.coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
            {
                routine.stopped = true;
            }
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Engine.coroutines.Where(c => c.owner == this && c.routine == routine))
            {
                c.stopped = true;
            }
        }

        public void StopAllCoroutines()
        {
            Engine.StopCoroutines(this);
        }
    }

    /// <summary>
    /// The messages a behaviour type answers, found by reflection once per type.
    /// </summary>
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        /// <summary>
        /// Only these ten messages are ever found and sent in this stub; others that Unity sends,
        /// such as FixedUpdate or OnTriggerExit, are never called.
        /// </summary>
        private static readonly string[] names = { "Awake", "OnEnable", "Start", "Update", "LateUpdate", "OnDisable", "OnDestroy", "OnApplicationFocus", "OnTriggerEnter", "OnCollisionEnter" };

        private readonly Dictionary<string, MethodInfo> methods;
        private readonly MonoBehaviour target;

        internal Messages(MonoBehaviour target)
        {
            this.target = target;
            Type type = target.GetType();
            if (!cache.TryGetValue(type, out methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                foreach (string n in names)
                {
                    for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                            .FirstOrDefault(x => x.Name == n && x.GetParameters().Length <= 1);
                        if (m != null)
                        {
                            methods[n] = m;
                            break;
                        }
                    }
                }
                cache[type] = methods;
            }
        }

        internal bool Has(string message)
        {
            return methods.ContainsKey(message);
        }

        /// <summary>
        /// Calls the message if the type has it; an exception is logged and the frame goes on.
        /// </summary>
        internal void Send(string message, object arg = null)
        {
            if (!methods.TryGetValue(message, out MethodInfo m))
            {
                return;
            }
            try
            {
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool stopped;
        internal bool done;
        private int resumeFrame;
        private float resumeTime = -1f;
        private bool atEndOfFrame;
        private object waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Finished
        {
            get { return done || stopped || owner.destroyed; }
        }

        /// <summary>
        /// True when the coroutine may go on in this phase of the frame.
        /// </summary>
        internal bool Ready(bool endOfFrame)
        {
            if (Finished || atEndOfFrame != endOfFrame)
            {
                return false;
            }
            if (endOfFrame)
            {
                return true;
            }
            if (waitingFor is Coroutine other)
            {
                return other.Finished;
            }
            if (waitingFor is AsyncOperation op)
            {
                return op.isDone;
            }
            if (resumeTime >= 0f)
            {
                return Time.time >= resumeTime;
            }
            return Time.frameCount >= resumeFrame;
        }

        internal void Advance()
        {
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                done = true;
                return;
            }
            // Only WaitForSeconds, WaitForEndOfFrame, Coroutine and AsyncOperation are recognised
            // in this stub; a yielded IEnumerator is not run as a nested coroutine as Unity does,
            // and like null or any other value it only waits one frame.
            object y = routine.Current;
            waitingFor = y;
            atEndOfFrame = y is WaitForEndOfFrame;
            resumeTime = y is WaitForSeconds w ? Time.time + w.seconds : -1f;
            resumeFrame = Time.frameCount + 1;
        }
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentValue;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPos = Vector3.zero;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        public Transform parent
        {
            get { return parentValue; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return parentValue is null ? this : parentValue.root; }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToList().GetEnumerator();
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>
        /// Reparents, keeping the world pose unless told otherwise; activation follows the new parent.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, parentValue))
            {
                return;
            }
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scl = lossyScale;
            bool was = go.activeInHierarchy;
            if (!(parentValue is null))
            {
                parentValue.children.Remove(this);
            }
            parentValue = newParent;
            if (!(newParent is null))
            {
                newParent.children.Add(this);
                go.persistent = false;
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent is null ? Vector3.one : newParent.lossyScale;
                localScl = new Vector3(Div(scl.x, ps.x), Div(scl.y, ps.y), Div(scl.z, ps.z));
            }
            Engine.ActivationChanged(go, was);
        }

        private static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        public void SetAsFirstSibling()
        {
            if (!(parentValue is null))
            {
                parentValue.children.Remove(this);
                parentValue.children.Insert(0, this);
            }
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; }
        }

        public Vector3 lossyScale
        {
            get { return parentValue is null ? localScl : Vector3.Scale(parentValue.lossyScale, localScl); }
        }

        public Vector3 position
        {
            get { return parentValue is null ? localPos : parentValue.TransformPoint(localPos); }
            set { localPos = parentValue is null ? value : parentValue.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentValue is null ? localRot : parentValue.rotation * localRot; }
            set { localRot = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            return position + rotation * Vector3.Scale(lossyScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 s = lossyScale;
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        /// <summary>
        /// Rotates by Euler angles in local space, as the engine's default.
        /// </summary>
        public void Rotate(Vector3 eulers)
        {
            localRot = localRot * Quaternion.Euler(eulers);
        }

        public void Rotate(float x, float y, float z)
        {
            Rotate(new Vector3(x, y, z));
        }

        public void Rotate(Vector3 axis, float angle)
        {
            localRot = localRot * Quaternion.AngleAxis(angle, axis);
        }
    }

    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// The position against the parent's anchor; here the anchor is the parent's origin.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }
}

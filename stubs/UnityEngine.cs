// Stand-in for the Unity engine, the host program: its objects, components and frame loop, with
// only the members that the Calrano scripts call. It is not Unity's code. Host runs the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side: the scene's objects and the frame that runs their scripts like Unity.
    /// </summary>
    public static class Host
    {
        private static readonly List<GameObject>  s_objects    = new List<GameObject>();
        private static readonly List<Component>   s_components = new List<Component>();
        private static readonly HashSet<Component> s_started   = new HashSet<Component>();

        public static IReadOnlyList<GameObject> objects { get { return s_objects; } }

        internal static void Add(GameObject gameObject) { s_objects.Add(gameObject); }
        internal static void Add(Component component) { s_components.Add(component); }

        /// <summary>
        /// Start once for each component of an active GameObject not started yet, then Update on
        /// all of them, in the order they were added; Time.deltaTime is the frame's length.
        /// </summary>
        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            foreach (Component component in s_components.ToArray())
            {
                // Start runs in the first frame that finds the component active, and no Awake or
                // OnEnable is ever called, unlike Unity, which calls Awake as soon as a component
                // is added.
                if (component && component.gameObject.activeInHierarchy && s_started.Add(component))
                    Call(component, "Start");
            }
            foreach (Component component in s_components.ToArray())
            {
                if (component && component.gameObject.activeInHierarchy && s_started.Contains(component))
                    Call(component, "Update");
            }
            Input.s_keysUp.Clear();
        }

        /// <summary>
        /// Destroys every object and forgets the input, so a new scene starts from nothing.
        /// </summary>
        public static void Clear()
        {
            foreach (GameObject gameObject in s_objects.ToArray())
                Object.Destroy(gameObject);
            Input.mousePosition = Vector3.zero;
            Input.s_mouseButtons.Clear();
            Application.isQuitRequested = false;
        }

        internal static IEnumerable<T> FindAll<T>() where T : Component
        {
            foreach (Component component in s_components)
            {
                if (component is T found && component.gameObject.activeInHierarchy)
                    yield return found;
            }
        }

        internal static void Destroy(Component component)
        {
            Call(component, "OnDestroy");
            component.m_destroyed = true;
            s_components.Remove(component);
            s_started.Remove(component);
        }

        internal static void Destroy(GameObject gameObject)
        {
            foreach (Transform child in gameObject.transform)
                Object.Destroy(child.gameObject);
            foreach (Component component in gameObject.m_components)
                Destroy(component);
            gameObject.m_destroyed = true;
            gameObject.transform.parent = null;
            s_objects.Remove(gameObject);
        }

        // Unity calls Start, Update and OnDestroy by name, private ones too; an exception is logged
        // and the frame goes on.
        private static void Call(Component component, string methodName)
        {
            for (Type type = component.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null)
                    continue;
                try
                {
                    method.Invoke(component, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.Log(e.InnerException.ToString());
                }
                return;
            }
        }
    }

    public class Object
    {
        private string  m_name;
        internal bool   m_destroyed;

        public virtual string name { get { return m_name; } set { m_name = value; } }

        // null or destroyed counts as false, and a destroyed object equals null
        public static implicit operator bool(Object obj) { return (object)obj != null && !obj.m_destroyed; }
        public static bool operator ==(Object a, Object b) { return (!a && !b) || ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return ReferenceEquals(this, other); }
        public override int GetHashCode() { return base.GetHashCode(); }
        /// <summary>
        /// ToString gives only the name here, while Unity appends the type in brackets.
        /// </summary>
        public override string ToString() { return name; }

        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            // Destruction happens at once, with OnDestroy called inside this call, unlike Unity,
            // which delays it to the end of the current frame.
            if (obj is GameObject gameObject)
                Host.Destroy(gameObject);
            else
                Host.Destroy((Component)obj);
        }

        // there is a single scene, so every object already outlives it
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        private bool m_activeSelf = true;

        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            Host.Add(this);
            transform = AddComponent<Transform>();
        }

        public bool activeSelf { get { return m_activeSelf; } }
        public bool activeInHierarchy { get { return m_activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only the flag changes: no OnEnable or OnDisable is called, as Unity would do.
        /// </summary>
        public void SetActive(bool value) { m_activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.m_gameObject = this;
            m_components.Add(component);
            Host.Add(component);
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            foreach (Component component in m_components)
            {
                if (component is T found)
                    return found;
            }
            return null;
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;

        public GameObject gameObject { get { return m_gameObject; } }
        public Transform transform { get { return m_gameObject.transform; } }
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() where T : class { return m_gameObject.GetComponent<T>(); }
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    /// <summary>
    /// World position and local angles in degrees (x pitch, y yaw); a parent does not move its
    /// children, it only holds them.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        public Vector3 position;
        public Vector3 localEulerAngles;

        private Transform m_parent;
        private readonly List<Transform> m_children = new List<Transform>();

        public Transform parent
        {
            get { return m_parent; }
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                m_parent?.m_children.Add(this);
            }
        }

        public Vector3 forward { get { return Rotate(new Vector3(0f, 0f, 1f)); } }

        /// <summary>
        /// worldUp is ignored and roll is always zero, unlike Unity, which turns the up axis toward
        /// worldUp.
        /// </summary>
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 direction = worldPosition - position;
            if (direction.magnitude == 0f)
                return;
            direction.Normalize();
            float pitch = -(float)(Math.Asin(direction.y) * 180.0 / Math.PI);
            float yaw = (float)(Math.Atan2(direction.x, direction.z) * 180.0 / Math.PI);
            localEulerAngles = new Vector3((pitch + 360f) % 360f, (yaw + 360f) % 360f, 0f);
        }

        public Transform Find(string childName)
        {
            // Only direct children matching the whole name are found; Unity also accepts a path of
            // names separated by slashes.
            return m_children.Find(child => child.name == childName);
        }

        public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

        // pitch about x, then yaw about y
        internal Vector3 Rotate(Vector3 v)
        {
            double pitch = localEulerAngles.x * Math.PI / 180.0, yaw = localEulerAngles.y * Math.PI / 180.0;
            double y = v.y * Math.Cos(pitch) - v.z * Math.Sin(pitch);
            double z = v.y * Math.Sin(pitch) + v.z * Math.Cos(pitch);
            return new Vector3((float)(v.x * Math.Cos(yaw) + z * Math.Sin(yaw)), (float)y, (float)(-v.x * Math.Sin(yaw) + z * Math.Cos(yaw)));
        }
    }

    /// <summary>
    /// A pinhole camera at its transform over a screen of pixelWidth x pixelHeight.
    /// </summary>
    public class Camera : Behaviour
    {
        public int      pixelWidth  = 1920;
        public int      pixelHeight = 1080;
        public float    fieldOfView = 60f;

        /// <summary>
        /// The first active camera found is returned, with no check of the MainCamera tag that
        /// Unity requires.
        /// </summary>
        public static Camera main { get { return Host.FindAll<Camera>().FirstOrDefault(); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = pixelHeight / 2f;
            float tanHalfFov = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            Vector3 local = new Vector3((position.x - pixelWidth / 2f) / halfHeight * tanHalfFov, (position.y - halfHeight) / halfHeight * tanHalfFov, 1f);
            return transform.position + transform.Rotate(local * position.z);
        }
    }

    /// <summary>
    /// A sphere of the given radius around its GameObject's position.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest collider of an active GameObject that the ray enters within maxDistance.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            foreach (Collider collider in Host.FindAll<Collider>())
            {
                Vector3 toCentre = collider.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                float radiusSquared = collider.radius * collider.radius;
                if (missSquared > radiusSquared)
                    continue;
                float distance = along - (float)Math.Sqrt(radiusSquared - missSquared);
                if (distance < 0f || distance > maxDistance || (hitInfo.collider != null && distance >= hitInfo.distance))
                    continue;
                hitInfo.collider = collider;
                hitInfo.distance = distance;
            }
            return hitInfo.collider != null;
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            direction.Normalize();
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float    distance;
    }
}

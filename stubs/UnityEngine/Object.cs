// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): a plain list of scene objects, not the engine. Only what src/ and
// the start program call.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Clones a GameObject with its components and children and places the clone.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = GameObject.Clone((GameObject)original);
            copy.transform.position = position;
            return copy;
        }

        /// <summary>
        /// Removal is immediate here, while Unity destroys at the end of the frame. Only a
        /// GameObject is accepted, whereas Unity can also destroy a single component.
        /// </summary>
        public static void Destroy(Object obj)
        {
            GameObject go = (GameObject)obj;
            foreach (GameObject child in go.Children())
            {
                Destroy(child);
            }
            GameObject.scene.Remove(go);
            go.destroyed = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        readonly Transform ownTransform;
        internal bool destroyed;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name)
        {
            this.name = name;
            ownTransform = AddComponent<Transform>();
            scene.Add(this);
        }

        /// <summary>As in Unity, a destroyed object's transform can't be reached.</summary>
        public Transform transform
        {
            get
            {
                if (destroyed)
                {
                    throw new System.InvalidOperationException("The GameObject " + name + " has been destroyed but is still accessed.");
                }
                return ownTransform;
            }
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value && !activeSelf)
            {
                // Enabling an object restarts its Animators from their default state.
                foreach (Animator animator in components.OfType<Animator>())
                {
                    animator.lastPlayed = null;
                }
            }
            activeSelf = value;
        }

        /// <summary>
        /// Unlike Unity, adding a component calls no Awake or OnEnable.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public static GameObject Find(string name)
        {
            return scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>Calls the named method on every component of an active object, as Unity's SendMessage.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            if (!activeInHierarchy)
            {
                return;
            }
            foreach (Component component in components.ToList())
            {
                Engine.Call(component, methodName, value);
            }
        }

        internal List<GameObject> Children()
        {
            return scene.Where(g => g.transform.parent == transform).ToList();
        }

        internal static GameObject Clone(GameObject original)
        {
            GameObject copy = new GameObject(original.name + "(Clone)");
            copy.tag = original.tag;
            copy.activeSelf = original.activeSelf;
            copy.transform.localEulerAngles = original.transform.localEulerAngles;
            foreach (Component component in original.components.Where(c => !(c is Transform)))
            {
                Component clone = component.Clone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            foreach (GameObject child in original.Children())
            {
                GameObject childCopy = Clone(child);
                childCopy.transform.position = child.transform.position;
                childCopy.transform.parent = copy.transform;
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public string tag { get { return gameObject.tag; } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares lists and other reference fields with the
        /// original, whereas Unity's Instantiate copies serialized fields.
        /// </summary>
        internal virtual Component Clone()
        {
            return (Component)MemberwiseClone();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localEulerAngles;
        /// <summary>
        /// Positions are plain world values, so unlike Unity, moving or reparenting a parent does
        /// not move its children.
        /// </summary>
        public Transform parent;
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal double resumeAt;
        internal int steppedInFrame;
        internal bool done;

        /// <summary>Runs the routine to its next yield and notes when it may go on.</summary>
        internal void Step()
        {
            steppedInFrame = Time.frameCount;
            done = !routine.MoveNext();
            WaitForSeconds wait = done ? null : routine.Current as WaitForSeconds;
            resumeAt = wait == null ? 0 : Time.timeAsDouble + wait.seconds;
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { routine = routine };
            coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            coroutines.ForEach(c => c.done = true);
            coroutines.Clear();
        }

        internal void ResumeCoroutines()
        {
            foreach (Coroutine coroutine in coroutines.ToList())
            {
                if (!coroutine.done && coroutine.steppedInFrame < Time.frameCount && Time.timeAsDouble >= coroutine.resumeAt)
                {
                    coroutine.Step();
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal override Component Clone()
        {
            MonoBehaviour clone = (MonoBehaviour)base.Clone();
            clone.started = false;
            clone.coroutines = new List<Coroutine>();
            return clone;
        }
    }
}

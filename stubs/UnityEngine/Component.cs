// Stand-in for Unity's UnityEngine.Component, Behaviour and MonoBehaviour (coroutines and Invoke run by StandIn's player loop).
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject
        {
            get { return owner; }
        }

        public Transform transform
        {
            get { return owner.transform; }
        }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        /// <summary>
        /// Read-only here, whereas Unity's Component.tag can also be set, which changes the
        /// GameObject's tag.
        /// </summary>
        public string tag
        {
            get { return owner.tag; }
        }

        public Rigidbody2D rigidbody2D
        {
            get
            {
                // Searches this object and then its parents, unlike Unity's rigidbody2D shortcut,
                // which looks only on this GameObject.
                for (Transform t = transform; t != null; t = t.parentField)
                {
                    Rigidbody2D body = t.gameObject.GetComponent<Rigidbody2D>();
                    if (body)
                    {
                        return body;
                    }
                }
                return null;
            }
        }

        public Camera camera
        {
            get { return GetComponent<Camera>(); }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal IEnumerator routine;
        internal float waitUntil;
        internal int resumeFrame;
        internal bool done;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine " + methodName + " couldn't be started because " + name + " is inactive");
                return null;
            }
            var routine = (IEnumerator)StandIn.Invoke(this, methodName, value);
            var coroutine = new Coroutine { owner = this, methodName = methodName, routine = routine };
            StandIn.coroutines.Add(coroutine);
            StandIn.Advance(coroutine);
            return coroutine;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in StandIn.coroutines)
            {
                if (c.owner == this && c.methodName == methodName)
                {
                    c.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in StandIn.coroutines)
            {
                if (c.owner == this)
                {
                    c.done = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            StandIn.invokes.Add(new StandIn.Invocation { owner = this, methodName = methodName, time = Time.time + time });
        }

        public void CancelInvoke(string methodName)
        {
            StandIn.invokes.RemoveAll(i => i.owner == this && i.methodName == methodName);
        }

        public bool IsInvoking(string methodName)
        {
            return StandIn.invokes.Exists(i => i.owner == this && i.methodName == methodName);
        }
    }
}

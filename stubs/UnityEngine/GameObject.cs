// Stand-in for Unity's UnityEngine.GameObject: components, activation, hierarchy queries and SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        private string objectName;
        public int layer;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when a tag not defined in the
        /// project is assigned.
        /// </summary>
        public string tag = "Untagged";
        internal bool activeSelfField = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            objectName = name;
            StandIn.gameObjects.Add(this);
            Attach(new Transform());
        }

        public override string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeSelf
        {
            get { return activeSelfField; }
        }

        public bool activeInHierarchy
        {
            get { return activeSelfField && !destroyed && (transform.parentField == null || transform.parentField.gameObject.activeInHierarchy); }
        }

        public ParticleSystem particleSystem
        {
            get { return GetComponent<ParticleSystem>(); }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            bool wasActive = activeInHierarchy;
            activeSelfField = value;
            StandIn.OnHierarchyChange(this, wasActive);
        }

        internal void Attach(Component component)
        {
            component.owner = this;
            components.Add(component);
            StandIn.components.Add(component);
        }

        public T AddComponent<T>() where T : Component
        {
            var component = (T)Activator.CreateInstance(typeof(T), true);
            Attach(component);
            if (activeInHierarchy && component is MonoBehaviour behaviour)
            {
                StandIn.Awake(behaviour);
            }
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    return found;
                }
            }
            return default(T);
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T found && !c.destroyed)
                {
                    list.Add(found);
                }
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        void Collect<T>(List<T> list, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            list.AddRange(GetComponents<T>());
            foreach (Transform child in transform.children)
            {
                child.gameObject.Collect(list, includeInactive);
            }
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    received |= StandIn.Call(c, methodName, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver on " + name);
            }
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in StandIn.gameObjects)
            {
                // Whole-name match only, whereas Unity's GameObject.Find also accepts a
                // slash-separated path through parents and children.
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }
    }
}

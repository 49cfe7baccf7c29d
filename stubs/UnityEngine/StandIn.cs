// Stand-in only (not a Unity API): the host's part of the engine. It keeps the world, runs the player loop one
// frame at a time, feeds touches and keys, sends application messages and resets the world between tests.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class StandIn
    {
        const float FrameTime = 1f / 60f;

        internal static List<GameObject> gameObjects = new List<GameObject>();
        internal static List<Component> components = new List<Component>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static List<Object> destroyQueue = new List<Object>();
        internal static int frameCount;
        static float fixedTimeAccumulator;
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        internal class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
        }

        /// <summary>Empties the world and puts time, screen, input, audio and physics back to their defaults.</summary>
        public static void Reset()
        {
            gameObjects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            frameCount = 0;
            fixedTimeAccumulator = 0f;
            Time.ResetClock();
            Screen.SetResolution(640, 960, true);
            Input.touchList.Clear();
            Input.keysDown.Clear();
            AudioListener.volume = 1f;
            Physics2D.gravity = new Vector2(0f, -9.81f);
            Physics2D.overlapping.Clear();
            UICamera.hoveredObject = null;
        }

        /// <summary>Touch 0 for the next frame; a Began or Moved touch turns Stationary after it, an Ended one goes away.</summary>
        public static void SetTouch(Vector2 screenPosition, TouchPhase phase)
        {
            Vector2 last = Input.touchList.Count > 0 ? Input.touchList[0].position : screenPosition;
            var touch = new Touch { position = screenPosition, rawPosition = screenPosition, phase = phase, deltaPosition = screenPosition - last };
            Input.touchList.Clear();
            Input.touchList.Add(touch);
        }

        /// <summary>The key is down for the next frame only.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.keysDown.Add(key);
        }

        /// <summary>Runs frames for the given seconds of unscaled time.</summary>
        public static void Wait(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames; i++)
            {
                Frame();
            }
        }

        /// <summary>Sends a message such as OnApplicationPause or OnApplicationQuit to every behaviour on an active object.</summary>
        public static void SendToAll(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed && c.gameObject.activeInHierarchy)
                {
                    Call(c, methodName, value);
                }
            }
        }

        public static void Frame()
        {
            frameCount++;
            Time.Advance(FrameTime);
            foreach (MonoBehaviour b in Behaviours())
            {
                if (Runs(b) && !b.started)
                {
                    b.started = true;
                    Call(b, "Start", null);
                }
            }
            fixedTimeAccumulator += Time.deltaTime;
            while (fixedTimeAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedTimeAccumulator -= Time.fixedDeltaTime;
                CallStarted("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
            }
            CallStarted("Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || frameCount < c.resumeFrame || Time.time < c.waitUntil)
                {
                    continue;
                }
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.time > Time.time || !invokes.Contains(i))
                {
                    continue;
                }
                invokes.Remove(i);
                if (!i.owner.destroyed)
                {
                    Invoke(i.owner, i.methodName, null);
                }
            }
            CallStarted("LateUpdate");
            foreach (Object o in destroyQueue.ToArray())
            {
                DestroyNow(o);
            }
            destroyQueue.Clear();
            Input.keysDown.Clear();
            if (Input.touchList.Count > 0)
            {
                Touch t = Input.touchList[0];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                {
                    Input.touchList.Clear();
                }
                else
                {
                    Input.touchList[0] = new Touch { position = t.position, rawPosition = t.rawPosition, phase = TouchPhase.Stationary };
                }
            }
        }

        static MonoBehaviour[] Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (Component c in components)
            {
                if (c is MonoBehaviour b)
                {
                    list.Add(b);
                }
            }
            return list.ToArray();
        }

        /// <summary>Calls an update method on every started behaviour that runs.</summary>
        static void CallStarted(string methodName)
        {
            foreach (MonoBehaviour b in Behaviours())
            {
                if (Runs(b) && b.started)
                {
                    Call(b, methodName, null);
                }
            }
        }

        static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.awoken && b.enabled && b.gameObject.activeInHierarchy;
        }

        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                c.done = true;
                return;
            }
            c.resumeFrame = frameCount + 1;
            // Only WaitForSeconds sets a delay here; any other yielded value, including another
            // coroutine or a nested routine, resumes on the next frame, whereas Unity waits for a
            // yielded coroutine to finish.
            c.waitUntil = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0f;
        }

        internal static void Awake(MonoBehaviour b)
        {
            if (b.awoken)
            {
                return;
            }
            b.awoken = true;
            Call(b, "Awake", null);
        }

        internal static void OnHierarchyChange(GameObject go, bool wasActive)
        {
            bool isActive = go.activeInHierarchy;
            if (!wasActive && isActive)
            {
                OnBecameActive(go);
            }
            else if (wasActive && !isActive)
            {
                OnBecameInactive(go);
            }
        }

        /// <summary>
        /// Only Awake is sent on activation; unlike Unity, no OnEnable message follows it.
        /// </summary>
        internal static void OnBecameActive(GameObject go)
        {
            if (!go.activeSelf)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.destroyed)
                {
                    Awake(b);
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                OnBecameActive(child.gameObject);
            }
        }

        /// <summary>
        /// Coroutines stop as in Unity, but no OnDisable message is sent to the behaviours.
        /// </summary>
        static void OnBecameInactive(GameObject go)
        {
            foreach (Coroutine c in coroutines)
            {
                if (c.owner.gameObject == go)
                {
                    c.done = true;
                }
            }
            foreach (Transform child in go.transform.children)
            {
                OnBecameInactive(child.gameObject);
            }
        }

        /// <summary>
        /// Unlike Unity, removal here sends no OnDisable or OnDestroy message to the destroyed
        /// behaviours.
        /// </summary>
        static void DestroyNow(Object o)
        {
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                if (go.transform.parentField != null)
                {
                    go.transform.parentField.children.Remove(go.transform);
                }
                gameObjects.Remove(go);
                go.destroyed = true;
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.owner.components.Remove(c);
                components.Remove(c);
                foreach (Coroutine r in coroutines)
                {
                    if (r.owner == c)
                    {
                        r.done = true;
                    }
                }
                invokes.RemoveAll(i => i.owner == c);
            }
        }

        static MethodInfo Find(Type type, string methodName)
        {
            if (methodCache.TryGetValue((type, methodName), out MethodInfo cached))
            {
                return cached;
            }
            MethodInfo found = null;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == methodName && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methodCache[(type, methodName)] = found;
            return found;
        }

        /// <summary>Calls the named method if the object has it, with the value when it takes one; false if it has none.</summary>
        internal static bool Call(object target, string methodName, object value)
        {
            MethodInfo m = Find(target.GetType(), methodName);
            if (m == null)
            {
                return false;
            }
            Invoke(target, methodName, value);
            return true;
        }

        internal static object Invoke(object target, string methodName, object value)
        {
            MethodInfo m = Find(target.GetType(), methodName);
            if (m == null)
            {
                throw new MissingMethodException(target.GetType().Name, methodName);
            }
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}

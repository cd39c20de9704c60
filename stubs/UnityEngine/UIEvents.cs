// Stand-in for the Unity engine API (not the engine itself): UnityEvent, UnityAction, EventSystem and pointer events.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        protected List<Delegate> calls = new List<Delegate>();

        public void RemoveAllListeners() { calls.Clear(); }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { calls.Add(call); }

        public void Invoke()
        {
            foreach (Delegate call in calls.ToArray()) ((UnityAction)call)();
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in calls.ToArray()) ((UnityAction<T0>)call)(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static bool PointerOverGameObject;
        static EventSystem active;

        public static EventSystem current
        {
            get
            {
                if (active != null && active.enabled && active.gameObject.activeInHierarchy) return active;
                active = null;
                foreach (GameObject go in GameObject.SceneObjects)
                {
                    EventSystem es = go.activeInHierarchy ? go.GetComponent<EventSystem>() : null;
                    if (es != null && es.enabled) return active = es;
                }
                return null;
            }
        }

        /// <summary>
        /// This returns a flag set from elsewhere, whereas Unity's version tests the pointer
        /// against the UI under it.
        /// </summary>
        public bool IsPointerOverGameObject() { return PointerOverGameObject; }

        /// <summary>
        /// The body is empty here, while Unity's version changes the selection and sends deselect
        /// and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { }
    }
}

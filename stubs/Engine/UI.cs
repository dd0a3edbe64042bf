// Stand-ins for the Unity engine's UI and events (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems, UnityEngine.Timeline) and for TextMesh Pro (TMPro): state only,
// nothing is drawn; the host clicks buttons by invoking their events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                try { call(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void Invoke(T0 arg)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
                try { call(arg); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        [NonSerialized] ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    public class EventTrigger : Behaviour
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        [NonSerialized] List<Entry> entries = new List<Entry>();
        public List<Entry> triggers { get => entries; set => entries = value; }
    }
}

namespace UnityEngine.Timeline
{
    public class TrackAsset : ScriptableObject { }
}

namespace TMPro
{
    using UnityEngine;

    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public string text = "";
    }
}

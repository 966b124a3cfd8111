// Stand-in for the Unity engine's UI: canvases and the Text, Image, Button and InputField
// components keep their data; nothing is drawn. The player presses buttons by calling the game's
// handlers and types into fields by ending their edit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        public int sortingOrder;
    }

    public class RectTransform : Component
    {
        public Vector2 sizeDelta;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.black;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Selectable : Behaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public bool interactable = true;
        public Transition transition = Transition.ColorTint;
    }

    public class Button : Selectable
    {
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }

        public string text = string.Empty;
        public SubmitEvent onEndEdit = new SubmitEvent();
    }
}

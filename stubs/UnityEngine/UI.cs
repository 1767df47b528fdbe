// Stand-in for Unity's UnityEvent and uGUI (Graphic, Image, Text, Selectable, Button, Toggle). They hold
// values; the example "presses" a button by invoking its onClick.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public class UnityEvent
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void Invoke() { foreach (var c in calls.ToArray()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (var c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which resizes the RectTransform to the sprite's
        /// native size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        Image img;
        public bool interactable { get; set; } = true;
        // The Image on the same object unless one was set.
        public Image image { get => img != null ? img : GetComponent<Image>(); set => img = value; }
        /// <summary>
        /// Returns only the flag in this stub; Unity also gives false when an enclosing CanvasGroup
        /// disallows interaction.
        /// </summary>
        public bool IsInteractable() => interactable;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => clicked; set => clicked = value; }
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }
}

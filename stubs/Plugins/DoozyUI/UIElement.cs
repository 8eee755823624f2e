// Stand-in for DoozyUI's UIElement and UIManager: Show activates the object, Hide deactivates it at once (no animations),
// both set isVisible and fire the in/out events when asked; UIManager finds elements by elementName, inactive ones too.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace DoozyUI
{
    public class UIElement : MonoBehaviour
    {
        internal static readonly List<UIElement> _all = new List<UIElement>();

        public string elementName = "";
        public bool useInAnimationsStartEvents, useOutAnimationsFinishEvents;
        public UnityEvent onInAnimationsStart = new UnityEvent(), onOutAnimationsFinish = new UnityEvent();
        public bool isVisible { get; private set; }

        // Every element made (scene objects, prefabs and their copies) is listed, so that UIManager finds inactive ones.
        public UIElement() { _all.Add(this); }

        void OnEnable() => isVisible = true;
        // "Start hidden": the element hides itself when it first starts. disableWhenHidden false: hidden by disabling its own
        // Canvas, the object stays active (as DoozyUI does).
        public bool startHidden, disableWhenHidden = true;
        void Start() { if (startHidden) Hide(true); }

        public void Show(bool instant = false)
        {
            gameObject.SetActive(true);
            if (!disableWhenHidden) GetComponent<Canvas>().enabled = true;
            isVisible = true;
            if (useInAnimationsStartEvents) onInAnimationsStart.Invoke();
        }

        public void Hide(bool instant = false)
        {
            isVisible = false;
            if (useOutAnimationsFinishEvents) onOutAnimationsFinish.Invoke();
            if (disableWhenHidden) gameObject.SetActive(false);
            else GetComponent<Canvas>().enabled = false;
        }
    }

    public static class UIManager
    {
        public static void ShowUiElement(string elementName) { foreach (UIElement e in Named(elementName)) e.Show(); }
        public static void HideUiElement(string elementName) { foreach (UIElement e in Named(elementName)) e.Hide(); }

        // The elements of the open scenes (not prefabs) with that name.
        static List<UIElement> Named(string aName)
        {
            UIElement._all.RemoveAll(e => e == null);
            return UIElement._all.FindAll(e => e.elementName == aName && e.gameObject.scene.IsValid());
        }
    }
}

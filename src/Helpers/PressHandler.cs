/*
 * Invokes an Inspector-wired UnityEvent as soon as a pointer goes down on this object, before any
 * release.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Game.Helpers
{
    public class PressHandler : MonoBehaviour, IPointerDownHandler
    {
        [System.Serializable]
        public class ButtonPressEvent : UnityEvent { }

        public ButtonPressEvent OnPress = new ButtonPressEvent();

        public void OnPointerDown(PointerEventData eventData)
        {
            OnPress.Invoke();
        }
    }
}

// Stand-in for SuperScrollView's ClickEventListener: a component that passes a pointer click on its
// object to one handler, given the object.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SuperScrollView
{
    public class ClickEventListener : MonoBehaviour, IPointerClickHandler
    {
        private Action<GameObject> _onClick;

        public static ClickEventListener Get(GameObject obj)
        {
            return obj.GetComponent<ClickEventListener>() ?? obj.AddComponent<ClickEventListener>();
        }

        public void SetClickEventHandler(Action<GameObject> handler) { _onClick = handler; }

        public void OnPointerClick(PointerEventData eventData)
        {
            _onClick?.Invoke(gameObject);
        }
    }
}

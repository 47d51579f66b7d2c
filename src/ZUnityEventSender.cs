using UnityEngine.EventSystems;

/// <summary>
/// Turns the pointer events of its object into GameEvents.UnityEvent with the object as trigger
/// (GameEvents.2.cs), so the paint view hears taps, presses and drags on its scroll view.
/// </summary>
public class ZUnityEventSender : ZComponentBase, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IBeginDragHandler, IDragHandler
{
    public void OnPointerDown(PointerEventData data) { Send(GameEvents.UnityEvent.EventType.PointerDown, data); }
    public void OnPointerUp(PointerEventData data) { Send(GameEvents.UnityEvent.EventType.PointerUp, data); }
    public void OnPointerClick(PointerEventData data) { Send(GameEvents.UnityEvent.EventType.PointerClick, data); }
    public void OnBeginDrag(PointerEventData data) { Send(GameEvents.UnityEvent.EventType.BeginDrag, data); }
    public void OnDrag(PointerEventData data) { Send(GameEvents.UnityEvent.EventType.Drag, data); }

    void Send(GameEvents.UnityEvent.EventType type, PointerEventData data)
    {
        GetEventComp().Send(GameEvents.UnityEvent.Create(type, data, gameObject));
    }
}

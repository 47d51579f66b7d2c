/*
 * ScrollRect that shares drag gestures with a parent scroller. At drag start it keeps the gesture
 * only if the motion runs mainly along its own scroll axis and the content can still move that
 * way. Otherwise begin, drag and end are all forwarded to the parent hierarchy. IsDraging keeps
 * all three phases with the same receiver.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ZUIScrollView : ScrollRect
{
    private bool IsDraging;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        Vector2 delta = Vector2.zero;
        delta = eventData.delta;
        bool canDrag = false;
        // When both axes are enabled only the vertical rule applies; with neither enabled, every
        // drag is forwarded.
        if (vertical)
        {
            canDrag = Mathf.Abs(delta.x) < Mathf.Abs(delta.y);
            if (canDrag)
            {
                // At an edge the gesture is handed on: dragging down (delta.y < 0) at position 1,
                // the top, or dragging up at 0, the bottom, cannot scroll any further.
                if (delta.y < 0 && verticalNormalizedPosition >= 0.999f)
                {
                    canDrag = false;
                }
                else if (delta.y > 0 && verticalNormalizedPosition <= 0.001f)
                {
                    canDrag = false;
                }
            }
        }
        else if (horizontal)
        {
            canDrag = Mathf.Abs(delta.x) > Mathf.Abs(delta.y);
            if (canDrag)
            {
                if (delta.x < 0 && horizontalNormalizedPosition >= 0.999f)
                {
                    canDrag = false;
                }
                else if (delta.x > 0 && horizontalNormalizedPosition <= 0.001f)
                {
                    canDrag = false;
                }
            }
        }

        if (canDrag)
        {
            IsDraging = true;
            base.OnBeginDrag(eventData);
        }
        else
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.beginDragHandler);
        }
    }

    public override void OnDrag(PointerEventData eventData)
    {
        if (IsDraging)
        {
            base.OnDrag(eventData);
        }
        else
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.dragHandler);
        }
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        if (IsDraging)
        {
            IsDraging = false;
            base.OnEndDrag(eventData);
        }
        else
        {
            ExecuteEvents.ExecuteHierarchy(transform.parent.gameObject, eventData, ExecuteEvents.endDragHandler);
        }
    }
}

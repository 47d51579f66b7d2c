/*
 * Turns Unity input into single-finger and two-finger events that other components subscribe to.
 * Update runs DeviceTouchCheck each frame. DeviceTouchCheck reads the current touches and raises
 * Began, Moved or End events with screen positions. EditorTouchCheck raises the same single-touch
 * events from the left mouse button. SetMode decides whether a press that starts over a UI element
 * is dropped (COMMON_MODE) or still reported (UI_MODE).
 */
using System;
using UnityEngine;


/// <summary>
/// put the script on the EventSystem Game Object
/// The attached canvas is transperant
/// the 'ray cast target' of UI Image will block the touch 
/// so use 'graphic raycaster' & 'CanvasGroup' of EventSystem-> Canvas component to disable RayCast 
/// </summary>
public class TouchController : ZGestureRecognizer {

	public delegate void SingleTouchBegan(Vector2 vec);
	public delegate void SingleTouchMoved(Vector2 vec, float xdir, float ydir);
	public delegate void SingleTouchEnd(Vector2 vec);

	public delegate void MultiTouchBegan(Vector2 vec1, Vector2 vec2);
	public delegate void MultiTouchMoved(Vector2 vec1, Vector2 vec2);
	public delegate void MultiTouchEnd(Vector2 vec1, Vector2 vec2);

	public event TouchController.SingleTouchBegan OnSingleTouchBegan;
	public event TouchController.SingleTouchMoved OnSingleTouchMoved;
	public event TouchController.SingleTouchEnd OnSingleTouchEnd;

	public event TouchController.MultiTouchBegan OnMultiTouchBegan;
	public event TouchController.MultiTouchMoved OnMultiTouchMoved;
	public event TouchController.MultiTouchEnd OnMultiTouchEnd;

	/// <summary>
	/// objects may be transperant and touchable
	/// </summary>
	public enum MODE
	{
		COMMON_MODE,
		UI_MODE,
	}

	/// <summary>
	/// Set when EditorTouchCheck accepts a mouse press. It gates the held and release branches, so
	/// a press dropped for landing on UI raises no Moved or End event.
	/// </summary>
	bool m_bTouching;
	private MODE m_mode;

	public void SetMode(MODE m)
	{
		m_mode = m;
	}

    public void Update()
    {
	    DeviceTouchCheck();
    }

    void EditorTouchCheck()
    {
        if (Input.GetMouseButtonDown(0))
        {
			if(m_mode != MODE.UI_MODE && GameUtils.IsPointerOverUIObject())
			{
				return ;
			}
			m_bTouching = true;
            if (OnSingleTouchBegan != null)
                OnSingleTouchBegan.Invoke(Input.mousePosition);
        }
        else if (Input.GetMouseButton(0))
        {
			if(!m_bTouching)
				return ;
			// The Mouse X and Mouse Y axes give this frame's pointer movement, passed as xdir and
			// ydir.
			if (OnSingleTouchMoved != null)
				OnSingleTouchMoved.Invoke(Input.mousePosition, Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"));
        }
        else if (Input.GetMouseButtonUp(0))
        {
			if(!m_bTouching)
				return ;
			if (OnSingleTouchEnd != null)
				OnSingleTouchEnd.Invoke(Input.mousePosition);
			m_bTouching = false;
        }
    }

    void DeviceTouchCheck()
    {
        if (Input.touchCount == 1)
        {
            var one = Input.GetTouch(0).position;
            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Began:
					// Only the Began phase goes through the UI check; the Moved and Ended phases
					// of the same touch are reported as they come.
					if(m_mode != MODE.UI_MODE && GameUtils.IsPointerOverUIObject())
					{
						return ;
					}
                    if (OnSingleTouchBegan != null)
                        OnSingleTouchBegan.Invoke(one);
                    break;
                case TouchPhase.Moved:
                    if (OnSingleTouchMoved != null)
                    {
                        // deltaPosition is the movement since the last frame, so xdir and ydir are
                        // per-frame deltas, not offsets from where the touch began.
                        var dist = Input.GetTouch(0).deltaPosition;
                        OnSingleTouchMoved.Invoke(one, dist.x, dist.y);
                    }
                    break;
                case TouchPhase.Ended:
                    if (OnSingleTouchEnd != null)
                        OnSingleTouchEnd.Invoke(one);
                    break;
            }

        }
        else if (Input.touchCount > 1)
        {
            // Only the first two touches are read; any further fingers are ignored.
            var one = Input.GetTouch(0).position;
            var two = Input.GetTouch(1).position;

            // Phases are checked in the order Began, Moved, Ended, and at most one event fires per
            // frame. If finger 1 begins while finger 0 moves, only OnMultiTouchBegan fires.
            // Stationary and Canceled phases on both fingers raise nothing.
            if (Input.GetTouch(0).phase == TouchPhase.Began || Input.GetTouch(1).phase == TouchPhase.Began)
            {
                if (OnMultiTouchBegan != null)
                    OnMultiTouchBegan.Invoke(one, two);
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                if (OnMultiTouchMoved != null)
                    OnMultiTouchMoved.Invoke(one, two);
            }
            else if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(1).phase == TouchPhase.Ended)
            {
                if (OnMultiTouchEnd != null)
                    OnMultiTouchEnd.Invoke(one, two);
            }
        }
    }
}

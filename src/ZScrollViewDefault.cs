/*
 * Pins a ScrollRect to its top or bottom when the view appears. Awake and Start halt any inertia.
 * Start sets the position and then reapplies it for the next frames, so layout changes in those
 * frames don't leave it off the chosen end.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ZScrollViewDefault : MonoBehaviour
{
    public enum Pos
    {
        TOP,
        BOTTOM
    }

    public Pos defaultPos;

    void Awake ()
    {
        ScrollRect scrollView = GetComponent<ScrollRect>();
        if (scrollView != null)
        {
              scrollView.StopMovement();
        }
    }

    // Use this for initialization
    void Start ()
    {
        ScrollRect scrollView = GetComponent<ScrollRect>();
        if (scrollView != null)
        {
            scrollView.StopMovement();
            ResetScrollView(scrollView);
            StartCoroutine(ForceResetScrollView(scrollView));
        }
    }

    void ResetScrollView(ScrollRect scrollView)
    {
        switch (defaultPos)
        {
            case ZScrollViewDefault.Pos.TOP:
                // Normalized position 1 is the top of the content and 0 is the bottom.
                scrollView.verticalNormalizedPosition = 1.0f;
                break;
            case ZScrollViewDefault.Pos.BOTTOM:
                scrollView.verticalNormalizedPosition = 0.0f;
                break;
            default:
                break;
        }
    }

    IEnumerator ForceResetScrollView(ScrollRect scrollView)
    {
        // Each yield waits one frame, so the position is reapplied over about ten frames.
        for (int i = 0; i < 10; i++)
        {
            this.ResetScrollView(scrollView);
            yield return 0;
        }
    }
}

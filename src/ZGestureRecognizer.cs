/*
 * Turns rotate and scale gestures from the Fingers library into one event, tagged with a Type, for
 * scripts on the same object. Awake makes sure the FingersScript singleton exists so that Start
 * can register both recognizers with it. Each recognizer's Updated callback goes to
 * GestureCallback, which matches the sender by reference and raises OnGesture. Enabling or
 * disabling this component switches the whole shared FingersScript instance, not just these two
 * recognizers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DigitalRubyShared;

//手势 - 该组件可挂载在其他脚本期望接收手势发送的游戏对象上
public class ZGestureRecognizer : ZComponentBase
{
    public enum Type
    {
        Rotate, Scale,
    };

    public delegate void ToGesture(ZGestureRecognizer.Type type, GestureRecognizer gesture, ICollection<GestureTouch> touches);

    private RotateGestureRecognizer rotateRecognizer;
    private ScaleGestureRecognizer scaleRecognizer;

    public GameObject FingersScriptPrefab;
    private ToGesture onGesture;
    /// <summary>
    /// Lock-free subscribe and unsubscribe: the new delegate chain is written only if the field
    /// still holds the value read, so the loop retries when another thread swapped it in between.
    /// </summary>
    public event ToGesture OnGesture
    {
        add
        {
            ToGesture eventAction;
            ToGesture oldEventAction;
            do
            {
                eventAction = this.onGesture;
                oldEventAction = System.Threading.Interlocked.CompareExchange(ref this.onGesture, (ToGesture)Delegate.Combine(eventAction, value), eventAction);
            } while (oldEventAction != eventAction);
        }
        remove
        {
            ToGesture eventAction;
            ToGesture oldEventAction;
            do
            {
                eventAction = this.onGesture;
                oldEventAction = System.Threading.Interlocked.CompareExchange(ref this.onGesture, (ToGesture)Delegate.Remove(eventAction, value), eventAction);
            } while (oldEventAction != eventAction);
        }
    }

    /// <summary>
    /// Has no effect until Start has created the recognizers, so setting it earlier is lost.
    /// </summary>
    public GameObject platformSpecificView
    {
        set 
        {
            if (rotateRecognizer != null)
            {
                rotateRecognizer.PlatformSpecificView = value;
            }
            if (scaleRecognizer != null)
            {
                scaleRecognizer.PlatformSpecificView = value;
            }
        }
    }

    private void Awake()
    {
        // Must run before Start, which reads FingersScript.Instance to add gestures.
        FingersScript.CreateSingletonFromPrefabIfNeeded(FingersScriptPrefab);
    }

    // Use this for initialization
    void Start()
    {
        rotateRecognizer = new RotateGestureRecognizer();
        rotateRecognizer.Updated += GestureCallback;
        FingersScript.Instance.AddGesture(rotateRecognizer);

        scaleRecognizer = new ScaleGestureRecognizer();

        scaleRecognizer.Updated += GestureCallback;
        FingersScript.Instance.AddGesture(scaleRecognizer);
    }
  
	void OnEnable()
	{

        // The guard skips the toggle when no singleton exists, as can happen on enable before
        // Awake has created it.
        if (FingersScript.Instance != null)
        {
            FingersScript.Instance.enabled = true;
        }
	}

	void OnDisable()
	{
        if (FingersScript.Instance != null)
        {
            FingersScript.Instance.enabled = false;
        }
	}

    private void GestureCallback(GestureRecognizer gesture, ICollection<GestureTouch> touches)
    {
        if(onGesture != null)
        {
            // Nothing is raised when there are no subscribers or the sender is neither of this
            // component's recognizers.
            if(gesture == scaleRecognizer)
            {
                onGesture(Type.Scale,gesture,touches);
            }
            else if(gesture == rotateRecognizer)
            {
                onGesture(Type.Rotate,gesture,touches);
            }
        }
    }
}

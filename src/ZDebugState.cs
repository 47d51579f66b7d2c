/*
 * Shows a smoothed frame rate and the screen height each frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZDebugState : ZComponentBase
{
    public Text label;
    float deltaTime = 0.0f;

    void Start ()
    {

    }

    void Update ()
    {
        // Moves 10% toward each new frame time, damping jitter.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        label.text = Mathf.Ceil (fps) + " " + Screen.height;
    }
}

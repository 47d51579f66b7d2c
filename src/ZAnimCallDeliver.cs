/*
 * Lets an animation event invoke one of the listed UnityEvents by array index.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class ZAnimCallDeliver : MonoBehaviour
{
    public UnityEngine.Events.UnityEvent[] _events;

    public void CallByIndex(int index)
    {
        if (index >= _events.Length) return;
        _events[index].Invoke();
    }
}

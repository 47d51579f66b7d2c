/*
 * Back-key target that, if onlyWhenVisible is set, counts only while active in hierarchy.
 */
using UnityEngine;

public class ZBackButton : MonoBehaviour {
    public bool onlyWhenVisible = false;
    public bool IsValid()
    {
        if (!onlyWhenVisible) return true;

        return gameObject.activeInHierarchy;
    }
}

/*
 * Runs two engine-bound checks on small UI parts. A horizontal scroll view at its left end must
 * keep a leftward drag, but pass a rightward pull to its parent's begin-drag handler. Page dots
 * hidden by a lower count must show again when the count rises.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Small UI parts' rules, in this process.
[Collection("engine")]
public class UiPartsTests
{
    class Parent : MonoBehaviour, IBeginDragHandler
    {
        /// <summary>
        /// Counts the begin-drag calls that reach the parent, so the test can see whether the view
        /// passed one on.
        /// </summary>
        public int begun;
        public void OnBeginDrag(PointerEventData eventData) { begun++; }
    }

    [Fact]
    public void AHorizontalViewAtItsLeftEndScrollsTowardItsContentAndLeavesAPullPastTheEdgeToItsParent()
    {
        Parent parent = new GameObject("parent").AddComponent<Parent>();
        GameObject go = new GameObject("view");
        go.transform.SetParent(parent.transform);
        ((RectTransform)go.transform).sizeDelta = new Vector2(100, 100);
        ZUIScrollView view = go.AddComponent<ZUIScrollView>();
        view.vertical = false;
        view.content = (RectTransform)new GameObject("content").transform;
        view.content.SetParent(go.transform);
        view.content.sizeDelta = new Vector2(300, 100);
        // Position 0 puts the 300-wide content at its left end inside the 100-wide view, so only a
        // rightward pull goes past the edge.
        view.horizontalNormalizedPosition = 0;
        view.OnBeginDrag(new PointerEventData(null) { delta = new Vector2(-5, 0) });
        Assert.Equal(0, parent.begun);
        view.OnBeginDrag(new PointerEventData(null) { delta = new Vector2(5, 0) });
        Assert.Equal(1, parent.begun);
        Object.Destroy(parent.gameObject);
    }

    [Fact]
    public void PageDotsHiddenByALowerCountShowAgainWhenItRises()
    {
        GameObject go = new GameObject("dots");
        // Adding the component while the object is inactive defers its Awake and OnEnable until
        // activation, so _icon is assigned before they run.
        go.SetActive(false);
        ZPageIndicator dots = go.AddComponent<ZPageIndicator>();
        dots._icon = new GameObject("dot").AddComponent<UnityEngine.UI.Image>();
        dots._icon.transform.SetParent(go.transform);
        go.SetActive(true);
        dots.count = 3;
        dots.count = 1;
        dots.count = 3;
        // GetComponentsInChildren skips inactive objects by default, so 3 means every dot is
        // active again after the drop to 1.
        Assert.Equal(3, go.GetComponentsInChildren<UnityEngine.UI.Image>().Length);
        Object.Destroy(go);
    }
}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This visual component will offer a Canvas with RectTransform mask. Usually used in introduction & guide movie.
/// The RectTransform can be moved & resized runtime for satisfying designing. e.g. move / resize it while clicking a new level.
/// NOTE: Remember include the ZCanvasShape.shader(you can also add the material in Resource folder)). 
/// </summary>
[RequireComponent(typeof(Graphic))]
[ExecuteInEditMode]
public class ZIntroMask : MonoBehaviour, ICanvasRaycastFilter {

    /// <summary>
    /// The rect left visible by the shader's _MaskRect cutout.
    /// </summary>
    public RectTransform MaskArea { get; set; }
    /// <summary>
    /// Usually ScrollView or Button
    /// </summary>
    public RectTransform TouchableArea { get; set; }
    public bool IsBlockTouch { get; set; }

    private Canvas _cachedCanvas;
    private Transform _cachedCanvasTransform;
    private readonly Vector3[] _worldCorners = new Vector3[4];
    private readonly Vector3[] _canvasCorners = new Vector3[4];

    void Awake()
    {
        Graphic graphic = GetComponent<Graphic>();
        _cachedCanvas = graphic.canvas;
        if (_cachedCanvas != null)
        {
            _cachedCanvasTransform = _cachedCanvas.transform;
        }
    }

    void OnEnable()
    {
        Graphic graphic = GetComponent<Graphic>();
        _cachedCanvas = graphic.canvas;
        if (_cachedCanvas != null)
        {
            _cachedCanvasTransform = _cachedCanvas.transform;
        }
    }

    void Update()
    {
        if (_cachedCanvas != null)
        {
            SetMask();
        }
    }

    private void SetMask()
    {
        Rect maskRect = GetCanvasRect();
        Material material = GetComponent<Graphic>().material;
        // SetMask runs every frame, including in edit mode, so the mask follows the rect as it
        // moves or resizes.
        material.SetVector("_MaskRect", new Vector4(maskRect.x, maskRect.y, maskRect.size.x, maskRect.size.y));
    }

    public Rect GetCanvasRect()
    {
        if (_cachedCanvas == null || MaskArea == null) return new Rect();
        MaskArea.GetWorldCorners(_worldCorners);
        for (int i = 0; i < 4; i++)
        {
            _canvasCorners[i] = _cachedCanvasTransform.InverseTransformPoint(_worldCorners[i]);
        }

        // Uses corners 0 (bottom-left) and 2 (top-right) in canvas-local space.
        return new Rect(_canvasCorners[0].x, _canvasCorners[0].y, _canvasCorners[2].x - _canvasCorners[0].x, _canvasCorners[2].y - _canvasCorners[0].y);
    }

    /// <summary>
    /// If IsBlockTouch is true, then when input location is in TouchableArea, the UI object will not be blocked. IsRaycastLocationValid returns false at the Touchable area.
    /// Usually when TouchableArea is a button, blocking all the input is necessary to avoid wrong operation.
    /// </summary>
    /// <returns>
    /// Whether the raycast is valid.
    /// </returns>
    public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera)
    {
        // When not blocking, every raycast passes through. When blocking, touches inside
        // TouchableArea pass through and all others are caught.
        return IsBlockTouch && (TouchableArea == null || RectTransformUtility.RectangleContainsScreenPoint(TouchableArea, sp, eventCamera) == false);
    }
}

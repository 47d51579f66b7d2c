/*
 * Makes a secondary camera follow the pointer's world position each frame and draw with
 * glassShader as a replacement shader. UpdateViewport sets its orthographic size from the height
 * of a UI rect relative to the main camera.
 */
using UnityEngine;

public class ZMagnifyingGlass : ZComponentBase {
    public ZGameScene theGameScene;

    public Shader glassShader;
    
    private Camera glassCamera;
	// Use this for initialization
	void Start () {
        glassCamera = GetComponent<Camera>();
        glassCamera.SetReplacementShader(glassShader, null);
    }	
	// Update is called once per frame
	void Update () {

        Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        Vector3 target = mp;
        target.z = transform.position.z;
        transform.position = target;
	}

    public void Visible( bool v )
    {
        glassCamera.enabled = v;
    }

    public void UpdateViewport( RectTransform sample )
    {
        Vector3[] corners = new Vector3[4];
        sample.GetWorldCorners(corners);

        float bottom, top;
        bottom = Camera.main.ScreenToWorldPoint(corners[0]).y;
        top = Camera.main.ScreenToWorldPoint(corners[1]).y;

        Vector3 wp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        // Scales the main camera's size by the rect's world height divided by the world y of the
        // screen's top edge, then halves the result.
        glassCamera.orthographicSize = Camera.main.orthographicSize * (top - bottom) / wp.y / 2;
    }
}

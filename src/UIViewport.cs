/*
 * Each frame, fits this camera's viewport to the screen area between two transforms as the source
 * camera sees them, and sets its orthographic size in proportion to that area's height.
 */
using UnityEngine;

/// <summary>
/// Align the specified target using the viewport camera.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour {
public Camera sourceCamera;
public Transform topLeft;
public Transform bottomRight;
public float fullSize = 1f;
private Camera mCam;

void Start () {
    mCam = GetComponent<Camera>();
    // With no source camera assigned, the main camera is used.
    if (sourceCamera == null) sourceCamera = Camera.main;
}

void LateUpdate () {
    if (topLeft != null && bottomRight != null) {
        var tl = sourceCamera.WorldToScreenPoint(topLeft.position);
        var br = sourceCamera.WorldToScreenPoint(bottomRight.position);
        // On a 1000x800 screen, with topLeft at (100,600) and bottomRight at (500,200), this gives
        // the rect (0.1, 0.25, 0.4, 0.5), and fullSize 1 gives size 0.5.
        var rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
                (br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);
        var size = fullSize * rect.height;

        if (rect != mCam.rect) mCam.rect = rect;
        if (mCam.orthographicSize != size) mCam.orthographicSize = size;
    }
}
}

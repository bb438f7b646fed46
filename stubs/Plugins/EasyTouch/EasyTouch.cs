// Stand-in for EasyTouch, written for this project from its callers: not the library's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The touch gesture recogniser: its settings and its gesture events. The engine stand-in
/// reports no touches, so no gesture is ever recognised and no event is raised.
/// </summary>
public class EasyTouch : MonoBehaviour
{
    public enum SwipeType
    {
        None,
        Left,
        Right,
        Up,
        Down,
        Other,
    }

    public delegate void TouchHandler(Gesture gesture);

    public static EasyTouch instance;

    public static event TouchHandler On_SimpleTap;
    public static event TouchHandler On_SimpleTap2Fingers;
    public static event TouchHandler On_Swipe;
    public static event TouchHandler On_Swipe2Fingers;
    public static event TouchHandler On_SwipeEnd;
    public static event TouchHandler On_SwipeEnd2Fingers;
    public static event TouchHandler On_TouchStart;
    public static event TouchHandler On_TouchDown;
    public static event TouchHandler On_TouchDown2Fingers;
    public static event TouchHandler On_TouchUp;
    public static event TouchHandler On_TouchUp2Fingers;
    public static event TouchHandler On_LongTapEnd;
    public static event TouchHandler On_Drag;
    public static event TouchHandler On_DragEnd;
    public static event TouchHandler On_PinchIn;
    public static event TouchHandler On_PinchOut;
    public static event TouchHandler On_PinchEnd;
    public static event TouchHandler On_Twist;
    public static event TouchHandler On_TwistEnd;

    public bool autoSelect;
    public LayerMask pickableLayers;
    public float longTapTime = 1f;
    public bool enabledNGuiMode;
    public List<Camera> nGUICameras = new List<Camera>();
    public LayerMask nGUILayers;
    public Camera easyTouchCamera;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// The camera gestures are read through: the one set, else the main camera.
    /// </summary>
    public static Camera GetCamera()
    {
        if (instance != null && instance.easyTouchCamera != null)
        {
            return instance.easyTouchCamera;
        }
        return Camera.main;
    }
}

/// <summary>
/// One recognised gesture.
/// </summary>
public class Gesture
{
    public Vector2 position;
    public Vector2 startPosition;
    public Vector2 deltaPosition;
    public float deltaTime;
    public EasyTouch.SwipeType swipe;
    public GameObject pickObject;
}

// Stand-in for EasyTouch, written for this project from its callers: not the library's code.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The touch gesture recogniser: its settings and its gesture events. The engine stand-in
/// reports no touches, so a gesture is raised only for a touch the host gives (Touch).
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
    /// Not EasyTouch's API: the host's touch, as the engine stand-in reads none. One finger goes
    /// down at a screen position over an object (null: over nothing), moves to a second position
    /// within the frame, and lifts: the touch's start, then a simple tap where it did not move,
    /// else a swipe and its end (up, down, left or right, by its larger move), then its release.
    /// The object is picked only on the pickable layers; with no recogniser, nothing is raised.
    /// </summary>
    public static void Touch(Vector2 from, Vector2 to, GameObject over)
    {
        if (instance == null)
        {
            return;
        }
        Gesture gesture = new Gesture { startPosition = from, position = from, deltaTime = Time.deltaTime };
        if (instance.autoSelect && over != null && (instance.pickableLayers & (1 << over.layer)) != 0)
        {
            gesture.pickObject = over;
        }
        Raise(On_TouchStart, gesture);
        gesture.position = to;
        gesture.deltaPosition = to - from;
        Vector2 move = gesture.deltaPosition;
        if (move == Vector2.zero)
        {
            Raise(On_SimpleTap, gesture);
        }
        else
        {
            gesture.swipe = Mathf.Abs(move.x) > Mathf.Abs(move.y) ? (move.x > 0 ? SwipeType.Right : SwipeType.Left) : (move.y > 0 ? SwipeType.Up : SwipeType.Down);
            Raise(On_Swipe, gesture);
            Raise(On_SwipeEnd, gesture);
        }
        Raise(On_TouchUp, gesture);
    }

    private static void Raise(TouchHandler handler, Gesture gesture)
    {
        if (handler != null)
        {
            handler(gesture);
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

/// <summary>
/// Touch and gesture events with explicit codes from 0 to 22; NUM is 23, which is the count of the
/// codes before it.
/// </summary>
public enum ControlEvents
{
    NONE = 0,
    SWIPE_LEFT = 1,
    SWIPE_RIGHT = 2,
    SWIPE_UP = 3,
    SWIPE_DOWN = 4,
    SWIPE_OTHER = 5,
    SWIPE = 6,
    TAP_LEFT = 7,
    TAP_RIGHT = 8,
    TAP_ANYWHERE = 9,
    TOUCH_DOWN = 10,
    TOUCH_UP = 11,
    TOUCH_START = 12,
    TOUCH_LEFT = 13,
    TOUCH_RIGHT = 14,
	TOUCH_LONG_UP = 15,
    DRAG = 16,
    DRAG_END = 17,
    PINCH_IN = 18,
    PINCH_OUT = 19,
    PINCH_END = 20,
    TWIST = 21,
    TWIST_END = 22,
    NUM = 23,
}

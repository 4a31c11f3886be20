/*
 * Reduces the mouse or one touch to a phase and a position, kept in shared fields that updMouse
 * refreshes and the other methods read. On a handheld the first touch's phase and position are
 * copied. Elsewhere the left button's down, up and held states become Began, Ended, and Moved or
 * Stationary. Hit tests check a position against a GUITexture's pixelInset.
 */
using UnityEngine;

// One pointer: the mouse, or the first touch on a handheld. Positions in screen pixels, origin bottom left.
public sealed class MouseTouch {

    static readonly MouseTouch instance = new MouseTouch();

    TouchPhase mousePhase;
    Vector2 mousePosition;

    MouseTouch() {
        mousePhase = TouchPhase.Canceled;
        mousePosition = Vector2.zero;
    }

    public static MouseTouch Instance {
        get { return instance; }
    }

    // Canceled while nothing is pressed.
    public TouchPhase MousePhase {
        get { return mousePhase; }
    }

    public Vector2 MousePosition {
        get { return mousePosition; }
    }

    // Read the pointer; the screens call this once a frame.
    public void updMouse() {
        if (SystemInfo.deviceType == DeviceType.Handheld) {
            Touch[] touches = Input.touches;
            if (touches.Length > 0) {
                mousePhase = touches[0].phase;
                mousePosition = touches[0].position;
            } else {
                // The position is left as it was when the finger lifts, so it still reads where
                // the touch ended.
                mousePhase = TouchPhase.Canceled;
            }
            return;
        }
        Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        if (Input.GetMouseButtonDown(0)) {
            mousePhase = TouchPhase.Began;
        } else if (Input.GetMouseButtonUp(0)) {
            mousePhase = TouchPhase.Ended;
        } else if (Input.GetMouseButton(0)) {
            // Compared with the position stored on the previous call, since the assignment below
            // comes after this check.
            mousePhase = pos != mousePosition ? TouchPhase.Moved : TouchPhase.Stationary;
        } else {
            mousePhase = TouchPhase.Canceled;
        }
        mousePosition = pos;
    }

    public TouchPhase GetMouseTouchPhase() {
        return mousePhase;
    }

    public bool IsMouseTouchOnTexr(GUITexture texr) {
        return isOnTexr(mousePosition, texr);
    }

    public bool isMouseOnTexr(GUITexture texr) {
        return isOnTexr(mousePosition, texr);
    }

    public bool IsMouseTouchInRect(Rect rect) {
        return rect.Contains(mousePosition);
    }

    public bool isTouchOnTexr(Touch touch, GUITexture texr) {
        return isOnTexr(touch.position, texr);
    }

    public bool IsTouchInRect(Touch touch, Rect rect) {
        return rect.Contains(touch.position);
    }

    // On an enabled texture of an active object.
    bool isOnTexr(Vector2 pos, GUITexture texr) {
        // A disabled texture or a hidden object never counts as hit, even when the position lies
        // inside its inset.
        return texr.enabled && texr.gameObject.activeInHierarchy && texr.pixelInset.Contains(pos);
    }
}

// Stand-in for NGUI's UICamera: finds the interface collider under touch 0 through its own camera and sends it
// OnPress, OnDrag and OnClick.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static GameObject hoveredObject;
    public LayerMask eventReceiverMask = -1;
    public float touchClickThreshold = 40f;
    private GameObject pressed;
    private Vector2 totalDelta;

    void Update()
    {
        if (Input.touchCount == 0)
        {
            hoveredObject = null;
            return;
        }
        // Only touch 0 is read and the mouse is ignored, unlike NGUI's UICamera, which also
        // handles the mouse and further touches.
        Touch touch = Input.GetTouch(0);
        Collider2D hit = Physics2D.OverlapPoint(camera.ScreenToWorldPoint(touch.position), eventReceiverMask);
        hoveredObject = hit ? hit.gameObject : null;
        if (touch.phase == TouchPhase.Began)
        {
            pressed = hoveredObject;
            totalDelta = Vector2.zero;
            if (pressed)
            {
                pressed.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (touch.phase == TouchPhase.Moved && pressed)
        {
            totalDelta += touch.deltaPosition;
            pressed.SendMessage("OnDrag", touch.deltaPosition, SendMessageOptions.DontRequireReceiver);
        }
        else if (touch.phase == TouchPhase.Ended && pressed)
        {
            GameObject released = pressed;
            pressed = null;
            released.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
            if (released == hoveredObject && totalDelta.magnitude <= touchClickThreshold)
            {
                released.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}

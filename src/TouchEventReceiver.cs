/*
 * Turns the first touch on screen into messages sent to this object's components: one at touch
 * start, the raw position on each move, and one when the touch ends or is cancelled.
 */
using UnityEngine;

[RequireComponent (typeof (Collider2D))]
public class TouchEventReceiver : MonoBehaviour 
{
	void Update() 
	{
		// Only touch index 0 is read, so extra fingers are ignored; a stationary touch sends
		// nothing, and with RequireReceiver Unity logs an error if no component handles the
		// message.
		if (Input.touchCount > 0)
		{
			Touch touch = Input.GetTouch(0);
			if (touch.phase == TouchPhase.Began) 
			{
				gameObject.SendMessage("OnTouchStart", SendMessageOptions.RequireReceiver);
			}
			else if (touch.phase == TouchPhase.Moved) 
			{
				gameObject.SendMessage("OnTouchMove", touch.rawPosition, SendMessageOptions.RequireReceiver);
			}
			else if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) 
			{
				gameObject.SendMessage("OnTouchEnd", SendMessageOptions.RequireReceiver);
			}
		}
	}
}

/*
 * Makes this camera render into the screen rectangle spanned by two world-space markers as seen
 * through a source camera, the main camera by default, recomputing it after every frame's updates,
 * in edit mode too.
 */
using UnityEngine;



[AddComponentMenu("NGUI/UI/Viewport Camera")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class UIViewport : MonoBehaviour {
    public Camera sourceCamera;
    public Transform topLeft, bottomRight;
    public float fullSize = 1f;

    private Camera mCam;

    void Start () {
        mCam = camera;

        if (sourceCamera == null)
        {
            sourceCamera = Camera.main;
        }
    }

    void LateUpdate () {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 screenTopLeft = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 screenBottomRight = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // Screen y grows upward, so the bottom marker sets the origin: on 1000x800 with
            // markers at (100,600) and (500,200) the rect is (0.1, 0.25, 0.4, 0.5).
            Rect rect = new Rect
    	    (
    		    screenTopLeft.x / Screen.width,
      		    screenBottomRight.y / Screen.height,
      		    (screenBottomRight.x - screenTopLeft.x) / Screen.width,
      		    (screenTopLeft.y - screenBottomRight.y ) / Screen.height
            );


	        // Orthographic size follows the rect's height fraction, so a height of 0.5 gives half
	        // of fullSize.
	        float size = fullSize * rect.height;

	        // Only update the rectangle and size if something actually changes
	        if (rect != mCam.rect)
            {
                mCam.rect = rect;
            }

	        if (mCam.orthographicSize != size)
            {
                mCam.orthographicSize = size;
            }
        }
    }
}

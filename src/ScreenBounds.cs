/*
 * Keeps four box colliders just outside the camera view, plus a marker at the top-left of the
 * playable area, and rebuilds them when the screen size or orthographic size changes. The left and
 * right walls follow the playable width instead of the screen edge when the screen is wider than
 * playableWorldWidth. The top and bottom walls always follow the view. Init registers the instance
 * returned by GetInstance and does the first build.
 */
using UnityEngine;
using ZalbeTix.Weapons;

namespace ZalbeTix
{
    public class ScreenBounds : MonoBehaviour
    {
        /// <summary>
        /// Set in Init, so GetInstance returns null before then.
        /// </summary>
        private static ScreenBounds singletonInstance;
        
        public Transform playableAreaTopLeftMarker;
        public BoxCollider2D top, bottom, left, right;
        /// <summary>
        /// Values from the last rebuild, compared each frame to detect a resize or zoom.
        /// </summary>
        private float lastWidth, lastHeight, lastOrthoSize;
        public float playableWorldWidth = 3.6864f;
        public float boundsThickness = 20f;

        public static ScreenBounds GetInstance()
        {
            return singletonInstance;
        }

        public void Init(ColorOverlay colorOverlay)
        {
            singletonInstance = this;
            this.RefreshBounds();
        }

        public float GetWorldYOfScreenTop()
        {
            // Top of the orthographic view in world space: camera y plus orthographicSize, which
            // is the view's half height.
            return this.camera.transform.position.y + this.camera.orthographicSize;
        }

        private void Update()
        {
            if( this.lastWidth != Screen.width || this.lastHeight != Screen.height || this.lastOrthoSize != this.camera.orthographicSize )
            {
                this.RefreshBounds();
            }
        }

        private void RefreshBounds()
        {
            // update
            this.lastWidth = Screen.width;
            this.lastHeight = Screen.height;
            this.lastOrthoSize = this.camera.orthographicSize;

            // World Y of the screen top, measured from the origin; the colliders below are offset
            // from the camera by the view's half height instead.
            float distanceToTop = this.GetWorldYOfScreenTop();
            float screenLeftEdge = this.camera.transform.position.x - (this.lastWidth / this.lastHeight) * this.camera.orthographicSize;
            // Narrow screens use their real left edge; wider ones clamp to half of
            // playableWorldWidth left of the camera, so with 3.6864 and the camera at 0 the edge
            // is -1.8432.
            float playableAreaLeft = Mathf.Abs( this.camera.transform.position.x - screenLeftEdge ) < playableWorldWidth / 2f ? screenLeftEdge : this.camera.transform.position.x + playableWorldWidth / -2f;

            this.playableAreaTopLeftMarker.transform.position = new Vector3( playableAreaLeft, distanceToTop, 0f );

            // Each wall sits half its thickness beyond its edge, so its inner face lies on that
            // edge. For example, an orthographic size of 5 and a thickness of 20 put the top
            // wall's centre 15 above the camera, spanning 5 to 25.
            this.top.transform.position = this.camera.transform.position + Vector3.up * ( this.camera.orthographicSize + this.boundsThickness / 2f );
            this.bottom.transform.position = this.camera.transform.position + Vector3.up * ( this.camera.orthographicSize + this.boundsThickness / 2f ) * -1f;
            this.left.transform.position = this.camera.transform.position + Vector3.right * ( playableAreaLeft - this.camera.transform.position.x - this.boundsThickness / 2f );
            // Mirrors the left wall around the camera's x, so the right inner face is as far right
            // of the camera as playableAreaLeft is to its left.
            this.right.transform.position = this.camera.transform.position + Vector3.right * ( ( playableAreaLeft - this.camera.transform.position.x ) * -1f + this.boundsThickness / 2f );

            // Horizontal walls span the full view width plus one thickness on each side, so they
            // overlap the side walls at the corners.
            this.top.size = new Vector2( (this.lastWidth / this.lastHeight) * this.camera.orthographicSize * 2f + this.boundsThickness * 2f, this.boundsThickness );
            this.bottom.size = new Vector2( (this.lastWidth / this.lastHeight) * this.camera.orthographicSize * 2f + this.boundsThickness * 2f, this.boundsThickness );
            this.left.size = new Vector2( (this.boundsThickness), this.camera.orthographicSize * 2f + this.boundsThickness * 2f );
            this.right.size = new Vector2( this.boundsThickness, this.camera.orthographicSize * 2f + this.boundsThickness * 2f );
        }
    }
}

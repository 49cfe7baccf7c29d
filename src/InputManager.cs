/*
 * Turns the first touch into world-space weapon input each frame. Touches that begin over a UI
 * element are ignored. Other touch starts go to WeaponManager.OnInputDown and
 * Inventory.OnWorldInputDown. Ends and cancels release the weapon, and any other phase passes the
 * movement since the last frame as a drag. Every frame the current position is also sent to
 * OnInputUpdate.
 */
using UnityEngine;
using ZalbeTix.Character;
using ZalbeTix.Weapons;
using ZalbeTix.UI;

namespace ZalbeTix
{
    public class InputManager : MonoBehaviour
    {
        private WeaponManager weaponManager;
        private Inventory inventory;

        private bool overUIObject;

        /// <summary>
        /// Position from the previous frame, used to turn the current position into a drag delta.
        /// </summary>
        private Vector3 lastInputWorldPos;
        
        public void Init(GameManager gameManager)
        {
            this.weaponManager = gameManager.weaponManager;
            this.inventory = gameManager.inventory;
        }

        public void Update()
        {
            this.UpdateInput();
        }

        private void UpdateInput()
        {
            // With no touch, the position stays at the origin and is still passed to OnInputUpdate
            // below.
            Vector3 worldInputPos = new Vector3(0f, 0f, 0f);

            if( Input.touchCount > 0 )
            {
                Touch touch = Input.GetTouch(0);

                worldInputPos = Camera.main.ScreenToWorldPoint( touch.position );
                // Flattened to z = 0 so the point lies on the 2D play plane rather than at the
                // camera's depth.
                worldInputPos = new Vector3( worldInputPos.x, worldInputPos.y, 0f );

                this.overUIObject = UICamera.hoveredObject != null;

                if( touch.phase == TouchPhase.Began && this.overUIObject )
                {
                    // Ignore inputs on UI:
                }
                else if( touch.phase == TouchPhase.Began && !this.overUIObject )
                {
                    this.weaponManager.OnInputDown( worldInputPos );
                    this.inventory.OnWorldInputDown();
                }
                else if( touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled )
                {
                    // Releases are forwarded even when the finger ends over UI, since only the
                    // Began phase checks overUIObject.
                    this.weaponManager.OnInputUp( worldInputPos );
                }
                else
                {
                    // Moved and Stationary phases land here, and a stationary touch gives a zero
                    // delta.
                    Vector3 worldInputDelta = worldInputPos - this.lastInputWorldPos;
                    this.weaponManager.OnInputDrag( worldInputDelta );
                }
            }

            this.weaponManager.OnInputUpdate( worldInputPos );
            this.lastInputWorldPos = worldInputPos;
        }
    }
}

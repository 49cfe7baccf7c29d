/*
 * Drives one of the mower's wheels. Only on the physics step where the character changes side
 * relative to the mower does it set a motor toward that side and swap gravity scales, so the wheel
 * nearer the character gets the lighter foreWheelGravity and the other gets rearWheelGravity. The
 * stored side starts as right, so a motor is first assigned when the character is on the left or
 * after a change of side.
 */
using UnityEngine;

namespace ZalbeTix.Weapons
{
	public class LawnMowerWheel : MonoBehaviour
	{
		public LawnMower mower;
		public WheelJoint2D wheel;
		
		public float driveRightSpeed;
		public float driveLeftSpeed;
		public bool isRightWheel;
		private bool wasCharacterRightOfMower = true;
		
		public float rearWheelGravity = 1f;
		public float foreWheelGravity = 0.2f;
		
		private void FixedUpdate()
		{
			if(mower.IsCharacterToTheRight() && !wasCharacterRightOfMower)
			{
				// A new motor struct is assigned because the joint's motor is a value copied in
				// and out, not edited in place.
				JointMotor2D motor = new JointMotor2D();
		        motor.motorSpeed = driveRightSpeed;
		        motor.maxMotorTorque = 10000;
		        wheel.motor = motor;
				
				//Shift weight:
				if (isRightWheel)
				{
					rigidbody2D.gravityScale = foreWheelGravity;
				}
				else
				{
					rigidbody2D.gravityScale = rearWheelGravity;
				}
			}
			else if(!mower.IsCharacterToTheRight() && wasCharacterRightOfMower)
			{
				JointMotor2D motor = new JointMotor2D();
		        motor.motorSpeed = driveLeftSpeed;
		        motor.maxMotorTorque = 10000;
		        wheel.motor = motor;
				
				//Shift weight:
				if (isRightWheel)
				{
					rigidbody2D.gravityScale = rearWheelGravity;
				}
				else
				{
					rigidbody2D.gravityScale = foreWheelGravity;
				}
			}
			
			// The side is recorded every step so that the motor and gravity changes fire only on a
			// change.
			wasCharacterRightOfMower = mower.IsCharacterToTheRight();
		}
	}
}

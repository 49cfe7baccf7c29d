/*
 * Passes collisions to the DamageManager unless the first contact's collider carries a BodyPart
 * marker.
 */
using UnityEngine;

namespace ZalbeTix.Character
{
	public class ImpactWatcher : MonoBehaviour 
	{
		public DamageManager damageManager;

		public void OnCollisionEnter2D(Collision2D collision) 
		{
			if (collision.contacts[0].collider.GetComponent<BodyPart>() == null)
			{
				damageManager.OnImpact(collision);
			}
		}
	}
}

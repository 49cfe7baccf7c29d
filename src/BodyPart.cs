/*
 * Empty marker component; ImpactWatcher skips collisions whose first contact collider has one.
 */
using UnityEngine;

namespace ZalbeTix
{
	public class BodyPart : MonoBehaviour
	{
		
	}
}

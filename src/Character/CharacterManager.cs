/*
 * Drives the ragdoll character. Init places it at the bottom edge of the camera view, records each
 * body part collider with its starting local pose, initialises the expression and damage
 * components, then resets the character. While the character is neither grabbed nor dead,
 * FixedUpdate lifts the head with a force that ramps up after each grab release or impact. It also
 * answers physics queries about which parts lie under a point or along a line, and tints every
 * child sprite.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ZalbeTix.Character
{
	public class CharacterManager : MonoBehaviour 
	{
		private ExpressionManager characterExpressions;
		private DamageManager damageManager;

		public Collider2D headInputZone;
		public Collider2D head;
		public Collider2D body;
		public Collider2D armLeft;
		public Collider2D armRight;
		public Collider2D legLeft;
		public Collider2D legRight;

		private List<BodyPart> partsList;

		private bool isGrabbed = false;
		/// <summary>
		/// Starts far in the past so the stand force is already fully ramped at startup.
		/// </summary>
		private float timeOfLastGrabOrImpact = -100;
		private float mostRecentTimeBeingGrabbed = -100;

		public float standForce = 10f;
		public float standTime = 2f;
		public AnimationCurve standRamp;

		public Transform centreOfMass;

		private SpriteRenderer[] sprites;

		public LayerMask characterPartsExistOn;

		private bool isDead = false;

		public void Init(GameManager gameManager)
		{
			// An orthographic size is half the view height, so moving down by it from the camera
			// centre reaches the bottom edge.
			Vector3 bottomOfScreen = Camera.main.transform.position + Vector3.up * -1 * Camera.main.orthographicSize;
			bottomOfScreen.z = 0;
			transform.position = bottomOfScreen;

			partsList = new List<BodyPart>();
			// GetPartAt checks parts in this order, so the head input zone wins over the head when
			// both match.
			partsList.Add (new BodyPart(headInputZone));
			partsList.Add (new BodyPart(head));
			partsList.Add (new BodyPart(body));
			partsList.Add (new BodyPart(armLeft));
			partsList.Add (new BodyPart(armRight));
			partsList.Add (new BodyPart(legLeft));
			partsList.Add (new BodyPart(legRight));

			sprites = GetComponentsInChildren<SpriteRenderer>(true);

			characterExpressions = GetComponent<ExpressionManager>();
			damageManager = GetComponent<DamageManager>();

			characterExpressions.Init();
			damageManager.Init(gameManager);

			ResetCharacter();
		}

		public void ResetCharacter()
		{
			// Parts are made kinematic during the reset so physics does not act on them while
			// their poses are snapped back.
			SetPartsIsKinematicTo(true);
			
			foreach (BodyPart part in partsList)
			{
				part.ResetToInitialLocalTransform();
			}
			SetPartsIsKinematicTo(false);

			isDead = false;
			damageManager.OnReset();
			characterExpressions.OnReset();
		}

		public void SetPartsIsKinematicTo(bool newSetting)
		{
			foreach (BodyPart part in partsList)
			{
				// Parts without a rigidbody are skipped.
				if (part.collider.rigidbody2D)
				{
					part.collider.rigidbody2D.isKinematic = newSetting;
				}
			}
		}

		public void OnGrab()
		{
			isGrabbed = true;
		}

		public void OnImpact()
		{
			timeOfLastGrabOrImpact = Time.time;
		}

		public void OnRelease()
		{
			isGrabbed = false;
			timeOfLastGrabOrImpact = Time.time;
		}

		public bool IsGrabbed()
		{
			return isGrabbed;
		}

		public float GetTimeOfLastGrabOrImpact()
		{
			return timeOfLastGrabOrImpact;
		}

		public float GetMostRecentTimeBeingGrabbed()
		{
			return mostRecentTimeBeingGrabbed;
		}

		public bool IsDead()
		{
			return isDead;
		}

		private void FixedUpdate()
		{
			if (!isGrabbed && !isDead)
			{
				// With standTime 2, one second after a release the ratio is 0.5, so head gravity
				// is halved and the force is standRamp(0.5) × standForce; from two seconds on,
				// gravity is zero.
				float ratio = Mathf.Min((Time.time - timeOfLastGrabOrImpact) / standTime, 1);
				// The ratio here is not capped at 1, so after standTime the curve's wrap mode
				// decides the force.
				float force = standRamp.Evaluate((Time.time - timeOfLastGrabOrImpact) / standTime) * standForce;

				head.rigidbody2D.gravityScale = 1f - ratio;
				head.rigidbody2D.AddForce(Vector3.up * force);
			}
			if (isGrabbed)
			{
				// Updated every physics step while grabbed; DamageManager uses it to delay the
				// scene reset until the player lets go.
				mostRecentTimeBeingGrabbed = Time.time;
			}
		}

		public void SetSpriteTintTo(Color newTint)
		{
			foreach(SpriteRenderer sprite in sprites)
			{
				sprite.color = newTint;
			}
		}

		public Collider2D GetPartAt(Vector3 worldPosition)
		{
			Vector2 point = new Vector2(worldPosition.x, worldPosition.y);
			foreach (BodyPart part in partsList)
			{
				// Matches only when the single collider found at the point on the part layers is
				// one of this character's parts; otherwise the result is null.
				if (part.collider == Physics2D.OverlapPoint(point, characterPartsExistOn))
				{
					return part.collider;
				}
			}
			return null;
		}

		public Collider2D[] GetPartsOver(Vector3 startPosition, Vector3 endPosition)
		{
			// Every collider on the part layers that the segment crosses is returned, including
			// colliders that are not in partsList.
			RaycastHit2D[] rayCastHits = Physics2D.LinecastAll(startPosition, endPosition, characterPartsExistOn);
			Collider2D[] output = new Collider2D[rayCastHits.Length];
			for (int i = 0; i < rayCastHits.Length; i++)
			{
				output[i] = rayCastHits[i].collider;
			}
			return output;	
		}


		/// <summary>
		/// Returns the foot of the perpendicular from partCentre to the line through the edge. For
		/// example, edge (0,0)–(2,2) gives gradient 1, and centre (2,0) gives x = 2/2 = 1, y = 1,
		/// so the result is (1,1). With capping, centre (-3,-1) projects to (-2,-2), which lies
		/// before the start, so (0,0) is returned.
		/// </summary>
		public Vector2 GetBestIntersectionPointForEdge(Vector3 partCentre3D, Vector3 edgeStart3D, Vector3 edgeEnd3D, bool capToEdgeLimits)
		{
			Vector2 partCentre = new Vector2(partCentre3D.x, partCentre3D.y);
			Vector2 edgeStart = new Vector2(edgeStart3D.x, edgeStart3D.y);
			Vector2 edgeEnd = new Vector2(edgeEnd3D.x, edgeEnd3D.y);
			Vector2 intersectionPoint = Vector2.zero;

			float gradient;
			if (edgeStart.x == edgeEnd.x)
			{
				// A vertical edge has no finite gradient, so a very large gradient stands in for
				// it and the result is close to the true projection.
				gradient = 999999.9f;
			}
			else
			{
				gradient = (edgeStart.y - edgeEnd.y)/(edgeStart.x - edgeEnd.x);
			}

			intersectionPoint.x = (gradient*gradient*edgeStart.x - gradient*edgeStart.y + gradient*partCentre.y + partCentre.x)/(1+gradient*gradient);

			intersectionPoint.y = gradient * (intersectionPoint.x - edgeStart.x) + edgeStart.y;

			if (capToEdgeLimits)
			{
				Vector2 edge = edgeEnd - edgeStart;
				Vector2 disFromStart = intersectionPoint - edgeStart;
				// A negative dot product means the projection lies before edgeStart along the edge
				// direction.
				if (Vector2.Dot(edge, disFromStart) < 0f)
				{
					return edgeStart;
				}

				Vector2 disFromEnd = intersectionPoint - edgeEnd;
				if (Vector2.Dot(edge * -1f, disFromEnd) < 0f)
				{
					return edgeEnd;
				}
			}

			return intersectionPoint;
		}

		public Collider2D[] GetPartsOver(Vector3 worldPositionDelta)
		{
			return null;
		}

		public Vector3 GetCenterOfMass()
		{
			return centreOfMass.position;
		}

		public void OnDeath()
		{
			isDead = true;
			characterExpressions.OnDeath();
		}

		/// <summary>
		/// Stores a part collider with the local pose it had when Init created it, so
		/// ResetCharacter can restore that pose.
		/// </summary>
		internal class BodyPart
		{
			public Collider2D collider;
			private Vector3 initialLocalPosition;
			private Quaternion initialLocalRotation;

			public BodyPart (Collider2D partCollider)
			{
				collider = partCollider;
				initialLocalPosition = collider.transform.localPosition;
				initialLocalRotation = collider.transform.localRotation;
			}

			public void ResetToInitialLocalTransform()
			{
				collider.transform.localPosition = initialLocalPosition;
				collider.transform.localRotation = initialLocalRotation;
			}
		}
	}
}

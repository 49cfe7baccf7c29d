/*
 * Toggles one injury decal by enabling its SpriteRenderer. Init must run before Show is used, and
 * it starts hidden.
 */
using UnityEngine;

namespace ZalbeTix.Character
{
	[RequireComponent (typeof(SpriteRenderer))]
	public class InjurySprite : MonoBehaviour 
	{
		private SpriteRenderer mySprite;

		public bool Show
		{
			get{return mySprite.enabled;}
			set{mySprite.enabled = value;}
		}

		public void Init()
		{
			mySprite = GetComponent<SpriteRenderer>();
			Show = false;
		}

	}
}

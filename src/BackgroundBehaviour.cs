/*
 * Per-background settings: its music clip and the character and weapon sprite tint.
 */
using UnityEngine;

namespace ZalbeTix
{
	public class BackgroundBehaviour : MonoBehaviour
	{
		public AudioClip music;
		public Color objectTintColor;
	}
}

/*
 * Mutes or unmutes all game audio by setting the global listener volume to 0 or 1.
 */
using UnityEngine;

namespace ZalbeTix
{
	public class AudioManager : MonoBehaviour 
	{
		public bool Muted
		{
			get {return AudioListener.volume == 0f;}
			set 
			{
				if (value)
				{
					AudioListener.volume = 0f;
				}
				else
				{
					AudioListener.volume = 1f;
				}
			}
		}

		public void Init()
		{
			Muted = false;
		}
	}
}

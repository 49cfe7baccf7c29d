/*
 * On a press, fades the title panel out over fadeOutDuration, then tells the music manager the
 * title screen has closed and deactivates this object.
 */
using System.Collections;
using UnityEngine;

namespace ZalbeTix.UI
{
	public class TitleScreen : MonoBehaviour
	{
		public MusicManager musicManager;
		public UIPanel titlePanel;
		public float fadeOutDuration;
		
		public void OnPress(bool isDown)
		{
			if(isDown)
			{
				StartCoroutine("FadeOutTitleScreen");
			}
		}

		private IEnumerator FadeOutTitleScreen()
		{
			float startTime = Time.time;

			while(Time.time - startTime < fadeOutDuration)
			{
				// Alpha falls linearly; with fadeOutDuration 2 and 0.5 s elapsed it is 0.75.
				titlePanel.alpha = 1f - (Time.time - startTime) / fadeOutDuration;
				yield return null;
			}
			
			musicManager.OnTitleScreenClose();
			this.gameObject.SetActive(false);
		}
	}
}

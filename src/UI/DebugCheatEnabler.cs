/*
 * Opens the debug menu when a press is held longer than pressTimeToOpenDebugMenu seconds, five by
 * default, measured from press-down to release.
 */
using UnityEngine;
using ZalbeTix.UI;

namespace ZalbeTix.UI
{
	public class DebugCheatEnabler : MonoBehaviour
	{
		private float timeOfPressDown;
		public float pressTimeToOpenDebugMenu = 5f;
		public DebugCheats debugCheatController;

		public void OnPress (bool isDown)
		{
			if(isDown)
			{
				timeOfPressDown = Time.time;
			}
			else
			{
				if(Time.time - timeOfPressDown > pressTimeToOpenDebugMenu)
				{
					debugCheatController.OnDebugMenuOpenInputEntered();
				}
			}
		}
	}
}

/*
 * Calls the cheat at cheatIndex on the cheat manager once per press-down; a release does nothing.
 */
using UnityEngine;
using ZalbeTix.UI;

namespace ZalbeTix.UI
{
	public class DebugCheatButton : MonoBehaviour
	{
		public DebugCheats cheatManager;
		public int cheatIndex;

		public void OnPress (bool isDown)
		{
			if(isDown)
			{
				cheatManager.CallCheat(cheatIndex);
			}
		}
	}
}

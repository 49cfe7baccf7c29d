/*
 * Owns three blood splat pools of different sizes and the damage overlay. Init prepares all four,
 * and it must run before any Play call.
 */
using UnityEngine;

namespace ZalbeTix
{
	public class EffectsManager : MonoBehaviour 
	{
		public EffectPool tinySplat;
		public EffectPool smallSplat;
		public EffectPool largeSplat;
		public BloodSplatterDamageOverlay damageOverlay;

		public void Init(GameManager gameManager)
		{
			damageOverlay.Init(gameManager);
			tinySplat.Init();
			smallSplat.Init();
			largeSplat.Init();
		}

		public void PlayTinySplat(Vector3 atPosition)
		{
			tinySplat.Play(atPosition);
		}

		public void PlaySmallSplat(Vector3 atPosition)
		{
			smallSplat.Play(atPosition);
		}

		public void PlayLargeSplat(Vector3 atPosition)
		{
			largeSplat.Play(atPosition);
		}
	}
}

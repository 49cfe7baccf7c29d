/*
 * Preallocates a fixed ring of particle effect instances and replays them at requested positions.
 * Play uses the next slot in round-robin order; if that instance is still playing, the request is
 * dropped and the slot does not advance. Init must run before Play.
 */
using UnityEngine;

namespace ZalbeTix
{
	public class EffectPool : MonoBehaviour 
	{
		public GameObject effectPrefab;
		public int maxEffects;
		
		private int nextEffect = 0;
		private EffectInstance[] pool;

		public void Init ()
		{
			pool = new EffectInstance[maxEffects];
			for (int i = 0; i < maxEffects; i++)
			{
				GameObject newEffect = Instantiate(effectPrefab, transform.position, effectPrefab.transform.localRotation) as GameObject;
				// Instances become siblings of the pool object, not its children.
				newEffect.transform.parent = transform.parent;
				pool[i] = new EffectInstance(newEffect.particleSystem);
				newEffect.SetActive(true);
			}
		}

		public void Update()
		{

		}

		public void Play(Vector3 atPosition)
		{
			EffectInstance effectInstance = pool[nextEffect];
			if (!effectInstance.IsPlaying())
			{
				effectInstance.Play(atPosition);
				// With maxEffects 3, the slot index goes 0, 1, 2 and then back to 0.
				nextEffect++;
				if (nextEffect == maxEffects)
				{
					nextEffect = 0;
				}
			}
		}

		internal class EffectInstance 
		{
			private ParticleSystem effect;

			public EffectInstance(ParticleSystem effect)
			{
				this.effect = effect;
			}

			public bool IsPlaying()
			{
				return effect.isPlaying;
			}

			public void Play(Vector3 atPosition)
			{
				effect.transform.position = atPosition;
				effect.Play();
			}
		}
	}
}

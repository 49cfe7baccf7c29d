/*
 * Shows the character's face by activating one set of feature objects per expression (normal,
 * shocked or dead) and runs an endless blink loop. A shock reverts to normal after a random hold,
 * which is cancelled by death, by reset or by a newer shock. Once dead, shocks are ignored until
 * OnReset restores the normal face.
 */
using UnityEngine;
using System.Collections;

namespace ZalbeTix.Character
{
	public class ExpressionManager : MonoBehaviour 
	{
		public GameObject[] normalSet;
		public GameObject[] shockedSet;
		public GameObject[] deadSet;
		public GameObject[] aliveSet;
		public GameObject eyesOpen;
		public GameObject eyesClosed;

		public float blinkCooldownMin;
		public float blinkCooldownMax;
		public float blinkHoldDuration;
		public float shockHoldMin;
		public float shockHoldMax;

		private Expression currentExpression;

		public void Init()
		{
			StartCoroutine("BlinkCycle");
			currentExpression = Expression.NORMAL;
		}

		private IEnumerator BlinkCycle()
		{
			// Each pass schedules the next blink by starting a fresh coroutine at its end, so
			// blinking continues for as long as the object stays active.
			yield return new WaitForSeconds(Random.Range(blinkCooldownMin, blinkCooldownMax));
			eyesClosed.SetActive(true);
			eyesOpen.SetActive(false);

			yield return new WaitForSeconds(blinkHoldDuration);
			eyesClosed.SetActive(false);
			eyesOpen.SetActive(true);

			StartCoroutine("BlinkCycle");
		}

		public void OnDeath()
		{
			CancelInvoke("ReturnToNormal");
			SetExpressionTo(Expression.DEAD);		
		}

		public void OnReset()
		{
			CancelInvoke("ReturnToNormal");
			SetExpressionTo(Expression.NORMAL);
		}

		public void OnShock()
		{
			if (currentExpression != Expression.DEAD)
			{
				CancelInvoke("ReturnToNormal");
				SetExpressionTo(Expression.SHOCKED);
				// A newer shock cancels the pending revert first, so the hold always counts from
				// the latest shock.
				Invoke("ReturnToNormal", Random.Range(shockHoldMin, shockHoldMax));
			}
		}

		private void ReturnToNormal()
		{
			SetExpressionTo(Expression.NORMAL);
		}

		private void SetExpressionTo(Expression newExpression)
		{
			// Hiding every set first means only the chosen expression's features stay active; the
			// alive set accompanies both normal and shocked.
			HideAll();
			switch (newExpression)
			{
				case Expression.NORMAL:
				{
					SetFeaturesVisibleTo(aliveSet, true);
					SetFeaturesVisibleTo(normalSet, true);
					break;
				}
				case Expression.SHOCKED:
				{
					SetFeaturesVisibleTo(aliveSet, true);
					SetFeaturesVisibleTo(shockedSet, true);
					break;
				}
				case Expression.DEAD:
				{
					SetFeaturesVisibleTo(deadSet, true);
					break;
				}
			}
			currentExpression = newExpression;
		}

		private void HideAll()
		{
			SetFeaturesVisibleTo(normalSet, false);
			SetFeaturesVisibleTo(deadSet, false);
			SetFeaturesVisibleTo(shockedSet, false);
			SetFeaturesVisibleTo(aliveSet, false);
		}

		private void SetFeaturesVisibleTo(GameObject[] featureSet, bool newSetting)
		{
			foreach (GameObject feature in featureSet)
			{
				feature.SetActive(newSetting);
			}
		}
	}
}

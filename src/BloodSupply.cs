/*
 * Tracks the player's blood currency and clamps it to 0–99999 after every set, add or spend, so
 * overspending leaves zero rather than a negative amount.
 */
using UnityEngine;
using ZalbeTix.Weapons;

namespace ZalbeTix
{
	public class BloodSupply : MonoBehaviour 
	{
		private const int MAX_BLOOD = 99999;

		private int current;

		public void Init()
		{
			current = 0;
		}

		public int GetCurrent()
		{
			return current;
		}

		public void SetBloodTo(int newAmount)
		{
			current = newAmount;
			current = Mathf.Clamp(current, 0, MAX_BLOOD);
		}

		public void AddBlood(int amount)
		{
			current += amount;
			current = Mathf.Clamp(current, 0, MAX_BLOOD);
		}

		public void SpendBlood(int amount)
		{
			current -= amount;
			current = Mathf.Clamp(current, 0, MAX_BLOOD);
		}

	}
}

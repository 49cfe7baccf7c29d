/*
 * Drives a full-screen tint sprite. Update keeps the renderer enabled only while the colour's
 * alpha is nonzero. A flash lerps from clear to the target colour along a curve over the given
 * duration, then snaps back to clear.
 */
using UnityEngine;
using System.Collections;

namespace ZalbeTix
{
	public class ColorOverlay : MonoBehaviour 
	{
		private SpriteRenderer overlaySprite;

		private bool isFlashing;

		public void Awake()
		{
			overlaySprite = GetComponent<SpriteRenderer>();

		}

		public void SetAlphaTo(float newAlpha)
		{
			Color currentColor = overlaySprite.color;
			currentColor.a = newAlpha;
			overlaySprite.color = currentColor;
		}

		public void SetColorTo(Color newColor)
		{
			overlaySprite.color = newColor;
		}


		private void Update()
		{
			// Disabling the sprite at zero alpha avoids drawing an invisible overlay, and any
			// nonzero alpha turns it back on.
			if (overlaySprite.enabled)
			{
				if (overlaySprite.color.a == 0f)
				{
					overlaySprite.enabled = false;
				}
			}
			if (overlaySprite.enabled == false)
			{
				if (overlaySprite.color.a != 0f)
				{
					overlaySprite.enabled = true;
				}
			}
		}

		public void PlayFlashOverlay(Color toColor, AnimationCurve lerpCurve, float duration)
		{
			// A request made while a flash is running is dropped rather than queued.
			if (isFlashing == false)
			{
				StartCoroutine("FlashOverlay", new FlashOverlayData(toColor, lerpCurve, duration));
			}
		}

		private IEnumerator FlashOverlay(FlashOverlayData data)
		{
			isFlashing = true;
			Color baseColor = Color.clear;
			float startTime = Time.time;
			while (Time.time - startTime < data.duration)
			{
				// The curve's output is the lerp weight, so a curve that peaks at 1 mid-way
				// reaches the full colour there.
				Color newColor = Color.Lerp(baseColor, data.toColor, data.lerpCurve.Evaluate((Time.time - startTime)/ data.duration));
				SetColorTo(newColor);
				yield return null;
			}
			SetColorTo(baseColor);
			isFlashing = false;
		}

		internal class FlashOverlayData
		{
			public Color toColor;
			public AnimationCurve lerpCurve;
			public float duration;

			public FlashOverlayData(Color toColor, AnimationCurve lerpCurve, float duration)
			{
				this.toColor = toColor;
				this.lerpCurve = lerpCurve;
				this.duration = duration;
			}
		}
	}
}

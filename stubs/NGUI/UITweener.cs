// Stand-in for NGUI's UITweener and TweenScale: scales the transform from 'from' to 'to' over the duration.
using UnityEngine;

public class UITweener : MonoBehaviour
{
    public float duration = 1f;
    private float startTime;
    private bool playing;

    public void ResetToBeginning()
    {
        playing = false;
        Sample(0f);
    }

    public void PlayForward()
    {
        startTime = Time.unscaledTime;
        playing = true;
        Sample(0f);
    }

    void Update()
    {
        if (!playing)
        {
            return;
        }
        // Linear and played once, without NGUI's animation curve, start delay or loop and
        // ping-pong styles.
        float factor = duration > 0f ? Mathf.Clamp01((Time.unscaledTime - startTime) / duration) : 1f;
        Sample(factor);
        if (factor >= 1f)
        {
            playing = false;
        }
    }

    protected virtual void Sample(float factor)
    {
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void Sample(float factor)
    {
        transform.localScale = Vector3.Lerp(from, to, factor);
    }
}

// Stand-in for NGUI's UIButton, EventDelegate, UIScrollView and UIDragScrollView.
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
    public MonoBehaviour target;
    public string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        StandIn.Invoke(target, methodName, null);
    }
}

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    /// <summary>
    /// Runs every delegate on each click, with no check that the button is enabled as NGUI's
    /// UIButton makes.
    /// </summary>
    void OnClick()
    {
        foreach (EventDelegate d in onClick.ToArray())
        {
            d.Execute();
        }
    }
}

public class UIScrollView : MonoBehaviour
{
    private Vector3 firstLocalPosition;
    private bool recorded;

    void Record()
    {
        if (!recorded)
        {
            firstLocalPosition = transform.localPosition;
        }
        recorded = true;
    }

    public void ResetPosition()
    {
        Record();
        transform.localPosition = firstLocalPosition;
    }

    // Stand-in only: what a drag on a UIDragScrollView does to its scroll view.
    public void MoveBy(float x)
    {
        Record();
        transform.localPosition += new Vector3(x, 0f, 0f);
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    void OnDrag(Vector2 delta)
    {
        if (scrollView)
        {
            scrollView.MoveBy(delta.x);
        }
    }
}

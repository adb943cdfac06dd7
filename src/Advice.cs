using System;
using UnityEngine.Events;

/// <summary>
/// An advice is shown while visible and can become current only while also available.
/// </summary>
public class Advice
{
    public AdviceDataType dataType;
    public UnityAction Action;

    Func<bool> visible;
    Func<bool> available;

    public Advice(Func<bool> visible, Func<bool> available, UnityAction action, AdviceDataType dataType)
    {
        this.visible = visible;
        this.available = available;
        Action = action;
        this.dataType = dataType;
    }

    public bool Visible
    {
        get { return visible(); }
    }

    public bool Available
    {
        get { return Visible && available(); }
    }
}

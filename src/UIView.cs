/*
 * Base for views that show data of type T; only SetData must be overridden, the rest are optional
 * no-ops.
 */
using UnityEngine;

public abstract class UIView<T> : MonoBehaviour
{
    public virtual T Data
    {
        get { return default(T); }
    }

    public abstract void SetData(T data);

    public virtual void AddData(T data)
    {

    }

    public virtual void Clear()
    {
    }

    public virtual void Refresh()
    {
    }
}

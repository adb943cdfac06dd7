/*
 * Gives each derived manager type T one shared instance. Instance builds a GameObject carrying T
 * on first use. Awake keeps the first copy and destroys any later one. Static fields in a generic
 * class exist once per closed type, so AManager<UnitManager> keeps its own instance and flags. A
 * subclass may start AsyncInitCoroutine from Init, and Instance returns null until that coroutine
 * finishes.
 */
using System.Collections;

using UnityEngine;

using Foundation.Tasks;

public class AManager<T> : MonoBehaviour where T : AManager<T>
{
    #region Members

    protected static T instance;
    protected bool isInited = false;

    #endregion

    #region Inner classes
    private static bool isShuttingDown = false;
    public static bool AsyncInitInProgress { get; protected set; }
    #endregion

    #region Propeties

    public static bool Exist
    {
        get
        {
            return instance != null && !isShuttingDown;
        }
    }

    public static T Instance
    {
        get
        {
            // Callers get null, not a new object, while the application quits or an async init
            // runs, so they must check the result.
            if (isShuttingDown || AsyncInitInProgress)
            {
                return null;
            }

            if (instance == null)
                Create();

            return instance;
        }
    }

    #endregion

    #region Init functions

    private void Awake()
    {
        if (instance == null)
        {
            if (!isInited)
            {
                Init();
            }
            instance = (T)this;
        }
        else if (instance != this)
        {
            UnityEngine.Object.Destroy(gameObject);
        }
    }

    protected static void Create()
    {
        // AddComponent runs Awake at once on an active GameObject, so Init has already run when
        // this assignment happens.
        instance = new GameObject { name = typeof(T).Name }.AddComponent(typeof(T)) as T;
    }

    protected virtual void Init()
    {
        isInited = true;
    }


    /// <summary>
    /// Instance returns null for this T from the first step until the polled task completes, and
    /// isInited is set only afterwards.
    /// </summary>
    protected IEnumerator AsyncInitCoroutine()
    {
        AsyncInitInProgress = true;

        yield return null;

        var initTask = UnityTask.Run(AsyncInitFunction);
        while (!initTask.IsCompleted)
        {
            yield return null;
        }

        AsyncInitInProgress = false;
        isInited = true;
    }

    protected virtual void AsyncInitFunction()
    {
        throw new UnityException("Not implemented!");
    }

    #endregion

    #region End functions

    public virtual void StartUp()
    {
    }


    public static void Destroy(bool immediate = false)
    {
        if (instance != null)
        {
            if (immediate)
                DestroyImmediate(instance.gameObject);
            else
                UnityEngine.Object.Destroy(instance.gameObject);

            instance = null;
        }
    }

    void OnApplicationQuit()
    {
        isShuttingDown = true;
    }

    #endregion
}

using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraDrag : MonoBehaviour
{
    [HideInInspector]
    public bool canDrag;				// bool value that turn on and off dragging
    [HideInInspector]
    public bool dragging;				// bool that initiat and destroy dragging

    private Camera dragCam;				// drag that performed on this camera
    private Vector3 dragOrigin;			// origin point where dragging started
    private Vector3 currentPos;			// targeted position
    private Vector3 delta;				// delta between origin and current positions

    //inertia
    private bool inertia;				// is dragging stopped by player, but camera still moving
    private float currInertiaTime;		// current inertia time
    private bool wasDragging;			// was dragging without inertia

    /// <summary>
    /// Order is leftX, rightX, upY, bottomY. ClampCamPos uses [0]..[1] for x and [3]..[2] for y.
    /// </summary>
    [Tooltip( "When maximum camera zoom(ZOOM IN)\r\n" +
    "leftX, rightX, upY, bottomY" )]
    public int[] maxDragBorders = new int[4] { -100, 100, 100, -100 };		// borders of maximum zoom
    [Tooltip( "When minimum camera zoom(ZOOM OUT)\r\n" +
         "leftX, rightX, upY, bottomY" )]
    public int[] minDragBorders = new int[4] { -40, 40, 40, -40 };			// borders of minimium zoom
    public int[] currentDragBorders = new int[4] { -100, 100, 100, -100 };	// between border while ZOOM IN-OUT
    public float inertiaTime = 3f;			// the time of camera moving after leaving map by player    
    public float inertiaDumpSpeed = 10f;	// the dump of camera inertia moving

    float maxMagnitude = -1;				// max vector magnitude used for mobile touch
    int fingerId = -1;						// Id of finger touch, used for mobile double touch

    void Awake()
    {
        dragging = false;
        canDrag = true;
        dragCam = GetComponent<Camera>();
    }

    void Update()
    {
        // if block, then do not drag
        if (!canDrag) return;

        // moving movement, if after touch
        if (inertia && fingerId < 0)
        {
            // Inertia runs only while no finger is tracked, and for at most inertiaTime seconds.
            if (currInertiaTime > 0 && delta != Vector3.zero)
            {
                dragCam.transform.position += delta;
                // With inertiaDumpSpeed 10 and smoothDeltaTime 0.02, t is 0.2, so delta shrinks to
                // 80% each frame.
                delta = Vector3.Lerp( delta, Vector3.zero, Time.smoothDeltaTime * inertiaDumpSpeed );
                currInertiaTime -= Time.smoothDeltaTime;
            }
            else
            {
                inertia = false;
            }
        }

        // handle touch input
        HandleTouch();

        // clamp camera position on map (round borders)
        ClampCamPos();
    }

    public void RefreshCurrentDragBorders()
    {
        for( int i = 0; i < 4; i++ )
        {
            // Integer midpoint truncated toward zero: -100 and -40 give -70.
            currentDragBorders[i] = (maxDragBorders[i] + minDragBorders[i]) / 2;
        }
    }

    public void OnZoomChanged( float percents )
    {
        for( int i = 0 ; i < currentDragBorders.Length; i++)
        {
            // percents 0 gives minDragBorders and 1 gives maxDragBorders. At 0.5 left is -40 +
            // ceil(-30) = -70.
            currentDragBorders[i] = minDragBorders[i] + Mathf.CeilToInt( (maxDragBorders[i] - minDragBorders[i])* percents );
        }
    }

    #region INPUT_HANDLING

    void HandleTouch()
    {
        // With no finger down none is tracked, also after fingers that lifted in one frame.
        if( Input.touchCount == 0 )
            fingerId = -1;
        // A second finger stops drag handling for that frame.
        if( Input.touchCount != 1 )
            return;

        Touch t = Input.GetTouch( 0 );
        // A new drag starts only when no finger is tracked.
        if( t.phase == TouchPhase.Began && fingerId < 0 )
        {
            fingerId = t.fingerId;
            OnBeginDrag( t.position.x, t.position.y );
        }
        else if( t.phase == TouchPhase.Moved && t.fingerId == fingerId )
        {
            OnDrag( t.position.x, t.position.y );
        }
        else if( t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled )
        {
            // Ending or cancelling any touch ends the drag.
            fingerId = -1;
            OnEndDrag( t.position.x, t.position.y );
        }
    }

    void HandleMouse()
    {
        if( Input.GetMouseButtonDown( 0 ) )
        {
            OnBeginDrag( Input.mousePosition.x, Input.mousePosition.y );
        }
        else if( Input.GetMouseButton( 0 ) )
        {
            OnDrag( Input.mousePosition.x, Input.mousePosition.y );

            if( delta == Vector3.zero && !wasDragging )
            {
                dragging = false;
            }
            else
                wasDragging = true;
        }
        else if( Input.GetMouseButtonUp( 0 ) )
        {
            OnEndDrag( Input.mousePosition.x, Input.mousePosition.y );
            wasDragging = false;
        }
    }
    #endregion

    #region DRAGGABLE_IMPLEMENTATION
    void OnBeginDrag( float x, float y )
    {
        inertia = false;        
        // The origin is stored in world space and stays fixed for the whole drag.
        dragOrigin = dragCam.ScreenToWorldPoint( new Vector3( x, y ) );
    }

    void OnDrag( float x, float y )
    {
        dragging = true;
        inertia = false;        
        currentPos = dragCam.ScreenToWorldPoint( new Vector3( x, y ) );
        // Moving the camera by origin minus current puts the grabbed world point back under the
        // pointer. z is zeroed so the camera depth stays.
        delta = dragOrigin - currentPos;
        delta.z = 0;

        dragCam.transform.position += delta;

        float mag = delta.sqrMagnitude;

        // Largest squared delta seen in this drag.
        if( maxMagnitude < mag )
        {
            maxMagnitude = delta.sqrMagnitude;
        }

        // Below 30 squared units (about 5.5 world units) the move is not reported as dragging.
        if( maxMagnitude < 30f )
        {
            dragging = false;
        }
    }

    void OnEndDrag( float x, float y )
    {
        dragging = false; 
        // Reset so the next drag measures its threshold from scratch.
        maxMagnitude = -1;
        inertia = true;
        // Inertia continues with the last frame's delta.
        currInertiaTime = inertiaTime;
    }

    /// <summary>
    /// Runs after inertia and touch each frame, so neither can leave the camera outside the
    /// borders.
    /// </summary>
    void ClampCamPos()
    {
        Vector3 pos = dragCam.transform.position;
        pos.x = Mathf.Clamp( pos.x, currentDragBorders[0], currentDragBorders[1] );
        pos.y = Mathf.Clamp( pos.y, currentDragBorders[3], currentDragBorders[2] );
        dragCam.transform.position = pos;
    }
    #endregion
}

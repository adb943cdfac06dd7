/*
 * Controls an orthographic camera's zoom from pinch gestures and keeps the zoom between min and
 * max. Each Update applies the pinch first, then clamps the size and reports the normalized zoom
 * to the required CameraDrag component. Zooming scales the size by a factor, and both the touch
 * and mouse paths share it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(CameraDrag))]
public class CameraZoom : MonoBehaviour
{
    private float currDistance; 

    public float min = 500f;
    public float max = 2000f;
    public float mouseCoef = 0.1f;
    public float touchZoomSpeed = 0.0025f;
	public float unZoom = 10f;

    private Camera zoomCam;
    private CameraDrag camDrag;


    float currentZoom;

    void Awake()
    {
        zoomCam = GetComponent<Camera>();
        camDrag = GetComponent<CameraDrag>();
    }

    void Update()
    {
        HandleTouch();
        ClampToBorders();
    }

    void FixedUpdate()
    {
       
    }
    
    public float Zoom
    {
		get{ return zoomCam.orthographicSize; }

        set
        {
			// Values set outside min..max are clamped on the next Update.
			zoomCam.orthographicSize = value;
        }
    }

    void ClampToBorders()
	{
		currentZoom = zoomCam.orthographicSize;

		if(currentZoom > max)
        {
			zoomCam.orthographicSize = max;
		}
		else if(currentZoom < min)
        {
			zoomCam.orthographicSize = min;
		}
        
        // Normalized to 0..1, so with min 500 and max 2000 a size of 1250 sends 0.5.
        camDrag.OnZoomChanged((zoomCam.orthographicSize - min) / (max - min));
    }

    void HandleTouch()
    {
        if (Input.touchCount == 2)
        {
            Touch touchZero = Input.GetTouch(0);
            Touch touchOne = Input.GetTouch(1);

            Vector2 touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

            float prevTouchDeltMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
            float touchDeltMag = (touchZero.position - touchOne.position).magnitude;
            
            // Fingers moving apart give a negative difference, which shrinks the size and zooms
            // in.
            float deltaMagnitudeDiff = prevTouchDeltMag - touchDeltMag;

            Zooming(deltaMagnitudeDiff * touchZoomSpeed);
        }
    }

    void HandleMouse()
    {
        // check mouse wheel first 
        float scrollWheelValue = Input.GetAxis("Mouse ScrollWheel");

        if (scrollWheelValue != 0f)
        {
            Vector3 beforeWheelZoom = zoomCam.ScreenToWorldPoint(Input.mousePosition);
            Zooming(scrollWheelValue * mouseCoef);

            // Moving the camera by the cursor's world shift keeps the point under the cursor
            // fixed.
            Vector3 diffAfterWheelZoom = zoomCam.ScreenToWorldPoint(Input.mousePosition) - beforeWheelZoom;
            zoomCam.transform.Translate(-diffAfterWheelZoom);
        }
    }

    void Zooming(float direction)
    {
        // A direction of -0.05 scales the size by 0.95; the 0.1 floor stops a direction of -1 or
        // less from reaching zero or below.
        zoomCam.orthographicSize *= (1f + direction);
        zoomCam.orthographicSize = Mathf.Max(zoomCam.orthographicSize, 0.1f);
    }

}

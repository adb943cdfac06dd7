/*
 * Drives the orthographic story-line camera, a singleton that holds the drag and zoom components
 * on the same object. Callers lock input while panels are open, set drag and zoom limits, and ask
 * for a smooth move to a point. A requested target is clamped to the current drag borders and
 * approached by a coroutine; while that runs, new requests only replace the shared target.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioListener))]
[RequireComponent(typeof(CameraZoom))]
[RequireComponent(typeof(Camera))]
[RequireComponent(typeof(CameraDrag))]
public class StoryLineCamera : AManager<StoryLineCamera>
{
	private CameraDrag camDragComp;
	private CameraZoom camZoomComp;
	private Camera cam;

	private bool moving;

	private Vector3 moveToPosition;
	public float moveCoef = 10f;

	public Camera Cam
	{
		get { return cam; }
	}

	public bool Dragging
	{
		get { return camDragComp.dragging; }
	}

	public bool Moving
	{
		get { return moving; }
	}

	/// <summary>
	/// Starts zoom midway between the limits, for example min 4 and max 10 give 7. An existing
	/// CameraHint is disabled outside the tutorial; a missing one is added only during the
	/// tutorial.
	/// </summary>
	protected override void Init()
	{
		base.Init();
		cam = GetComponent<Camera>();
		cam.orthographic = true;
		camDragComp = GetComponent<CameraDrag>();
		camZoomComp = GetComponent<CameraZoom>();
		camZoomComp.Zoom = (camZoomComp.max + camZoomComp.min) / 2f;

		var cameraHint = GetComponent<CameraHint>();
		if (cameraHint != null)
		{
			if (!AManager<GameControl>.Instance.TutorialInAction)
			{
				cameraHint.enabled = false;
			}
		}
		else
		{
			if (!AManager<GameControl>.Instance.TutorialInAction)
			{
				return;
			}
			cameraHint = gameObject.AddComponent<CameraHint>();
			cameraHint.hintMaterial = Resources.Load<Material>("Materials/HintMaterial");
		}
	}

	public void Lock()
	{
		camDragComp.enabled = false;
		camZoomComp.enabled = false;
	}

	public void Unlock()
	{
		camDragComp.enabled = true;
		camZoomComp.enabled = true;
	}

	public void MoveToLastPoint()
	{
		camZoomComp.Zoom = camZoomComp.min;
		MoveToPosition(AManager<StoryLineController>.Instance.GetLastPointPosition);
	}

	public void MoveToCenter()
	{
		camZoomComp.Zoom = camZoomComp.min;
		// Integer division rounds toward zero, so borders 0 and 9 give a centre of 4.
		int centerX = (camDragComp.currentDragBorders[0] + camDragComp.currentDragBorders[1]) / 2;
		int centerY = (camDragComp.currentDragBorders[2] + camDragComp.currentDragBorders[3]) / 2;
		MoveToPosition(new Vector3(centerX, centerY));
	}

	public void MoveToPosition(Vector3 newPos)
	{
		// If a move is already running, the coroutine picks up the new target on its next step.
		moveToPosition = ClampMoveCoords(newPos);
		if (!moving)
		{
			StartCoroutine(MoveToCoroutine());
		}
	}

	/// <summary>
	/// Borders are assigned before RefreshCurrentDragBorders so the current borders are rebuilt
	/// from the new limits.
	/// </summary>
	public void SetDragAndZoomLimits(int[] minDrag, int[] maxDrag, int minZoom, int maxZoom)
	{
		camDragComp.maxDragBorders = maxDrag;
		camDragComp.minDragBorders = minDrag;
		camDragComp.RefreshCurrentDragBorders();

		camZoomComp.max = maxZoom;
		camZoomComp.min = minZoom;
	}

	/// <summary>
	/// Index 0 is the smallest x, 1 the largest x, 2 the largest y, 3 the smallest y. z is fixed at
	/// -10 so the camera stays in front of the map.
	/// </summary>
	private Vector3 ClampMoveCoords(Vector3 moveTo)
	{
		if (moveTo.x < camDragComp.currentDragBorders[0])
		{
			moveTo.x = camDragComp.currentDragBorders[0];
		}
		if (moveTo.x > camDragComp.currentDragBorders[1])
		{
			moveTo.x = camDragComp.currentDragBorders[1];
		}
		if (moveTo.y > camDragComp.currentDragBorders[2])
		{
			moveTo.y = camDragComp.currentDragBorders[2];
		}
		if (moveTo.y < camDragComp.currentDragBorders[3])
		{
			moveTo.y = camDragComp.currentDragBorders[3];
		}
		moveTo.z = -10;
		return moveTo;
	}

	/// <summary>
	/// Each frame covers deltaTime * moveCoef of the remaining distance; at 60 fps and a coef of
	/// 10, that is about a sixth. Once the squared distance is 10 or less (about 3.16 units), the
	/// camera snaps to the target.
	/// </summary>
	private IEnumerator MoveToCoroutine()
	{
		moving = true;
		while (Vector3.SqrMagnitude(moveToPosition - transform.position) > 10)
		{
			transform.position = Vector3.Lerp(transform.position, moveToPosition, Time.deltaTime * moveCoef);
			yield return null;
			// The target is clamped again after each frame because the borders can change while
			// the move runs.
			moveToPosition = ClampMoveCoords(moveToPosition);
		}
		transform.position = moveToPosition;
		moving = false;
	}
}

/*
 * Base for a point's marker on the story map. Init places the marker at the point's stored
 * position and draws it through the abstract RefreshPointView. OnClick looks up the point's
 * current state and passes the point to one hook per state; subclasses override these hooks.
 */
using UnityEngine;

public abstract class DistrictPointMapView : MonoBehaviour
{
	/// <summary>
	/// Set by Init; OnClick looks the point up again by this id on every click, so the state it
	/// acts on is current.
	/// </summary>
	protected DistrictPointID UID;

	public virtual void Init(DistrictPointID uid)
	{
		UID = uid;
		var point = StoryLineController.Instance.GetPointByID (uid);
		transform.position = point.position;
		Refresh ();
	}

	public virtual void Refresh()
	{
		RefreshPointView ();
	}

	public void OnClick()
	{
		// Taps are ignored during a tutorial and while the camera is being dragged, so releasing a
		// drag over a marker does nothing.
		if (GameControl.Instance.TutorialInAction)
		{
			return;
		}
		if (StoryLineCamera.Instance.Dragging){
			return;
		}

		var point = StoryLineController.Instance.GetPointByID (UID);
		// NEW and IN_PROGRESS share one handler; any state not listed does nothing.
		switch (point.State) 
		{
			case DistrictPointState.LOCKED:
				OnCLickLocked (point);
			break;
			case DistrictPointState.NEW:
			case DistrictPointState.IN_PROGRESS:
				OnClickInProgress (point);
			break;
			case DistrictPointState.COMPLETED:
				OnClickComplete (point);
			break;
		}
	}

	protected virtual void OnCLickLocked(DistrictPoint point)
	{
		// A disabled point shows a "not available yet" dialog whose button does nothing. An
		// enabled but still locked point asks the player to unlock the previous points.
		if (!point.enable)
		{
			var localeManager = LocaleManager.Instance;
			string title = localeManager.StoryText(StoryTxt.STR_POINT_NOT_AVAILABLE_YET_TITLE);
			string message = localeManager.StoryText(StoryTxt.STR_POINT_NOT_AVAILABLE_YET_MESSAGE);
			string buttonText = localeManager.StoryText(StoryTxt.STR_POINT_NOT_AVAILABLE_YET_BTN);

			UIManager.Instance.ShowMessage(title,
				message,
				buttonText,
				delegate {},
				null,
				null); 
		}
		else
		{
			UIManager.Instance.ShowMessage(LocaleManager.Instance.StoryText(StoryTxt.STR_UNLOCK_PREVIOUS_POINTS_MESSAGE),
				LocaleManager.Instance.StoryText(StoryTxt.STR_UNLOCK_PREVIOUS_POINTS_TITLE));
		}
	}

	protected virtual void OnClickInProgress(DistrictPoint point)
	{
	}

	protected virtual void OnClickComplete(DistrictPoint point)
	{
	}

	protected abstract void RefreshPointView ();
}

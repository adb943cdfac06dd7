/*
 * Builds the story map for one district. Init spawns a view for each point the controller lists
 * for that district, lays dotted waypoints along every link to a next point, and sets up the
 * territory clouds. OnPointRefresh then uses pointsOnMap and wayPoints to update a point's view
 * together with the dots leading into it. Start runs after the first OnEnable, so the points
 * already exist when it moves the camera.
 */
using UnityEngine;
using System.Collections.Generic;

public class DistrictMapView : MonoBehaviour
{
	#region PUBLIC
	/// <summary>
	/// The zoom limits and both four-value border arrays are passed unchanged to
	/// StoryLineCamera.SetDragAndZoomLimits in Start.
	/// </summary>
	public int camMinZoom = 50;
	public int camMaxZoom = 200;
	public int[] minDragBorders = new int[4] {-100, 100, 100, -100};
	public int[] maxDragBorders = new int[4] {-50, 50, 50, -50};
	public Transform pointContainer;
	/// <summary>
	/// Indexed by territory number: slot i is checked with IsTerritoryLocked(districtID, i), and
	/// empty slots are skipped.
	/// </summary>
	public CloudContainer[] territoryClouds;
	#endregion

	#region PRIVATE
	private DistrictID districtID;
	/// <summary>
	/// Stays null until the first Init, which is how OnEnable tells a first enable from a later
	/// one. It is keyed by point uid, so a uid listed twice makes Dictionary.Add throw.
	/// </summary>
	private Dictionary<DistrictPointID, DistrictPointMapView>  pointsOnMap;
	/// <summary>
	/// Dots per link, keyed by a pair whose pID holds the source point and then the next point. A
	/// link too short for any dot gets no entry.
	/// </summary>
	private Dictionary<DistrictPointIDPair, List<WayPoint>> wayPoints;
	#endregion

	#region UNITY
	/// <summary>
	/// Subscribes before Init so that point refreshes raised during setup are not missed. Init
	/// always loads METIS, whatever district is current, on the first enable; a later enable
	/// refreshes the points it built with what changed while it was disabled.
	/// </summary>
	void OnEnable ()
	{
		if (StoryLineController.Exist)
		{
			StoryLineController.Instance.onPointRefresh += OnPointRefresh;
		}
		if (pointsOnMap == null)
		{
			Init (DistrictID.METIS);
		}
		else
		{
			foreach (DistrictPointID pointID in pointsOnMap.Keys)
			{
				OnPointRefresh (pointID);
			}
		}
	}

	void Start()
	{
		StoryLineCamera.Instance.SetDragAndZoomLimits(minDragBorders, maxDragBorders, camMinZoom, camMaxZoom);
		GetComponentInParent<Canvas> ().worldCamera = StoryLineCamera.Instance.Cam;
		// The current district is set to METIS, the same district OnEnable loaded.
		StoryLineController.Instance.currentDistrictID = DistrictID.METIS;
		// A pending target point takes priority. If that point is not on METIS, the camera does
		// not move and the target stays pending.
		if (StoryLineController.Instance.pointCameraTo != DistrictPointID.NONE)
		{
			MoveCameraToParticularPoinIfNeeded(StoryLineController.Instance.pointCameraTo);
		}
		else
		{
			StoryLineCamera.Instance.MoveToLastPoint ();
		}
	}

	void OnDisable()
	{
		if (StoryLineController.Exist)
		{
			StoryLineController.Instance.onPointRefresh -= OnPointRefresh;
		}
	}
	#endregion

	#region PUBLIC API
	public void Init(DistrictID dID)
	{
		// districtID must be set first because both AddDistrictPoints and InitClouds read it.
		districtID = dID;
		AddDistrictPoints ();
		InitClouds ();
	}

	public void RemoveClouds(int territory)
	{
		territoryClouds [territory].GetComponent<CloudContainer> ().Disappear ();
	}
	#endregion

	#region PRIVATE API
	private void InitClouds()
	{
		for (int i = 0; i < territoryClouds.Length; i++)
		{
			if (territoryClouds[i] == null) continue;
			// Clouds remain only over territories that are still locked. Clouds over the others
			// are destroyed, and Unity carries this out at the end of the frame.
			if (StoryLineController.Instance.IsTerritoryLocked (districtID, i))
			{
				territoryClouds[i].Init ();
			}
			else
			{
				Destroy(territoryClouds[i].gameObject);
			}
		}
	}

	private void AddDistrictPoints()
	{
		pointsOnMap = new Dictionary<DistrictPointID, DistrictPointMapView>();
		List<DistrictPoint> localPoints = StoryLineController.Instance.GetPointsByDID (districtID);
		GameObject questPointPrefab = QuestPointMapView.GetPointPrefab ();
		GameObject campPointPrefab = CampPointMapView.GetPointPrefab ();
		GameObject productionPointPrefab = ProductionPointMapView.GetPointPrefab ();
		foreach (DistrictPoint point in localPoints) 
		{
			GameObject prefab = null;
			switch (point.type) 
			{
				
				case DistrictPointType.QUEST_POINT:
					prefab = questPointPrefab;
				break;
				case DistrictPointType.CAMP:
					prefab = campPointPrefab;
				break;
			case DistrictPointType.PRODUCTION_POINT:
				prefab = productionPointPrefab;
				break;
				// Unknown point types fall back to the quest prefab. A point is skipped only when
				// its chosen prefab is null, and then it gets no entry in pointsOnMap.
				default:
					prefab = questPointPrefab;
				break;
			}

			if (prefab == null)
			{
				continue;
			}
			GameObject pointObj = Instantiate (prefab);
			pointObj.transform.SetParent(pointContainer);
			var mapView = pointObj.GetComponent<DistrictPointMapView>();
			// Init sets the world position from the point data after parenting, so the container
			// does not decide where the point sits.
			mapView.Init(point.uid);
			pointsOnMap.Add(point.uid, mapView);
		}
		DrawPointToPointIndication (localPoints);
	}

	//Draw waypoints between districtPoints.
	private void DrawPointToPointIndication(List<DistrictPoint> localPoints)
	{
		wayPoints = new Dictionary<DistrictPointIDPair, List<WayPoint>>();
		GameObject wayPointPrefab = Resources.Load<GameObject>("Prefabs/StoryLine/WayPointPrefab");
		// The sprite's width, in its own units, is the spacing that decides how many dots fit on a
		// link.
		SpriteRenderer wPointSprite = wayPointPrefab.GetComponent<SpriteRenderer>();
		Bounds wPointSpriteBounds = wPointSprite.sprite.bounds;
		float bounds = wPointSpriteBounds.size.x;
		for (int i = 0; i < localPoints.Count; i++)
		{
			
			DistrictPoint currentPoint = localPoints[i]; 
			foreach(var idToPoint in currentPoint.nextPoints)
			{
				if (idToPoint == DistrictPointID.NONE)
				{
					continue;
				}
				DistrictPoint nextPoint = StoryLineController.Instance.GetPointByID(idToPoint);				
				float distanceBetweenPoints = GetDistanceBetweenPoints(currentPoint, nextPoint);
				int pointsCount = Mathf.CeilToInt(distanceBetweenPoints / bounds);

				DistrictPointIDPair wayPointKey = new DistrictPointIDPair();
				wayPointKey.pID = new DistrictPointID[2] {currentPoint.uid, nextPoint.uid}; 
				// With a length of 10 and a width of 2, pointsCount is 5 and c runs 2, 3, 4,
				// placing dots at 2/6, 3/6 and 4/6 of the way. This leaves the stretch near each
				// end clear. A count of 2 or less adds no dots.
				for (int c = 2; c < pointsCount; c++)
				{
					var wayPointObj = Instantiate (wayPointPrefab);
					wayPointObj.transform.SetParent (pointContainer);
					var vectorToNext = nextPoint.position - currentPoint.position;
					var destination =  vectorToNext * ((float)c / (pointsCount + 1)) + currentPoint.position;
					wayPointObj.transform.position = new Vector3(destination.x, destination.y, 0);
					WayPoint wayPointComp = wayPointObj.GetComponent<WayPoint>();
					// A dot starts in its active look only when both ends are past LOCKED in the
					// state enum's order.
					wayPointComp.Init(currentPoint.State > DistrictPointState.LOCKED && nextPoint.State > DistrictPointState.LOCKED);
					if (wayPoints.ContainsKey(wayPointKey))
					{
						wayPoints[wayPointKey].Add(wayPointComp);
					}
					else
					{
						wayPoints.Add(wayPointKey, new List<WayPoint>(){wayPointComp});
					}
					// Dots leading to a production point start hidden; RefreshWaypoints later
					// shows or hides them by that point's state.
					if (nextPoint.type == DistrictPointType.PRODUCTION_POINT)
					{
						wayPointObj.SetActive(false);
					}
				}
			}
		}
	}

	private float GetDistanceBetweenPoints(DistrictPoint dp_1, DistrictPoint dp_2)
	{
		return (dp_2.position - dp_1.position).magnitude;
	}

	private void RefreshWaypoints(DistrictPointID pID)
	{
		DistrictPoint point = StoryLineController.Instance.GetPointByID(pID);
		//reverse cycle
		foreach (var prevID in point.prevPoints)
		{
			// While the refreshed point itself is locked, its incoming dots are left as drawn.
			if (prevID == DistrictPointID.NONE || point.State == DistrictPointState.LOCKED)
			{
				continue;
			};
			DistrictPointIDPair key = new DistrictPointIDPair();
			key.pID = new DistrictPointID[2] {pID, prevID}; 
			if (wayPoints.ContainsKey(key))
			{
				foreach(WayPoint wayPoint in wayPoints[key])
				{
					// A completed production point hides its incoming dots. Any other unlocked
					// point shows them in the active look, whatever the previous point's state.
					if (point.type == DistrictPointType.PRODUCTION_POINT && point.State == DistrictPointState.COMPLETED)
					{
						wayPoint.gameObject.SetActive(false);
					}
					else
					{
						wayPoint.gameObject.SetActive(true);
						wayPoint.Init(true);
					}
				}
			}
			else
			{
				if (GameControl.Instance.DebugMode)
				{
					Utils.LogWarning("No such key in waypoints dictionary! " + pID + " <-> " + prevID);
				}
			}
		}
	}

	private void OnPointRefresh(DistrictPointID dpID)
	{
		// Refresh events can arrive before the first Init or for points of other districts; both
		// are ignored.
		if (pointsOnMap == null)
		{
			return;
		}
		if (!pointsOnMap.ContainsKey (dpID))
		{
			return;
		}
		pointsOnMap [dpID].Refresh ();
		RefreshWaypoints (dpID);
	}

	public DistrictPointMapView GetDistrictPointMapView(DistrictPointID id) {
		return pointsOnMap [id];
	}

	private void MoveCameraToParticularPoinIfNeeded(DistrictPointID pointID)
	{
		// The pending target is cleared only after the camera moves, so it is used once.
		if (StoryLineController.Instance.IsPointOnDistrict(DistrictID.METIS, pointID))
		{
			DistrictPointMapView point = pointsOnMap[pointID];
			StoryLineCamera.Instance.MoveToPosition(point.transform.position);
			StoryLineController.Instance.pointCameraTo = DistrictPointID.NONE;
		}
	}
	#endregion
}

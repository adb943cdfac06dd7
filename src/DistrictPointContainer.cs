/*
 * Only stores an inspector-assigned array of point views.
 */
using UnityEngine;

public class DistrictPointContainer : MonoBehaviour
{
	public DistrictPointMapView[] districtMapPoints;
}

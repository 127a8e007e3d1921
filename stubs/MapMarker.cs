// Stand-in for MapMarker, a mini-map marker: it keeps whether the marker shows; no map is drawn here.
using UnityEngine;

public class MapMarker : MonoBehaviour
{
	public bool isActive = true;
}

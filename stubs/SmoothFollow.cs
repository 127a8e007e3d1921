// Stand-in for SmoothFollow, the camera-follow script: it keeps the target the camera is to follow; no camera
// moves here.
using UnityEngine;

public class SmoothFollow : MonoBehaviour
{
	public Transform target;
}

// Stand-in for hoMove, the waypoint-path mover of a path plug-in: it walks no path here, and keeps whether its
// object moves, is paused or is stopped.
using UnityEngine;

public class hoMove : MonoBehaviour
{
	public string state = "moving";

	public void Stop() => state = "stopped";
	public void Pause() => state = "paused";
	public void Resume() => state = "moving";
}

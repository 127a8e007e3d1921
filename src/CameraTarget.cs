/*
 * Every 5 seconds, starting 5 seconds in, sets the main camera's SmoothFollow target to targets[0]
 * or targets[1] at random.
 */
using UnityEngine;

public class CameraTarget : MonoBehaviour {

	public GameObject[] targets;
	public GameObject mc;
	int i;
	
	void Start () {
		mc = GameObject.FindGameObjectWithTag("MainCamera");
		InvokeRepeating("RandomTargets",5f,5f);
	}
	
	void Update () {
	
	}

	public void RandomTargets()
	{
		i = Random.Range(0,2);
		mc.GetComponent<SmoothFollow>().target = targets[i].transform;
	}
}

/*
 * Each frame, turns this object to match the main camera's forward and up directions, so it always
 * faces the camera flat-on.
 */
using UnityEngine;

public class CameraFacingBillBoard : MonoBehaviour
{
	public Camera main_Camera;
    void Start()
    {
		main_Camera = GameObject.FindWithTag("MainCamera").transform.GetComponent<Camera>();
    }

    void Update()
    {
        transform.LookAt(transform.position + main_Camera.transform.rotation * Vector3.forward,
            main_Camera.transform.rotation * Vector3.up);
    }
}

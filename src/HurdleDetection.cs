/*
 * Keeps one static health value, starting at 100, shared by all code.
 */
using UnityEngine;

public class HurdleDetection : MonoBehaviour {

	public static int health = 100;
}

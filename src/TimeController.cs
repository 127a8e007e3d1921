/*
 * Declares a script with no members beyond those of MonoBehaviour.
 */
using UnityEngine;

public class TimeController : MonoBehaviour {
}

/*
 * Per-piece flags: which piece is the control center, and jump detection.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
	public bool controlCenter;
	public bool jumpDetection;
}

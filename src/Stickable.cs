using UnityEngine;

public class Stickable : MonoBehaviour {
	public GameObject stuckTo;

	// Records the piece this shape is now stuck to.
	public void Attach(GameObject obj) {
		stuckTo = obj;
	}
}

using UnityEngine;

public class Triangle : MonoBehaviour {
	public bool[] sharps = new bool[3];
	public bool switchOn = true;

	// Arms the sharp at that corner.
	public void ActiveSharp(int corner) {
		sharps[corner] = true;
	}

	public void DeactiveSwitch() {
		switchOn = false;
	}
}

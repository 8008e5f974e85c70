/*
 * Snaps other shape pieces onto the free side of this piece nearest the contact point, welds them
 * with a FixedJoint and registers them on the shared ControlStack list. Attached pieces are kept
 * in a four-slot array indexed by SquareEdge, one per side. Detach, DetachAll and DetachSelf undo
 * this by destroying joints, clearing slots and jumpDetection, and removing pieces from the stack,
 * cascading into attached squares. Every stack change is followed by ResetIEnumerator, which
 * points the shared enumerator at the control center entry.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(AudioSource))]
public class Sticky : MonoBehaviour {
    public AudioClip stickySFX;
	/// <summary>
	/// One slot per SquareEdge value, so the array needs exactly four entries; a null slot means
	/// that side is free.
	/// </summary>
	public GameObject[] attached;
	PlayerController playerController;

	enum SquareEdge {
		Top,
		Right,
		Bottom,
		Left
	}
	
	// Use this for initialization
	void Start () {
		playerController = GetComponent<PlayerController>();
		attached = new GameObject[4];
	}
	
	// Update is called once per frame
	void Update () {
	}

	void OnCollisionEnter (Collision col) {
		// Only pieces tagged Circle, Triangle or Square can stick.
		if(col.gameObject.tag == "Circle" || col.gameObject.tag == "Triangle" || col.gameObject.tag == "Square") {
				// Sticks if this piece is the control center, or if the other one is and the two
				// are not both squares; the other piece needs a PlayerController for this test.
				if(playerController.controlCenter || 
                    (col.gameObject.GetComponent<PlayerController>().controlCenter && 
                    (gameObject.tag != "Square" || col.gameObject.tag != "Square"))) {
				// The contact point is taken in this piece's local space, so the side test follows
				// its rotation.
				Vector3 localContact = transform.InverseTransformPoint(col.contacts[0].point);
			    // The angle from local up picks the side. For example, contact (0.5, 0.1, 0) gives
			    // about 79°, a side hit, and x > 0 makes it Right; (0.1, 0.5, 0) gives about 11°,
			    // which falls to the Top branch.
			    float angle = Vector3.Angle(Vector3.up, localContact);

                if(angle > 45f && angle < 135f) {
                    if(localContact.x > 0f) { //Right
                        if(attached[(int)SquareEdge.Right] == null) {
                            print("Object attached from right: " + col.gameObject.name);
                            // The piece is parented only long enough to set its position in this
                            // piece's axes, then unparented so the FixedJoint, not the hierarchy,
                            // holds it.
                            col.gameObject.transform.parent = gameObject.transform;
                            // Offset is half this width plus half the other's width; two pieces 1
                            // wide give 0.5 + 0.5 = 1.
                            col.gameObject.transform.localPosition = new Vector3(transform.lossyScale.x / 2 + col.gameObject.transform.lossyScale.x / 2, 0, 0);
                            // Turns the attached piece so its up points outward from this edge.
                            col.gameObject.transform.up = transform.right;
                            col.gameObject.transform.parent = null;
                            Attach(col, SquareEdge.Right);
			    	    }
                    }
                    else { //Left
                        if(attached[(int)SquareEdge.Left] == null) {
                            print("Object attached from left: " + col.gameObject.name);
                            col.gameObject.transform.parent = gameObject.transform;
                            col.gameObject.transform.localPosition = new Vector3(-transform.lossyScale.x / 2 - col.gameObject.transform.lossyScale.x / 2, 0, 0);
                            col.gameObject.transform.up = -transform.right;
                            col.gameObject.transform.parent = null;
                            Attach(col, SquareEdge.Left);
			    	    }
                    }
                }
                else if(localContact.y > 0f) { //Top
                    if(attached[(int)SquareEdge.Top] == null) {
                            print("Object attached from top: " + col.gameObject.name);
                            col.gameObject.transform.parent = gameObject.transform;
                            col.gameObject.transform.localPosition = new Vector3(0, transform.lossyScale.y / 2 + col.gameObject.transform.lossyScale.x / 2, 0);
                            col.gameObject.transform.up = transform.up;
                            col.gameObject.transform.parent = null;
                            Attach(col, SquareEdge.Top);
			    	    }
                }
                else { //Bottom
                    if(attached[(int)SquareEdge.Bottom] == null) {
                            print("Object attached from bottom: " + col.gameObject.name);
                            col.gameObject.transform.parent = gameObject.transform;
                            col.gameObject.transform.localPosition = new Vector3(0, -transform.lossyScale.y / 2 - col.gameObject.transform.lossyScale.x / 2, 0);
                            col.gameObject.transform.up = -transform.up;
                            col.gameObject.transform.parent = null;
                            Attach(col, SquareEdge.Bottom);
			    	    }
                }

                // Runs whenever the outer test passed, whether or not the chosen slot was free.
                if(col.gameObject.tag == "Triangle") {
                    col.gameObject.GetComponent<Triangle>().ActiveSharp(0);
                    col.gameObject.GetComponent<Triangle>().DeactiveSwitch();
                }
			}

		}
	}

	/// <summary>
	/// Records the piece in its slot, welds it to this piece, and puts it on the control stack if
	/// it is not there yet.
	/// </summary>
	void Attach(Collision col, SquareEdge side) {
        audio.clip = stickySFX;
        audio.Play();

        attached[(int)side] = col.gameObject;
        Stickable stickable = col.gameObject.GetComponent<Stickable>();
        if(stickable) {
            stickable.Attach(gameObject);
        }
        // The joint lives on this object; Detach finds it again through connectedBody.
        FixedJoint fixedJoint = gameObject.AddComponent<FixedJoint>();
        fixedJoint.connectedBody = col.rigidbody;
        col.gameObject.GetComponent<PlayerController>().jumpDetection = true;
        if(ControlStack.controlStack.IndexOf(col.gameObject) == -1) {
			print("Object added to stack: " + col.gameObject.name);
			ControlStack.controlStack.Add(col.gameObject);
            ResetIEnumerator();
		}

		// When the other piece is the control center, this piece also joins the stack and gets
		// jumpDetection.
		if(!playerController.controlCenter) {
			playerController.jumpDetection = true;
            if(ControlStack.controlStack.IndexOf(gameObject) == -1) {
                print("Object added to stack: " + gameObject.name);
                ControlStack.controlStack.Add(gameObject);
                ResetIEnumerator();
            }
		}
	}

    /// <summary>
    /// Releases only the joints connected to obj and frees its slot in attached.
    /// </summary>
    public void Detach(GameObject obj) {
        // All four slots are scanned, so every slot holding obj is freed.
        for(int i = 0; i < attached.Length; i++) {
            if(attached[i] == obj) {
                if(ControlStack.controlStack.IndexOf(attached[i]) != -1) {
                    ControlStack.controlStack.Remove(attached[i]);
                    ResetIEnumerator();
                }

                obj.GetComponent<PlayerController>().jumpDetection = false;
                // A detached square drops everything attached to it as well.
                if(obj.tag == "Square") {
                    obj.GetComponent<Sticky>().DetachAll();
                }

                foreach(FixedJoint fixedJoint in GetComponents<FixedJoint>()) {
                    // Other joints on this piece stay, so remaining attachments hold.
                    if(fixedJoint.connectedBody == obj.rigidbody) {
                        Destroy(fixedJoint);
                    }
                }
                attached[i] = null;
            }
        }
    }

    /// <summary>
    /// Destroys every joint on this piece and frees every slot in attached, but leaves the control
    /// center on the stack.
    /// </summary>
    public void DetachAll() {
        // Every joint goes, including the one to the control center, even though that piece is
        // skipped below.
        foreach(FixedJoint fixedJoint in GetComponents<FixedJoint>()) {
            Destroy(fixedJoint);
        }

        for(int i = 0; i < attached.Length; i++) {
            // The control center is skipped, so it stays on the stack and keeps its jumpDetection.
            if(attached[i] && attached[i].GetComponent<PlayerController>().controlCenter) { //Is controlCenter
                continue;
            }

            if(ControlStack.controlStack.IndexOf(attached[i]) != -1) {
                ControlStack.controlStack.Remove(attached[i]);
                ResetIEnumerator();
            }

            if(attached[i]) {
                attached[i].GetComponent<PlayerController>().jumpDetection = false;
                if(attached[i].tag == "Square") {
                    attached[i].GetComponent<Sticky>().DetachAll();
                }
            }
        }
        // A fresh array also clears the control center's slot.
        attached = new GameObject[4];
    }

    /// <summary>
    /// Removes this piece from the stack first, then releases all its attachments.
    /// </summary>
    public void DetachSelf() {
        if(ControlStack.controlStack.IndexOf(gameObject) != -1) {
            ControlStack.controlStack.Remove(gameObject);
            ResetIEnumerator();
        }

        DetachAll();
    }

    /// <summary>
    /// Rebuilds the shared enumerator after each stack change so it never walks a modified list.
    /// </summary>
    void ResetIEnumerator() {
        ControlStack.stackIEnumerator = ControlStack.controlStack.GetEnumerator();

        // Each pass moves on to the next entry and tests it.
        while(ControlStack.stackIEnumerator.MoveNext()) {
            // Stops on the first control center entry, leaving Current on it.
            if(ControlStack.stackIEnumerator.Current &&
            ControlStack.stackIEnumerator.Current.GetComponent<PlayerController>().controlCenter) {
                return;
            }
        }

        // With no control center, rewinds and steps once so Current is the first entry; on an
        // empty stack nothing is selected.
        ControlStack.stackIEnumerator.Reset();
        ControlStack.stackIEnumerator.MoveNext();
    }
}

/*
 * xUnit tests that build scenes by hand and check what Sticky does on contact, Detach, DetachAll
 * and DetachSelf. The attached array is read by edge: 0 top, 1 right, 2 bottom, 3 left, as the
 * edge test fixes. Every test checks the static ControlStack through StackNames, so the list must
 * be emptied before each test.
 */
using UnityEngine;
using Xunit;

// Scenes are built and contacts delivered through the example's Piece and Touch, as the example
// joins Sticky to the engine's part.
public class StickyTests {
	/// <summary>
	/// xUnit builds a fresh instance for each test, so this runs before every one and empties the
	/// static stack that earlier tests filled.
	/// </summary>
	public StickyTests() {
		ControlStack.controlStack.Clear();
	}

	/// <summary>
	/// Start is sent last, after controlCenter and stickySFX are set, so it runs with both in
	/// place.
	/// </summary>
	static Sticky Sticker(string name, string tag, float x, float y, bool controlCenter) {
		GameObject piece = Program.Piece(name, tag, x, y);
		piece.GetComponent<PlayerController>().controlCenter = controlCenter;
		Sticky sticky = piece.AddComponent<Sticky>();
		sticky.stickySFX = new AudioClip();
		piece.SendMessage("Start", null);
		return sticky;
	}

	// The control-center square holds circles A (right) and B (left); then circle C, which carries
	// Sticky and is not the center, touches its top and gets the contact first.
	static (Sticky center, Sticky c) Group() {
		Sticky center = Sticker("Center", "Square", 0, 0, true);
		Program.Touch(center.gameObject, Program.Piece("A", "Circle", 1, 0), 0.5f, 0);
		Program.Touch(center.gameObject, Program.Piece("B", "Circle", -1, 0), -0.5f, 0);
		Sticky c = Sticker("C", "Circle", 0, 1, false);
		// Touch delivers to its first argument first, so C's Sticky handles this contact before
		// the center's does.
		Program.Touch(c.gameObject, center.gameObject, 0, 0.5f);
		return (center, c);
	}

	[Fact]
	public void AShapeThatTouchesTheCenterSticksFlushToTheEdge() {
		Sticky center = Sticker("Center", "Square", 0, 0, true);
		GameObject circle = Program.Piece("Circle", "Circle", 1, 0.2f);
		circle.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
		Stickable stickable = circle.AddComponent<Stickable>();
		Program.Touch(center.gameObject, circle, 0.5f, 0.2f);

		// 0.75 is 0.5 + 0.25, half the unit-scale center plus half the half-scale circle, flush on
		// the right edge; y is pulled from 0.2 to the center's 0.
		Assert.Equal(0.75f, circle.transform.position.x);
		Assert.Equal(0f, circle.transform.position.y);
		// The circle is turned so its up points out of the right edge, (1, 0), checked to five
		// decimals.
		Assert.Equal(1f, circle.transform.up.x, 5);
		Assert.Same(circle, center.attached[1]);
		Assert.Same(circle.rigidbody, Assert.Single(center.GetComponents<FixedJoint>()).connectedBody);
		// Only the shape is expected on the stack here; the lone center is not.
		Assert.Equal(new[] { circle }, ControlStack.controlStack);
		Assert.True(circle.GetComponent<PlayerController>().jumpDetection);
		Assert.True(center.audio.isPlaying);
		Assert.Same(center.stickySFX, center.audio.clip);
		Assert.Same(center.gameObject, stickable.stuckTo);
	}

	[Fact]
	public void DetachReleasesOnlyThatShapeAndWhatASquareHolds() {
		Sticky center = Sticker("Center", "Square", 0, 0, true);
		GameObject circle = Program.Piece("Circle", "Circle", 1, 0);
		Sticky square = Sticker("Square", "Square", -1, 0, false);
		Program.Touch(center.gameObject, circle, 0.5f, 0);
		Program.Touch(center.gameObject, square.gameObject, -0.5f, 0);
		GameObject held = Program.Piece("Held", "Circle", -2, 0);
		// Slot 3 is the left edge; held is set there and pushed onto the stack by hand, as if the
		// square had taken it.
		square.attached[3] = held;
		ControlStack.controlStack.Add(held);

		// Detaching the square is expected to take both it and held off the stack, while the
		// circle and its joint stay.
		center.Detach(square.gameObject);
		Assert.Equal("Circle", Program.StackNames());
		Assert.Same(circle.rigidbody, Assert.Single(center.GetComponents<FixedJoint>()).connectedBody);
		Assert.False(square.GetComponent<PlayerController>().jumpDetection);
		// A second touch re-attaches the square, so the detach freed its left slot.
		Program.Touch(center.gameObject, square.gameObject, -0.5f, 0);
		Assert.Equal("Circle, Square", Program.StackNames());
	}

	[Fact]
	public void DetachAllKeepsOnlyTheCenterOnTheStack() {
		(Sticky center, Sticky c) = Group();
		center.DetachAll();
		// Only the center remains; it got onto the stack when C touched it in Group.
		Assert.Equal("Center", Program.StackNames());
		Assert.Empty(center.GetComponents<FixedJoint>());
		// A new contact still sticks, so DetachAll leaves the center able to take pieces.
		Program.Touch(center.gameObject, Program.Piece("D", "Circle", 1, 0), 0.5f, 0);
		Assert.Equal("Center, D", Program.StackNames());
	}

	[Fact]
	public void DetachSelfTakesThePieceOffTheStackAndLeavesTheCenter() {
		(Sticky center, Sticky c) = Group();
		// C leaves the stack and loses its joints, while the center keeps jumpDetection.
		c.DetachSelf();
		Assert.Equal("A, B, Center", Program.StackNames());
		Assert.Empty(c.GetComponents<FixedJoint>());
		Assert.True(center.GetComponent<PlayerController>().jumpDetection);
		Program.Touch(c.gameObject, center.gameObject, 0, 0.5f);
		Assert.Equal("A, B, Center, C", Program.StackNames());
	}

	[Fact]
	public void ANonCenterStickerAddsItselfToTheStackToo() {
		GameObject player = Program.Piece("Player", "Circle", 0, 1);
		player.GetComponent<PlayerController>().controlCenter = true;
		Sticky square = Sticker("Square", "Square", 0, 0, false);
		// The square gets the contact first; since the player is the control center, the stack is
		// expected to hold the player, then the square.
		Program.Touch(square.gameObject, player, 0, 0.5f);
		Assert.Equal("Player, Square", Program.StackNames());
		Assert.True(square.GetComponent<PlayerController>().jumpDetection);
	}

	[Fact]
	public void TheEnumeratorIsLeftOnTheControlCenter() {
		(Sticky center, Sticky c) = Group();
		Assert.Equal("A, B, Center, C", Program.StackNames());
		// Current is left on the center, not on C, the last entry.
		Assert.Same(center.gameObject, ControlStack.stackIEnumerator.Current);
	}

	[Fact]
	public void TheEdgeIsChosenInTheSquaresOwnFrame() {
		Sticky center = Sticker("Center", "Square", 0, 0, true);
		GameObject top = Program.Piece("Top", "Circle", 0.1f, 2);
		GameObject bottom = Program.Piece("Bottom", "Circle", -0.1f, -2);
		GameObject left = Program.Piece("Left", "Circle", -2, 0.1f);
		Program.Touch(center.gameObject, top, 0.1f, 0.5f);
		Program.Touch(center.gameObject, bottom, -0.1f, -0.5f);
		Program.Touch(center.gameObject, left, -0.5f, 0.1f);
		// Each circle takes the slot of the edge it touched, and the right slot stays empty.
		Assert.Equal(new[] { top, null, bottom, left }, center.attached);
		Assert.Equal((0f, 1f), (top.transform.position.x, top.transform.position.y));
		Assert.Equal(-1f, bottom.transform.position.y);
		Assert.Equal(-1f, left.transform.position.x);

		Sticky turned = Sticker("Turned", "Square", 5, 0, true);
		// Setting up to (-1, 0) makes the angle π/2, so right becomes (0, 1); the contact 0.5
		// above the center then lies at local (0.5, 0), the right edge, slot 1.
		turned.transform.up = new Vector3(-1, 0, 0);
		GameObject above = Program.Piece("Above", "Circle", 5, 1);
		Program.Touch(turned.gameObject, above, 5, 0.5f);
		Assert.Same(above, turned.attached[1]);
	}

	[Fact]
	public void ContactsThatMayNotStickAreIgnored() {
		Sticky center = Sticker("Center", "Square", 0, 0, true);
		GameObject first = Program.Piece("First", "Circle", 1, 0);
		GameObject second = Program.Piece("Second", "Circle", 1, 0.2f);
		GameObject untagged = Program.Piece("Untagged", "Untagged", 0, 1);
		Sticky square = Sticker("Square", "Square", 0, -1, false);
		Program.Touch(center.gameObject, first, 0.5f, 0);
		// Second hits the right edge, which First already holds, so it is ignored.
		Program.Touch(center.gameObject, second, 0.5f, 0.2f);
		// A piece tagged Untagged is expected not to stick.
		Program.Touch(center.gameObject, untagged, 0, 0.5f);
		// The square's Sticky gets the contact first yet takes nothing; the center takes the
		// square into its bottom slot.
		Program.Touch(square.gameObject, center.gameObject, 0, -0.5f);

		Assert.Equal(new[] { null, first, square.gameObject, null }, center.attached);
		Assert.All(square.attached, Assert.Null);
		Assert.Equal("First, Square", Program.StackNames());
	}

	[Fact]
	public void AStuckTriangleHasSharpZeroArmedAndItsSwitchOff() {
		Sticky center = Sticker("Center", "Square", 0, 0, true);
		GameObject piece = Program.Piece("Triangle", "Triangle", 1, 0);
		Triangle triangle = piece.AddComponent<Triangle>();
		// A touch on the right edge is expected to arm only sharp 0 and turn the switch off.
		Program.Touch(center.gameObject, piece, 0.5f, 0);
		Assert.Equal(new[] { true, false, false }, triangle.sharps);
		Assert.False(triangle.switchOn);
	}
}

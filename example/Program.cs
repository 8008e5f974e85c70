// The start. Unity can't run here, so this does the engine's part and no more: it builds a scene
// of tagged pieces, sends Start to each and delivers the contacts.
using System;
using System.Linq;
using UnityEngine;

public static class Program {
	// A tagged piece at (x, y) with a Rigidbody and a PlayerController.
	public static GameObject Piece(string name, string tag, float x, float y) {
		GameObject piece = new GameObject(name);
		piece.tag = tag;
		piece.transform.position = new Vector3(x, y, 0);
		piece.AddComponent<Rigidbody>();
		piece.AddComponent<PlayerController>();
		return piece;
	}

	// Delivers one contact at (x, y) to both pieces, a first.
	public static void Touch(GameObject a, GameObject b, float x, float y) {
		ContactPoint[] contacts = { new ContactPoint { point = new Vector3(x, y, 0) } };
		a.SendMessage("OnCollisionEnter", new Collision { gameObject = b, rigidbody = b.rigidbody, contacts = contacts });
		b.SendMessage("OnCollisionEnter", new Collision { gameObject = a, rigidbody = a.rigidbody, contacts = contacts });
	}

	public static string StackNames() {
		return string.Join(", ", ControlStack.controlStack.Select(piece => piece.name));
	}

	static void Main() {
		GameObject center = Piece("Center", "Square", 0, 0);
		center.GetComponent<PlayerController>().controlCenter = true;
		Sticky sticky = center.AddComponent<Sticky>();
		sticky.stickySFX = new AudioClip();
		GameObject circle = Piece("Circle", "Circle", 1.2f, 0.3f);
		circle.AddComponent<Stickable>();
		GameObject triangle = Piece("Triangle", "Triangle", 0.4f, 1.1f);
		triangle.AddComponent<Triangle>();
		GameObject square = Piece("Square", "Square", -1.1f, -0.2f);
		square.AddComponent<Sticky>();
		GameObject[] shapes = { circle, triangle, square };
		center.SendMessage("Start", null);
		foreach(GameObject shape in shapes) {
			shape.SendMessage("Start", null);
		}

		Touch(center, circle, 0.5f, 0.3f);
		Touch(center, triangle, 0.4f, 0.5f);
		Touch(center, square, -0.5f, -0.2f);
		Console.WriteLine("Stack: " + StackNames());
		foreach(GameObject shape in shapes) {
			Vector3 position = shape.transform.position;
			Console.WriteLine($"{shape.name} at ({position.x:0.##}, {position.y:0.##})");
		}

		sticky.Detach(circle);
		Console.WriteLine("After Detach(Circle): " + StackNames());
		sticky.DetachAll();
		Console.WriteLine("After DetachAll: " + StackNames());
	}
}

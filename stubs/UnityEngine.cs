// A plain stand-in for the part of Unity's engine (UnityEngine) that the game's scripts and the
// example call. Unity can't run here and is not rebuilt: there is no physics, rendering or sound,
// and the example does the engine's part (builds the scene, sends Start, delivers the contacts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up { get { return new Vector3(0, 1, 0); } }

		public static Vector3 operator -(Vector3 v) {
			return new Vector3(-v.x, -v.y, -v.z);
		}

		// The angle between the two vectors, in degrees.
		public static float Angle(Vector3 from, Vector3 to) {
			double dot = from.x * to.x + from.y * to.y + from.z * to.z;
			double lengths = Math.Sqrt((from.x * from.x + from.y * from.y + from.z * from.z) * (to.x * to.x + to.y * to.y + to.z * to.z));
			return (float)(Math.Acos(Math.Clamp(dot / lengths, -1, 1)) * 180 / Math.PI);
		}
	}

	// A transform in the XY plane that turns about z only.
	public class Transform {
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Transform parent;
		float angle; // about z, in radians

		public Vector3 lossyScale { get { return localScale; } }
		public Vector3 right { get { return new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 0); } }
		public Vector3 up {
			get { return new Vector3(-(float)Math.Sin(angle), (float)Math.Cos(angle), 0); }
			set { angle = (float)Math.Atan2(-value.x, value.y); }
		}

		// The parent's position plus its right and up times x and y, scaled by the parent's scale.
		public Vector3 localPosition {
			set {
				Vector3 r = parent.right, u = parent.up, s = parent.lossyScale;
				position = new Vector3(parent.position.x + r.x * value.x * s.x + u.x * value.y * s.y,
					parent.position.y + r.y * value.x * s.x + u.y * value.y * s.y,
					parent.position.z + value.z * s.z);
			}
		}

		// Into this transform's own turned, scaled frame.
		public Vector3 InverseTransformPoint(Vector3 point) {
			float dx = point.x - position.x, dy = point.y - position.y;
			Vector3 r = right, u = up;
			return new Vector3((dx * r.x + dy * r.y) / localScale.x, (dx * u.x + dy * u.y) / localScale.y, (point.z - position.z) / localScale.z);
		}
	}

	public class Object {
		public static implicit operator bool(Object obj) {
			return obj != null;
		}

		// Removes a component from its GameObject.
		public static void Destroy(Object obj) {
			Component component = (Component)obj;
			component.gameObject.components.Remove(component);
		}
	}

	public class GameObject : Object {
		public string name;
		public string tag;
		public Transform transform = new Transform();
		internal List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
		}

		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		// Adds first what the class's [RequireComponent] names and this object lacks, as the engine does.
		Component AddComponent(Type type) {
			foreach(RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if(!components.Exists(required.type.IsInstanceOfType)) {
					AddComponent(required.type);
				}
			}
			Component component = (Component)Activator.CreateInstance(type);
			component.gameObject = this;
			components.Add(component);
			return component;
		}

		public T GetComponent<T>() {
			return components.OfType<T>().FirstOrDefault();
		}

		public T[] GetComponents<T>() {
			return components.OfType<T>().ToArray();
		}

		// Invokes the named method, private ones too, on each component: the way the engine calls
		// Start and OnCollisionEnter.
		public void SendMessage(string methodName, object value) {
			foreach(Component component in components.ToArray()) {
				MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				if(method != null) {
					method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
				}
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T GetComponent<T>() {
			return gameObject.GetComponent<T>();
		}

		public T[] GetComponents<T>() {
			return gameObject.GetComponents<T>();
		}
	}

	public class MonoBehaviour : Component {
		public static void print(object message) {
			Console.WriteLine(message);
		}
	}

	public class Collision {
		public GameObject gameObject;
		public Rigidbody rigidbody;
		public ContactPoint[] contacts;
	}

	public struct ContactPoint {
		public Vector3 point;
	}

	public class Rigidbody : Component {
	}

	public class FixedJoint : Component {
		public Rigidbody connectedBody;
	}

	public class AudioSource : Component {
		public AudioClip clip;
		public bool isPlaying;

		public void Play() {
			isPlaying = true;
		}
	}

	public class AudioClip : Object {
	}

	public class RequireComponent : Attribute {
		public Type type;

		public RequireComponent(Type type) {
			this.type = type;
		}
	}
}

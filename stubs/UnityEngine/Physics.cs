// Stands in for the Unity engine: physics without a simulation (queries find nothing; CharacterController.Move moves the transform).
using System;

namespace UnityEngine
{
	public static class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { hitInfo = new RaycastHit(); return false; }
		public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { hitInfo = new RaycastHit(); return false; }
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }
		/// <summary>
		/// Nothing happens here, since no collisions are simulated. In Unity this stops the two
		/// colliders from colliding with each other.
		/// </summary>
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
	}

	public struct RaycastHit
	{
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		static readonly string[] s_Builtin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		static System.Collections.Generic.List<string> s_Names = new System.Collections.Generic.List<string>();
		// Layers beyond Unity's built-in ones get numbers from 8 up in the order they are first asked for.
		public static int NameToLayer(string layerName)
		{
			int i = Array.IndexOf(s_Builtin, layerName);
			if (i >= 0 && layerName != "") return i;
			i = s_Names.IndexOf(layerName);
			// Unknown names are added rather than rejected. Unity returns -1 for any layer name
			// not set up in the project. Here -1 comes only once 24 added names have filled layers
			// 8 to 31.
			if (i < 0) { if (s_Names.Count >= 24) return -1; s_Names.Add(layerName); i = s_Names.Count - 1; }
			return 8 + i;
		}
	}

	[Flags] public enum CollisionFlags { None = 0, Sides = 1, Below = 4 }


	public abstract class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public class CharacterController : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		// A flat ground at y 0 stands for the map's platforms: a move down stops on it.
		public bool isGrounded { get; set; }
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 p = transform.position + motion;
			isGrounded = motion.y <= 0f && p.y <= 0f;
			if (isGrounded) p.y = 0f;
			transform.position = p;
			float dt = Time.deltaTime;
			velocity = dt > 0f ? motion / dt : Vector3.zero;
			collisionFlags = isGrounded ? CollisionFlags.Below : CollisionFlags.None;
			return collisionFlags;
		}
	}

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
	}
}

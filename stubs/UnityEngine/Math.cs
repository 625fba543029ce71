// Stand-in for Unity (UnityEngine cannot be had here): vectors, rotations, rectangles, rays and
// box-collider ray casts, with just the members the game scripts, the start and JPGEncoder call.
using System;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 up { get { return new Vector3(0, 1, 0); } }

		/// <summary>
		/// Any positive length is divided out here, while Unity returns the zero vector when the
		/// length is at or below 1e-5.
		/// </summary>
		internal Vector3 normalized {
			get {
				float m = (float)Math.Sqrt(x * x + y * y + z * z);
				return m > 0 ? this * (1 / m) : this;
			}
		}

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator - (Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }

		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Mathf.Clamp(t, 0f, 1f);
			return a + (b - a) * t;
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion (float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		static Quaternion AngleAxis (float degrees, float ax, float ay, float az) {
			double h = degrees * Math.PI / 360;
			float s = (float)Math.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, (float)Math.Cos(h));
		}

		/// <summary>
		/// As in Unity: about z, then x, then y (degrees).
		/// </summary>
		public static Quaternion Euler (float x, float y, float z) {
			return AngleAxis(y, 0, 1, 0) * AngleAxis(x, 1, 0, 0) * AngleAxis(z, 0, 0, 1);
		}

		internal Quaternion inverse { get { return new Quaternion(-x, -y, -z, w); } }

		public static Quaternion operator * (Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * q.inverse;
			return new Vector3(r.x, r.y, r.z);
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect (float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public bool Contains (Vector2 p) {
			return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
		}

		internal Rect Intersect (Rect o) {
			float x0 = Math.Max(x, o.x), y0 = Math.Max(y, o.y);
			return new Rect(x0, y0, Math.Max(0, Math.Min(x + width, o.x + o.width) - x0), Math.Max(0, Math.Min(y + height, o.y + o.height) - y0));
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Mathf {
		public static float Lerp (float a, float b, float t) {
			return a + (b - a) * Clamp(t, 0f, 1f);
		}

		public static float Clamp (float v, float min, float max) {
			return v < min ? min : (v > max ? max : v);
		}

		public static int Clamp (int v, int min, int max) {
			return v < min ? min : (v > max ? max : v);
		}
	}

	public struct Ray {
		public Vector3 origin, direction;

		public Ray (Vector3 origin, Vector3 direction) {
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit {
		public Collider collider;
		public float distance;
	}

	public static class Physics {
		public static bool Raycast (Ray ray, out RaycastHit hit, float maxDistance) {
			return Raycast(ray.origin, ray.direction, out hit, maxDistance);
		}

		/// <summary>
		/// The nearest BoxCollider of an active object that the ray enters within maxDistance; boxes
		/// are world-aligned, and a ray that starts inside a box does not hit it.
		/// </summary>
		public static bool Raycast (Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance) {
			hit = new RaycastHit();
			Vector3 d = direction.normalized;
			float[] o = { origin.x, origin.y, origin.z }, dir = { d.x, d.y, d.z };
			foreach (GameObject go in Engine.objects.ToArray()) {
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.components) {
					BoxCollider box = c as BoxCollider;
					if (box == null) continue;
					// The box sits at the object's position plus its center, with its own size;
					// Unity also turns and scales a BoxCollider by its transform, and casts
					// against every collider type, not only boxes.
					Vector3 centre = go.transform.position + box.center;
					float[] lo = { centre.x - box.size.x / 2, centre.y - box.size.y / 2, centre.z - box.size.z / 2 };
					float[] hi = { centre.x + box.size.x / 2, centre.y + box.size.y / 2, centre.z + box.size.z / 2 };
					float near = float.NegativeInfinity, far = float.PositiveInfinity;
					for (int i = 0; i < 3; i++) {
						if (dir[i] == 0) {
							if (o[i] < lo[i] || o[i] > hi[i]) far = -1;
							continue;
						}
						float t1 = (lo[i] - o[i]) / dir[i], t2 = (hi[i] - o[i]) / dir[i];
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (near <= far && near >= 0 && near <= maxDistance && (hit.collider == null || near < hit.distance)) {
						hit.collider = box;
						hit.distance = near;
					}
				}
			}
			return hit.collider != null;
		}
	}
}

// Stand-in for the game engine's (UnityEngine) vector, rotation and math types.
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }

		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public float magnitude { get { return (float) Math.Sqrt(sqrMagnitude); } }
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float k) { return new Vector3(a.x * k, a.y * k, a.z * k); }
		public static Vector3 operator * (float k, Vector3 a) { return a * k; }
		public static Vector3 operator / (Vector3 a, float k) { return new Vector3(a.x / k, a.y / k, a.z / k); }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 Cross (Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }

		public override string ToString ()
		{
			return string.Format(CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion (float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator * (Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator * (Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

		static Quaternion AngleAxis (float degrees, Vector3 axis)
		{
			float h = degrees * Mathf.Deg2Rad / 2, s = (float) Math.Sin(h);
			return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float) Math.Cos(h));
		}

		// Z first, then X, then Y, as the engine does.
		public static Quaternion Euler (float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public static Quaternion Euler (Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

		public Vector3 eulerAngles
		{
			get
			{
				float sinX = Mathf.Clamp(-2 * (y * z - w * x), -1, 1);
				return new Vector3(Wrap(Math.Asin(sinX)), Wrap(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
					Wrap(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));
			}
		}

		static float Wrap (double radians)
		{
			float d = (float) (radians * Mathf.Rad2Deg) % 360;
			return d < 0 ? d + 360 : d;
		}

		public static Quaternion LookRotation (Vector3 forward)
		{
			// A zero forward vector gives identity here with no message; Unity also gives identity
			// but logs that the viewing vector is zero.
			if (forward.sqrMagnitude < 1e-10f) return identity;
			forward = forward.normalized;
			return Euler((float) -Math.Asin(forward.y) * Mathf.Rad2Deg, (float) Math.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 0);
		}

		static float Dot (Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

		static float Angle (Quaternion a, Quaternion b)
		{
			return (float) Math.Acos(Math.Min(Math.Abs(Dot(a, b)), 1)) * 2 * Mathf.Rad2Deg;
		}

		public static Quaternion Slerp (Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp(t, 0, 1);
			float d = Dot(a, b);
			if (d < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); d = -d; }
			float ka = 1 - t, kb = t;
			if (d < 0.9995f)
			{
				double theta = Math.Acos(d), s = Math.Sin(theta);
				ka = (float) (Math.Sin((1 - t) * theta) / s);
				kb = (float) (Math.Sin(t * theta) / s);
			}
			Quaternion q = new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb);
			float m = (float) Math.Sqrt(Dot(q, q));
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion RotateTowards (Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float angle = Angle(from, to);
			// Slerp clamps t to 0..1, so a negative maxDegreesDelta leaves the result at from;
			// Unity's RotateTowards slerps unclamped and turns away from the target instead.
			return angle < 1e-3f ? to : Slerp(from, to, maxDegreesDelta / angle);
		}
	}

	public static class Mathf
	{
		public const float Infinity = float.PositiveInfinity;
		public const float Deg2Rad = (float) Math.PI / 180;
		public const float Rad2Deg = 180 / (float) Math.PI;
		public static float Abs (float f) { return Math.Abs(f); }
		public static float Min (float a, float b) { return Math.Min(a, b); }
		public static float Sqrt (float f) { return (float) Math.Sqrt(f); }
		public static float Clamp (float value, float min, float max) { return Math.Max(min, Math.Min(max, value)); }
		public static float Lerp (float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }
	}
}

using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Shared helpers: the save writer (one value a line, invariant culture, as the LoadData methods
/// read it back), times as text, gauge colours and laser aiming.
/// </summary>
public static class HelperFunctions
{
	public static readonly Color TEXT_COLOUR_WHITE = new Color(1.0f, 1.0f, 1.0f);

	public static void Write(StringWriter sw, int value)
	{
		sw.WriteLine(value.ToString(CultureInfo.InvariantCulture));
	}

	public static void Write(StringWriter sw, float value)
	{
		sw.WriteLine(value.ToString("R", CultureInfo.InvariantCulture));
	}

	// Written as True/False, which Convert.ToBoolean reads.
	public static void Write(StringWriter sw, bool value)
	{
		sw.WriteLine(value.ToString(CultureInfo.InvariantCulture));
	}

	// A string takes one line, so it must not hold a line break; null is written as an empty line.
	public static void Write(StringWriter sw, string value)
	{
		sw.WriteLine(value);
	}

	// A vector is written one component a line: x, y (and z).
	public static void Write(StringWriter sw, Vector2 value)
	{
		Write(sw, value.x);
		Write(sw, value.y);
	}

	public static void Write(StringWriter sw, Vector3 value)
	{
		Write(sw, value.x);
		Write(sw, value.y);
		Write(sw, value.z);
	}

	public static Vector2 ReadVector2(TextReader sr)
	{
		float x = ReadFloat(sr);
		float y = ReadFloat(sr);
		return new Vector2(x, y);
	}

	public static Vector3 ReadVector3(TextReader sr)
	{
		float x = ReadFloat(sr);
		float y = ReadFloat(sr);
		float z = ReadFloat(sr);
		return new Vector3(x, y, z);
	}

	private static float ReadFloat(TextReader sr)
	{
		return (float)Convert.ToDouble(sr.ReadLine(), CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Whole seconds as m:ss, or h:mm:ss from an hour up; e.g. 75.4 gives "1:15" and 3725 gives
	/// "1:02:05". Negative times show as 0:00.
	/// </summary>
	public static string TimeToString(float secs)
	{
		int total = (secs > 0.0f) ? (int)secs : 0;
		int hours = total / 3600;
		int minutes = (total / 60) % 60;
		int seconds = total % 60;

		if (hours > 0)
		{
			return hours + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
		}

		return minutes + ":" + seconds.ToString("00");
	}

	/// <summary>
	/// Gauge colour for a fill level from 0 to 1: red when empty, yellow at half, green when full.
	/// </summary>
	public static Color GetColourLevel(float level)
	{
		level = Mathf.Clamp01(level);

		if (level < 0.5f)
		{
			return Blend(new Color(1.0f, 0.0f, 0.0f), new Color(1.0f, 1.0f, 0.0f), level * 2.0f);
		}

		return Blend(new Color(1.0f, 1.0f, 0.0f), new Color(0.0f, 1.0f, 0.0f), (level - 0.5f) * 2.0f);
	}

	/// <summary>
	/// Time gauge colour: green while the ship's clock runs at the galaxy's rate (gamma 1), turning
	/// blue as time dilates, fully blue from gamma 3 (above 94% of the speed cap).
	/// </summary>
	public static Color GetTimeColourFromGamma(float gamma)
	{
		float t = Mathf.Clamp01((gamma - 1.0f) / 2.0f);
		return Blend(new Color(0.0f, 1.0f, 0.0f), new Color(0.2f, 0.4f, 1.0f), t);
	}

	private static Color Blend(Color from, Color to, float t)
	{
		return from * (1.0f - t) + to * t;
	}

	/// <summary>
	/// Unit direction in which a shot from 'from' at 'speed' meets the target, assuming it keeps
	/// its velocity; when the shot cannot catch it, the direction to where it is now.
	/// </summary>
	public static Vector2 CalculateProjectileDirection(RelativityObject target, Vector2 from, float speed)
	{
		Vector2 toTarget = target.Position - from;
		Vector2 vel = target.Velocity;

		// |toTarget + vel * t| = speed * t, a quadratic in t: a t^2 + b t + c = 0.
		float a = Vector2.Dot(vel, vel) - speed * speed;
		float b = 2.0f * Vector2.Dot(toTarget, vel);
		float c = Vector2.Dot(toTarget, toTarget);
		float t = -1.0f;

		if (Mathf.Abs(a) < 0.0001f)
		{
			if (b < 0.0f)
			{
				t = -c / b;
			}
		}
		else
		{
			float disc = b * b - 4.0f * a * c;
			if (disc >= 0.0f)
			{
				float root = Mathf.Sqrt(disc);
				float t1 = (-b - root) / (2.0f * a);
				float t2 = (-b + root) / (2.0f * a);
				t = Mathf.Min(t1, t2);
				if (t < 0.0f)
				{
					t = Mathf.Max(t1, t2);
				}
			}
		}

		Vector2 dir = toTarget;
		if (t > 0.0f)
		{
			dir = toTarget + vel * t;
		}

		dir.Normalize();
		return dir;
	}
}

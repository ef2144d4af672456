/*
 * Round-trips a Star's save text through LoadObjectData under a comma-decimal culture, checks
 * TimeToString's minute and hour formats, and checks that UserSettings follow Host.DataPath, so
 * values are read back from the folder they were written in.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

// The save lines HelperFunctions writes, as the game's own LoadObjectData reads them back; times
// as text; the options kept across a restart.
public class HelperTests
{
	[Fact]
	public void SavedObjectReadsBackUnderACommaCulture()
	{
		CultureInfo before = CultureInfo.CurrentCulture;
		CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
		// Only the decimal separator differs from the invariant culture, so any culture-dependent
		// write or parse of a float breaks the exact comparisons below.
		comma.NumberFormat.NumberDecimalSeparator = ",";
		CultureInfo.CurrentCulture = comma;
		try
		{
			Star star = new Star();
			star.Position = new Vector2(-123.456f, 0.1f);
			star.Velocity = new Vector2(3.0e-5f, -40.0f);
			star.Mass = 61.25f;
			star.Radius = 9.5f;
			star.TextureName = "sun3";
			StringWriter sw = new StringWriter();
			star.SaveObjectData(sw);

			Star copy = new Star();
			copy.LoadObjectData(new StringReader(sw.ToString()));

			Assert.Equal(star.Position.x, copy.Position.x);
			Assert.Equal(star.Position.y, copy.Position.y);
			Assert.Equal(star.Velocity.x, copy.Velocity.x);
			Assert.Equal(star.Velocity.y, copy.Velocity.y);
			Assert.Equal(61.25f, copy.Mass);
			Assert.Equal(9.5f, copy.Radius);
			Assert.Equal("sun3", copy.TextureName);
			Assert.Equal(star.ObjIndex, copy.ObjIndex);
		}
		finally
		{
			// Restored in finally so a failed assertion never leaves the comma culture to later
			// tests.
			CultureInfo.CurrentCulture = before;
		}
	}

	[Fact]
	public void TimeToStringShowsMinutesAndHours()
	{
		// 75.9 s gives 1:15, so the fraction is dropped, not rounded; 3725 s is 1 h 2 min 5 s; a
		// negative time shows as 0:00.
		Assert.Equal("1:15", HelperFunctions.TimeToString(75.9f));
		Assert.Equal("1:02:05", HelperFunctions.TimeToString(3725.0f));
		Assert.Equal("0:00", HelperFunctions.TimeToString(-4.0f));
	}

	[Fact]
	public void UserSettingsSurviveARestart()
	{
		// The GUID makes the folder new, so only values this test writes can be read back.
		string dir = Path.Combine(Path.GetTempPath(), "relativity-settings-" + Guid.NewGuid().ToString("N"));
		string other = dir + "-other";
		Host.DataPath = dir;
		Host.Reset();

		UserSettings.graphicsLOD = GraphicsLOD.LOW;
		UserSettings.musicVolume = 3;
		UserSettings.sfxVolume = 0;
		UserSettings.voiceVolume = 7;

		// Another data folder holds none of it; back in the first, all of it is read from disk.
		Host.DataPath = other;
		Assert.Equal(GraphicsLOD.HIGH, UserSettings.graphicsLOD);
		Assert.Equal(10, UserSettings.musicVolume);
		Host.DataPath = dir;

		Assert.Equal(GraphicsLOD.LOW, UserSettings.graphicsLOD);
		Assert.Equal(3, UserSettings.musicVolume);
		Assert.Equal(0, UserSettings.sfxVolume);
		Assert.Equal(7, UserSettings.voiceVolume);

		Directory.Delete(dir, true);
	}
}

using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// Opens a text resource (Resources/&lt;path&gt;) as a StreamReader; null when there is none.
/// </summary>
public static class TextAssetStreamReader
{
	public static StreamReader Create(string path)
	{
		TextAsset asset = Resources.Load(path) as TextAsset;
		if (asset == null)
		{
			return null;
		}

		return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(asset.text)));
	}
}

/*
 * Stores downloaded textures and text in PersistentData under the file path minus its extension,
 * with sibling keys path_w, path_h and path_revision, and reads them back. ContentLoader compares
 * GetLocalFileRevision with the server's revision to skip files already saved. LoadTexture prefers
 * a stored copy and falls back to Resources; LoadText reads only from Resources.
 */
using UnityEngine;
using System;

public class Content
{
	private const int EditorImageChunkSize = 200000;
	
	public static int GetLocalFileRevision(string path)
	{
		// "images/bg.png" becomes the key "images/bg_revision", and a file that was never saved
		// reports revision 0.
		path = StripExtension(path);
		
		string key = path + "_revision";
		if(!PersistentData.HasKey(key))
		{
			return 0;
		}
		
		return PersistentData.GetInt(key, 0);
	}
	
	static string StripExtension(string path)
	{
		/* strip the trailing extension if there is one (.png, .txt, etc. ) */
		if(path.EndsWith(".txt") || path.EndsWith(".jpg") || path.EndsWith(".png"))
			path = path.Substring(0, path.Length - 4);
		
		return path;
	}

	public static bool SaveTexture(Texture2D texture, string path, int revision)
	{
		path = StripExtension(path);
		
		/* save the texture data as a pngbase64 encoded string */
		if(texture == null)
		{
			Middleware.LogError("texture is null!");
			
			return false;
		}
		
		byte[] textureData = texture.EncodeToPNG();
		string textureString = Convert.ToBase64String(textureData);
		
		/* Delete any old data in the key */
		PersistentData.DeleteKey(path);
		
		/* store encoded png data */
		PersistentData.SetString(path, textureString);
		// Reading the key back is the only failure check here; ContentLoader reports a false
		// result as lack of free space.
		if(!PersistentData.HasKey(path))
		{
			Middleware.LogError("Failed storing texture: " + path);
			return false;
		}
		
		// Drops the references to the PNG bytes and the base64 string and forces a collection
		// before the further writes.
		textureData = null;
		textureString = null;
		GC.Collect();
		
		/* store width and height */
		PersistentData.SetInt(path + "_w", texture.width);
		PersistentData.SetInt(path + "_h", texture.height);

		/* store revision number */
		PersistentData.SetInt(path + "_revision", revision); 
		
		Middleware.Log ("Saved texture " + path);
		return true;
	}
	
	public static bool SaveText(string text, string path, int revision)
	{
		path = StripExtension(path);
		
		if(text == null)
		{
			Middleware.LogError("text is null!");
			return false;
		}
		
		PersistentData.SetString(path, text);
		if(!PersistentData.HasKey(path) || PersistentData.GetString(path, null).CompareTo(text) != 0)
		{
			Middleware.LogError("Failed storing text: " + path);
			return false;
		}
		
		/* store revision number */
		PersistentData.SetInt(path + "_revision", revision);
		
		Middleware.Log ("Saved text " + path);
		return true;
	}
	
	public static Texture2D LoadTexture(string path)
	{
		// Keys are looked up exactly as given, so callers pass the path without the extension that
		// the Save methods strip.
		if(path == null || path.Length == 0)
		{
			return null;
		}
		
		/* check locally stored PNGs first */
		if(PersistentData.HasKey(path))
		{
			string base64 = PersistentData.GetString(path, null);
			if(base64 != null && base64.Length > 0)
			{
				int desiredWidth = PersistentData.GetInt(path + "_w", 0);
				int desiredHeight = PersistentData.GetInt(path + "_h", 0);
				byte[] fileData = Convert.FromBase64String(base64);
				base64 = null;
				GC.Collect();
				// The stored size only seeds the texture; LoadImage replaces its size and contents
				// with the decoded image.
				Texture2D texture = new Texture2D(desiredWidth, desiredHeight);
				texture.LoadImage(fileData);
				return texture;
			}
			else
			{
				Middleware.LogError("Invalid locally stored texture: " + path);
			}
		}
		
		/* load texture from Resources folder */
		return Resources.Load(path) as Texture2D;
	}
	
	public static string LoadText(string path)
	{
		if(path == null || path.Length == 0)
		{
			return null;
		}
		
		/* load TextAsset from Resources folder */
		TextAsset t = Resources.Load(path) as TextAsset;
		if(t != null)
		{
			return t.text;
		}
		else
		{
			Middleware.LogError("Unable to load TextAsset: " + path);
		}
		
		return null;
	}
}

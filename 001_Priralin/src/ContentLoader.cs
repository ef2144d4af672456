/*
 * Downloads a JSON manifest of RemoteFile entries from a content URL, then fetches each listed
 * file whose revision differs from the local one and saves it through Content. The constructor
 * starts the manifest request, and the owner must call Update repeatedly. The state moves from
 * CheckingForNewContent to UpdatingLocalContent to Complete, or to Failed on any error, and
 * GetProgress, GetErrorType and GetErrorMessage report on it. Only one file request is open at a
 * time.
 */
using UnityEngine;
using LitJson;


/// <summary>
/// One manifest entry, filled by LitJson from an object with path, revision and type fields; a type
/// of "png", "jpg" or "txt" picks how the file is saved.
/// </summary>
public class RemoteFile
{
	public string			path;
	public int				revision;
	public string			type;

	public override string ToString()
	{
		return "path=" + path + " revision=" + revision.ToString() + " type=" + type.ToString();
	}
}

public class ContentLoader
{
	public enum ErrorType
	{
		None = 0,
		Error_Generic,
		Error_NotEnoughLocalSpace,
		Error_CantConnectToServer,
	}

	public enum State
	{
		NotStarted = 0,
		CheckingForNewContent,
		UpdatingLocalContent,
		Complete,
		Failed,
	}

	WWW						www;
	RemoteFile[]			files;
	int						currentFileIndex;
	string					contentURL;
	WWW						fileWWW;
	RemoteFile				currentFile;
	State					state;
	ErrorType				errorType;
	string					errorMessage;

	public ContentLoader(string contentURL)
	{
		Cleanup();

		if(contentURL == null || contentURL.Length == 0)
		{
			Middleware.LogError("Invalid url");
			return;
		}

		this.contentURL = contentURL;

		//as a data hack since WWWs no longer download when they already exist
		int counter = PersistentData.GetInt("ContentLoaderCounter", 0);
		// With a stored counter of 3 the request goes to ".../data.json?a=3", and 4 is saved for
		// the next loader.
		PersistentData.SetInt("ContentLoaderCounter", counter+1);

		string url = contentURL + "/data.json?a="+counter.ToString();
		www = new WWW(url);
		state = State.CheckingForNewContent;
		errorMessage = null;
	}

	void Cleanup()
	{
		www = null;
		files = null;
		currentFileIndex = -1;
		contentURL = null;
		fileWWW = null;
		currentFile = null;
	}

	public State GetState()
	{
		return state;
	}

	public ErrorType GetErrorType()
	{
		return errorType;
	}

	public string GetErrorMessage()
	{
		return errorMessage;
	}

	void SetFailed(ErrorType error, string msg)
	{
		state = State.Failed;
		errorType = error;
		errorMessage = msg;
	}

	public void Update()
	{
		switch(state)
		{
		case State.CheckingForNewContent:
		{
			if(www == null)
			{
				Middleware.LogError("www is null");
				SetFailed(ErrorType.Error_Generic, "Download error.");
				return;
			}
			if(www.isDone)
			{
				if(www.error == null)
				{
					state = State.UpdatingLocalContent;

					// parse the received string into a list of objects
					string str = www.text;
					if(str == null || str.Length == 0)
					{
						Middleware.LogWarning("www.text is empty");
						SetFailed(ErrorType.Error_Generic, "Returned data is invalid.");
						return;
					}

					// The manifest must be a JSON array; a literal null becomes an empty array.
					files = JsonMapper.ToObject<RemoteFile[]>(str);
					state = State.UpdatingLocalContent;
					if(files == null) files = new RemoteFile[0];

					currentFileIndex = -1;
				}
				else
				{
					SetFailed(ErrorType.Error_CantConnectToServer, "Cannot connect to server.");
				}
			}
			break;
		}
		case State.UpdatingLocalContent:
		{
			Update_DownloadFiles();
			break;
		}
		case State.Complete:
		case State.Failed:
		{
			break;
		}
		}
	}

	void Update_DownloadFiles()
	{
		// An empty manifest ends here in Failed with the "Invalid server url." message, not in
		// Complete.
		if(contentURL == null || contentURL.Length == 0 || files == null || files.Length == 0)
		{
			Middleware.LogError("Invalid serverURL");
			SetFailed(ErrorType.Error_Generic, "Invalid server url.");
			return;
		}

		if(fileWWW == null)
		{
			// A null fileWWW means the previous file is finished or skipped, so the index moves to
			// the next entry.
			currentFileIndex++;

			if(currentFileIndex >= files.Length)
			{
				/* that's the last one.. */
				Cleanup();
                UnityEngine.Resources.UnloadUnusedAssets();
				state = State.Complete;
				return;
			}

			currentFile = files[currentFileIndex];

			// already have this file?
			if(Content.GetLocalFileRevision(currentFile.path) == currentFile.revision)
			{
				// A file that is already up to date still uses one Update call, because the index
				// advances on the next call.
				return;
			}

			string url = contentURL + "/" + currentFile.path;
			fileWWW = new WWW(url);

            UnityEngine.Resources.UnloadUnusedAssets();
		}

		if(fileWWW.isDone)
		{
			if(fileWWW.error != null)
			{
				Middleware.LogWarning(fileWWW.error + " url=" + fileWWW.url);
				SetFailed(ErrorType.Error_CantConnectToServer, "Cannot connect to server");
				return;
			}

			if(currentFile.type == "png" || currentFile.type == "jpg")
			{
				if(fileWWW.texture == null)
				{
					Middleware.LogError("Failed downloading texture " + currentFile.path);
					SetFailed(ErrorType.Error_Generic, "Failed downloading file " + currentFile.path);
					return;
				}
				
				// save texture as PNG
				if(Content.SaveTexture(fileWWW.texture, currentFile.path, currentFile.revision) == false)
				{
					SetFailed(ErrorType.Error_NotEnoughLocalSpace, "Not enough free space on device");
					return;
				}
			}
			else if(currentFile.type == "txt")
			{
				/* store text data */
				if(fileWWW.text == null)
				{
					Middleware.LogError("Failed downloading text asset " + currentFile.path);
					SetFailed(ErrorType.Error_Generic, "Failed downloading file " + currentFile.path);
					return;
				}
				
				if(Content.SaveText(fileWWW.text, currentFile.path, currentFile.revision) == false)
				{
					SetFailed(ErrorType.Error_NotEnoughLocalSpace, "Not enough free space on device");
					return;
				}
			}
			else
			{
				// An unknown type is logged and skipped rather than failing, so the loader moves
				// on to the next file.
				Middleware.LogError("Unhandled file type: " + currentFile.type);
			}

			fileWWW = null;
		}
	}
	
	public float GetProgress()
	{
		if(state == State.Complete)
		{
			return 1.0f;
		}
		
		if(files == null || currentFileIndex == -1)
		{
			return 0.0f;
		}

		if(files.Length == 0)
		{
			return 1.0f;
		}

		// currentFileIndex counts the files already finished: with 4 files and index 2, progress
		// is 0.5 while the third file downloads.
		float finishedCount = currentFileIndex;
		return finishedCount/files.Length;
	}
}

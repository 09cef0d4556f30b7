using UnityEngine;

/// <summary>
/// Reads android.os.Build.MODEL, the device model, once. Off Android, or when Java gives nothing
/// back, the model is an empty string.
/// </summary>
public class BuildAndroid
{
	private static string model;
	
	public static string MODEL
	{
		get
		{
			if (model == null)
			{
				if (Application.platform == RuntimePlatform.Android)
				{
					using (AndroidJavaClass build = new AndroidJavaClass("android.os.Build"))
					{
						model = build.GetStatic<string>("MODEL");
					}
				}
				
				if (model == null)
				{
					model = string.Empty;
				}
			}
			return model;
		}
	}
}

/*
 * Stand-in for Prime31's Etcetera Android plugin (the device photo album): the album chooser
 * waits for the user to pick an image, which the device command `album PATH` does, and answers
 * with the image file's path. Images are read from files into textures.
 */
using System;
using UnityEngine;

namespace Prime31
{
	public static class EtceteraAndroidManager
	{
		public static event Action<string> albumChooserSucceededEvent;
		public static event Action<string> photoChooserSucceededEvent;

		internal static void AlbumChooserSucceeded(string path)
		{
			if (albumChooserSucceededEvent != null) albumChooserSucceededEvent(path);
		}
	}

	public static class EtceteraAndroid
	{
		internal static bool choosing;

		/// <summary>Opens the album chooser; the picked image is saved under the given name by the real plugin.</summary>
		public static void promptForPictureFromAlbum(string name)
		{
			choosing = true;
			Debug.Log("[album] choose a picture (device command: album PATH)");
		}

		public static Texture2D textureFromFileAtPath(string filePath)
		{
			Texture2D texture = new Texture2D(1, 1);
			texture.name = filePath;
			texture.LoadImage(System.IO.File.ReadAllBytes(filePath));
			return texture;
		}

		/// <summary>The user picks an image in the open chooser.</summary>
		public static void Pick(string path)
		{
			if (!choosing)
			{
				Debug.Log("[album] no chooser is open");
				return;
			}
			if (!System.IO.File.Exists(path))
			{
				Debug.Log("[album] no image at " + path);
				return;
			}
			choosing = false;
			EtceteraAndroidManager.AlbumChooserSucceeded(path);
		}
	}
}

// Stand-in for the Unity engine (UnityEngine): assets (Material, Texture, Texture2D, Sprite, TextAsset) and Resources.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color> { { "_Color", Color.white } };

		public Texture mainTexture { get; set; }

		public Material() { }

		public Material(Material source)
		{
			name = source.name + " (Instance)";
			mainTexture = source.mainTexture;
			colors = new Dictionary<string, Color>(source.colors);
		}

		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }

		public Color GetColor(string propertyName)
		{
			Color c;
			return colors.TryGetValue(propertyName, out c) ? c : default(Color);
		}
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes the size from PNG or JPEG data; anything else gives 8x8, as Unity's error image.</summary>
		public bool LoadImage(byte[] data)
		{
			// Only the size is read and no pixels are decoded; it returns true even for data that
			// is neither PNG nor JPEG, where Unity's LoadImage returns false.
			int w, h;
			if (!PngSize(data, out w, out h) && !JpegSize(data, out w, out h)) { w = 8; h = 8; }
			width = w;
			height = h;
			return true;
		}

		static int Big(byte[] d, int i, int n)
		{
			int v = 0;
			for (int k = 0; k < n; k++) v = (v << 8) | d[i + k];
			return v;
		}

		static bool PngSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24 || d[0] != 0x89 || d[1] != 'P' || d[2] != 'N' || d[3] != 'G') return false;
			w = Big(d, 16, 4);
			h = Big(d, 20, 4);
			return w > 0 && h > 0;
		}

		static bool JpegSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 3 < d.Length)
			{
				if (d[i] != 0xFF) return false;
				byte marker = d[i + 1];
				if (marker == 0xFF) { i++; continue; }
				if (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD9)) { i += 2; continue; }
				int length = Big(d, i + 2, 2);
				bool frame = marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC;
				if (frame && i + 8 < d.Length)
				{
					h = Big(d, i + 5, 2);
					w = Big(d, i + 7, 2);
					return w > 0 && h > 0;
				}
				i += 2 + length;
			}
			return false;
		}
	}

	public class Sprite : Object
	{
	}

	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }

		public string text { get; private set; }
	}

	public static class Resources
	{
		/// <summary>A TextAsset from AppContext.BaseDirectory/Resources/path(.txt|.json); null otherwise.</summary>
		public static T Load<T>(string path) where T : Object
		{
			// Only TextAssets from .txt or .json files are found, whereas Unity loads any asset
			// type kept under a Resources folder.
			if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
			foreach (string ext in new[] { ".txt", ".json" })
			{
				string file = Path.Combine(System.AppContext.BaseDirectory, "Resources", path + ext);
				if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } as T;
			}
			return null;
		}
	}
}

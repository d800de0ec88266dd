// A plain stand-in of the Unity engine's types that the project uses (Unity itself is not rebuilt):
// objects that hold their values, with Unity's enum numbers and its == for destroyed objects.
using System;
using System.IO;

namespace UnityEngine
{
	public class Object
	{
		private bool destroyed;

		public string name { get; set; }

		/// <summary>
		/// Marks obj destroyed at once (Unity waits for the end of the frame).
		/// </summary>
		public static void Destroy(Object obj)
		{
			obj.destroyed = true;
		}

		/// <summary>
		/// As in Unity, a destroyed object equals null.
		/// </summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public override bool Equals(object other)
		{
			return this == other as Object;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			return name + " (" + GetType().FullName + ")";
		}
	}

	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

	public enum SpriteTileMode { Continuous = 0, Adaptive = 1 }

	public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }

	public enum SpriteSortPoint { Center = 0, Pivot = 1 }

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public override string ToString()
		{
			return "(x:" + x + ", y:" + y + ", width:" + width + ", height:" + height + ")";
		}
	}

	public class Renderer : Object
	{
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size { get; set; }
		public float adaptiveModeThreshold { get; set; }
		public SpriteTileMode tileMode { get; set; }
		public Color color { get; set; }
		public SpriteMaskInteraction maskInteraction { get; set; }
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteSortPoint spriteSortPoint { get; set; }
	}

	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// Takes the size from a PNG's header; no pixels are decoded. False for data that is not
		/// a PNG.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
			if (data == null || data.Length < 24 || !data.AsSpan(0, 8).SequenceEqual(signature))
			{
				return false;
			}

			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect };
		}

		public override string ToString()
		{
			return base.ToString() + " " + rect;
		}
	}

	public static class Graphics
	{
		/// <summary>
		/// A renderer's GPU copy between textures: the stand-in has no pixels, so it copies nothing.
		/// </summary>
		public static void CopyTexture(Texture2D src, int srcElement, int srcMip, int srcX, int srcY, int srcWidth, int srcHeight, Texture2D dst, int dstElement, int dstMip, int dstX, int dstY)
		{
		}
	}

	public static class Resources
	{
		/// <summary>
		/// Resources/path.png in the program's folder, null when there is none.
		/// </summary>
		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
			if (!File.Exists(file))
			{
				return null;
			}

			var texture = new Texture2D(0, 0) { name = path };
			return texture.LoadImage(File.ReadAllBytes(file)) ? texture as T : null;
		}
	}

	public class AsyncOperation
	{
		/// <summary>
		/// Every operation of the stand-in is done when it is handed out, so a handler runs at
		/// once, as Unity runs one added after completion.
		/// </summary>
		public event Action<AsyncOperation> completed
		{
			add { value(this); }
			remove { }
		}
	}
}

namespace UnityEngine.UI
{
	public class Image : Object
	{
		public Sprite sprite { get; set; }
	}
}

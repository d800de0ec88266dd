using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// A runtime atlas keyed by image address. Pictures, downloaded or loaded from Resources, are
/// packed into the equal square cells of one texture, and each gets a sprite named after its key.
/// </summary>
public class SuperAtlas
{
	/// <summary>
	/// The two addresses pictures are requested from: url_1 + assetName first, url_2 + assetName
	/// when that gives no picture that can be packed.
	/// </summary>
	public static string url_1;
	public static string url_2;

	public string name;

	private int maxPicCount;
	private int width;
	private int columns;
	private int cellSize;
	private Texture2D texture;
	// The key packed in each cell, null where the cell is free.
	private string[] cells;
	private Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

	private SuperAtlas(string name, int maxPicCount, int width)
	{
		this.name = name;
		this.maxPicCount = maxPicCount;
		this.width = width;
	}

	public static SuperAtlas CreateAtlas(string name, int maxPicCount, int width)
	{
		SuperAtlas atlas = new SuperAtlas(name, maxPicCount, width);
		atlas.Init();
		return atlas;
	}

	/// <summary>
	/// Makes the atlas texture and empties every cell. The grid has as many columns as rows,
	/// enough for maxPicCount cells.
	/// </summary>
	public void Init()
	{
		columns = (int)Math.Ceiling(Math.Sqrt(maxPicCount));
		cellSize = width / columns;
		cells = new string[maxPicCount];
		sprites.Clear();
		texture = new Texture2D(width, width) { name = name };
	}

	public Sprite GetSprite(string key)
	{
		Sprite sprite;
		return sprites.TryGetValue(key, out sprite) ? sprite : null;
	}

	/// <summary>
	/// Packs the Resources picture at notFindResUrl under that path. Null when there is none.
	/// </summary>
	public Sprite AddTextureToPack(string notFindResUrl)
	{
		Texture2D pic = Resources.Load<Texture2D>(notFindResUrl);
		return pic == null ? null : Pack(notFindResUrl, pic);
	}

	/// <summary>
	/// A key already packed keeps its sprite; else the first free cell takes the picture. Null
	/// when the picture is larger than a cell or no cell is free.
	/// </summary>
	private Sprite Pack(string key, Texture2D pic)
	{
		Sprite sprite = GetSprite(key);
		int cell = Array.IndexOf(cells, null);
		if (sprite != null || cell < 0 || pic.width > cellSize || pic.height > cellSize)
		{
			return sprite;
		}

		int x = cell % columns * cellSize;
		int y = cell / columns * cellSize;
		Graphics.CopyTexture(pic, 0, 0, 0, 0, pic.width, pic.height, texture, 0, 0, x, y);
		sprite = Sprite.Create(texture, new Rect(x, y, pic.width, pic.height), new Vector2(0.5f, 0.5f));
		sprite.name = key;
		cells[cell] = key;
		sprites[key] = sprite;
		return sprite;
	}

	/// <summary>
	/// Takes the picture out: its sprite is destroyed and its cell is free again.
	/// </summary>
	public void DestroySingle(string url)
	{
		Sprite sprite = GetSprite(url);
		if (sprite != null)
		{
			UnityEngine.Object.Destroy(sprite);
			sprites.Remove(url);
			cells[Array.IndexOf(cells, url)] = null;
		}
	}

	/// <summary>
	/// Destroys every sprite and the texture. Init makes the atlas usable again.
	/// </summary>
	public void Destroy()
	{
		foreach (Sprite sprite in sprites.Values)
		{
			UnityEngine.Object.Destroy(sprite);
		}

		sprites.Clear();
		UnityEngine.Object.Destroy(texture);
	}

	/// <summary>
	/// Uses the packed picture of assetName, else downloads and packs it. assetObj (an Image or a
	/// SpriteRenderer) then shows the sprite and callback is called with it. When no address gives
	/// a picture that can be packed, nothing is set and callback is not called.
	/// </summary>
	public void RequestPic(string assetName, UnityEngine.Object assetObj = null, LuaFunction callback = null)
	{
		Load(assetName, sprite =>
		{
			if (sprite != null)
			{
				Show(assetObj, sprite);
				callback?.Call(sprite);
			}
		});
	}

	public void FillSprite(UnityEngine.UI.Image image, string resUrl)
	{
		RequestPic(resUrl, image);
	}

	/// <summary>
	/// As RequestPic, but when the picture cannot be had the target shows the Resources picture at
	/// notFindResPath instead, and cbFromUrl is not called.
	/// </summary>
	public void FillSprite(UnityEngine.Object target, string resUrl, string notFindResPath, LuaFunction cbFromUrl)
	{
		Load(resUrl, sprite =>
		{
			if (sprite == null)
			{
				Show(target, AddTextureToPack(notFindResPath));
			}
			else
			{
				Show(target, sprite);
				cbFromUrl?.Call(sprite);
			}
		});
	}

	private static void Show(UnityEngine.Object target, Sprite sprite)
	{
		if (target is UnityEngine.UI.Image image)
		{
			image.sprite = sprite;
		}
		else if (target is SpriteRenderer renderer)
		{
			renderer.sprite = sprite;
		}
	}

	// Hands done the sprite of assetName: the packed one, else the first that url_1 and then
	// url_2 give and that can be packed, else null.
	private void Load(string assetName, Action<Sprite> done)
	{
		Sprite sprite = GetSprite(assetName);
		if (sprite != null)
		{
			done(sprite);
		}
		else
		{
			Download(assetName, new[] { url_1, url_2 }, 0, done);
		}
	}

	private void Download(string assetName, string[] urls, int next, Action<Sprite> done)
	{
		if (next == urls.Length)
		{
			done(null);
			return;
		}

		UnityWebRequest request = UnityWebRequest.Get(urls[next] + assetName);
		request.SendWebRequest().completed += operation =>
		{
			Texture2D pic = new Texture2D(0, 0);
			Sprite sprite = request.error == null && pic.LoadImage(request.downloadHandler.data) ? Pack(assetName, pic) : null;
			if (sprite != null)
			{
				done(sprite);
			}
			else
			{
				Download(assetName, urls, next + 1, done);
			}
		};
	}
}

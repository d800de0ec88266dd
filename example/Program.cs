using System;
using KeraLua;
using LuaInterface;

/// <summary>
/// The host's part: a Lua state with both bindings registered and one UI Image as the global
/// image, running the Lua file named on the command line.
/// </summary>
public static class Program
{
	public static Lua NewState(UnityEngine.UI.Image image)
	{
		var lua = new Lua();
		SpriteRendererWrap.Register(lua.Handle);
		SuperAtlasWrap.Register(lua.Handle);
		LuaScriptMgr.Push(lua.Handle, image);
		lua.SetGlobal("image");
		return lua;
	}

	public static int Main(string[] args)
	{
		var image = new UnityEngine.UI.Image { name = "image" };
		using (Lua lua = NewState(image))
		{
			if (lua.DoFile(args[0]))
			{
				Console.WriteLine("Lua error: " + lua.ToString(-1));
				return 1;
			}
		}

		Console.WriteLine("image shows: " + (image.sprite == null ? "nothing" : image.sprite.ToString()));
		return 0;
	}
}

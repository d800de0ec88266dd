/*
 * Binds the SuperAtlas class to Lua as the "SuperAtlas" library. Lua cannot construct it with New;
 * instances come from the static CreateAtlas factory, and the instance methods below act on them.
 * Each instance wrapper reads self from slot 1 through GetNetObjectSelf and the arguments from the
 * following slots, then forwards the call. FillSprite and RequestPic choose an overload by
 * argument count and, for FillSprite, by the argument types. url_1 and url_2 are static fields,
 * while name belongs to each instance.
 */
using System;
using LuaInterface;

public class SuperAtlasWrap
{
	/// <summary>
	/// Cached Type returned to Lua by GetClassType.
	/// </summary>
	private static Type classType = typeof(SuperAtlas);

	/// <summary>
	/// Binds the ten methods and three fields listed here; it must run before Lua code uses
	/// SuperAtlas.
	/// </summary>
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("CreateAtlas", CreateAtlas),
			new LuaMethod("Init", Init),
			new LuaMethod("GetSprite", GetSprite),
			new LuaMethod("AddTextureToPack", AddTextureToPack),
			new LuaMethod("DestroySingle", DestroySingle),
			new LuaMethod("Destroy", Destroy),
			new LuaMethod("FillSprite", FillSprite),
			new LuaMethod("RequestPic", RequestPic),
			new LuaMethod("New", _CreateSuperAtlas),
			new LuaMethod("GetClassType", GetClassType),
		};

		LuaField[] fields = new LuaField[]
		{
			new LuaField("url_1", get_url_1, set_url_1),
			new LuaField("url_2", get_url_2, set_url_2),
			new LuaField("name", get_name, set_name),
		};

		// object is given as the parent type, so no inherited members are linked.
		LuaScriptMgr.RegisterLib(L, "SuperAtlas", typeof(SuperAtlas), regs, fields, typeof(object));
	}

	/// <summary>
	/// Always raises an error; create atlases through CreateAtlas.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSuperAtlas(IntPtr L)
	{
		LuaDLL.luaL_error(L, "SuperAtlas class does not have a constructor function");
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// url_1 and url_2 are static, so their getters and setters ignore slot 1 and work without an
	/// instance.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_url_1(IntPtr L)
	{
		LuaScriptMgr.Push(L, SuperAtlas.url_1);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_url_2(IntPtr L)
	{
		LuaScriptMgr.Push(L, SuperAtlas.url_2);
		return 1;
	}

	/// <summary>
	/// name is an instance field, so this getter needs a resolved object in slot 1 and uses the
	/// same two-way error as the other wrappers.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_name(IntPtr L)
	{
		var self = (SuperAtlas)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name name");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index name on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.name);
		return 1;
	}

	/// <summary>
	/// The value is read from slot 3, following the setter stack layout.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_url_1(IntPtr L)
	{
		SuperAtlas.url_1 = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_url_2(IntPtr L)
	{
		SuperAtlas.url_2 = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_name(IntPtr L)
	{
		var self = (SuperAtlas)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name name");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index name on a nil value");
			}
		}

		self.name = LuaScriptMgr.GetString(L, 3);
		return 0;
	}

	/// <summary>
	/// Static factory that takes exactly three arguments, with no self. The numbers are truncated
	/// to int, so CreateAtlas("ui", 16.9, 1024) passes maxPicCount 16 and width 1024.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int CreateAtlas(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 3);
		string name = LuaScriptMgr.GetLuaString(L, 1);
		int maxPicCount = (int)LuaScriptMgr.GetNumber(L, 2);
		int width = (int)LuaScriptMgr.GetNumber(L, 3);
		LuaScriptMgr.PushObject(L, SuperAtlas.CreateAtlas(name, maxPicCount, width));
		return 1;
	}

	/// <summary>
	/// Slot 1 must resolve to a SuperAtlas instance, which GetNetObjectSelf checks under the name
	/// "SuperAtlas".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Init(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
		obj.Init();
		return 0;
	}

	/// <summary>
	/// Looks up a sprite by its string key and pushes the result.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetSprite(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
		string key = LuaScriptMgr.GetLuaString(L, 2);
		LuaScriptMgr.Push(L, obj.GetSprite(key));
		return 1;
	}

	/// <summary>
	/// Forwards one URL string and pushes the method's return value back to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int AddTextureToPack(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
		string notFindResUrl = LuaScriptMgr.GetLuaString(L, 2);
		LuaScriptMgr.Push(L, obj.AddTextureToPack(notFindResUrl));
		return 1;
	}

	/// <summary>
	/// Takes self plus one URL, and the call returns nothing to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int DestroySingle(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 2);
		SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
		string url = LuaScriptMgr.GetLuaString(L, 2);
		obj.DestroySingle(url);
		return 0;
	}

	/// <summary>
	/// Takes only self; nothing is returned to Lua.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Destroy(IntPtr L)
	{
		LuaScriptMgr.CheckArgsCount(L, 1);
		SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
		obj.Destroy();
		return 0;
	}

	/// <summary>
	/// Picks an overload from the argument count, with self counted as argument 1.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int FillSprite(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		// With three arguments (self, image, url), slot 2 is converted by GetUnityObject and no
		// CheckTypes test runs.
		if (count == 3)
		{
			SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
			UnityEngine.UI.Image imageUI = (UnityEngine.UI.Image)LuaScriptMgr.GetUnityObject(L, 2, typeof(UnityEngine.UI.Image));
			string resUrl = LuaScriptMgr.GetLuaString(L, 3);
			obj.FillSprite(imageUI, resUrl);
			return 0;
		}
		else if (count == 5 && LuaScriptMgr.CheckTypes(L, 2, typeof(UnityEngine.UI.Image), typeof(string), typeof(string), typeof(LuaFunction)))
		{
			// The five-argument forms are tried in order: an Image in slot 2 matches here first,
			// and a SpriteRenderer falls through to the next branch.
			SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
			UnityEngine.UI.Image imageUI = (UnityEngine.UI.Image)LuaScriptMgr.GetLuaObject(L, 2);
			string resUrl = LuaScriptMgr.GetString(L, 3);
			string notFindResPath = LuaScriptMgr.GetString(L, 4);
			LuaFunction cbFromUrl = LuaScriptMgr.ToLuaFunction(L, 5);
			obj.FillSprite(imageUI, resUrl, notFindResPath, cbFromUrl);
			return 0;
		}
		else if (count == 5 && LuaScriptMgr.CheckTypes(L, 2, typeof(UnityEngine.SpriteRenderer), typeof(string), typeof(string), typeof(LuaFunction)))
		{
			// Same argument layout as the Image form, but it calls the SpriteRenderer overload.
			SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
			UnityEngine.SpriteRenderer imageSpriteRenderer = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 2);
			string resUrl = LuaScriptMgr.GetString(L, 3);
			string notFindResPath = LuaScriptMgr.GetString(L, 4);
			LuaFunction cbFromUrl = LuaScriptMgr.ToLuaFunction(L, 5);
			obj.FillSprite(imageSpriteRenderer, resUrl, notFindResPath, cbFromUrl);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: SuperAtlas.FillSprite");
			return 0;
		}
	}

	/// <summary>
	/// Overloads by count: 2 gives (self, name), 3 adds a Unity object, and 4 adds a Lua callback;
	/// any other count raises an error.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int RequestPic(IntPtr L)
	{
		int count = LuaDLL.lua_gettop(L);

		if (count == 2)
		{
			SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
			string assetName = LuaScriptMgr.GetLuaString(L, 2);
			obj.RequestPic(assetName);
			return 0;
		}
		else if (count == 3)
		{
			SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
			string assetName = LuaScriptMgr.GetLuaString(L, 2);
			UnityEngine.Object assetObj = LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Object));
			obj.RequestPic(assetName, assetObj);
			return 0;
		}
		else if (count == 4)
		{
			SuperAtlas obj = (SuperAtlas)LuaScriptMgr.GetNetObjectSelf(L, 1, "SuperAtlas");
			string assetName = LuaScriptMgr.GetLuaString(L, 2);
			UnityEngine.Object assetObj = LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Object));
			// The callback is read with GetLuaFunction, while the FillSprite branches use
			// ToLuaFunction.
			LuaFunction callback = LuaScriptMgr.GetLuaFunction(L, 4);
			obj.RequestPic(assetName, assetObj, callback);
			return 0;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: SuperAtlas.RequestPic");
			return 0;
		}
	}
}

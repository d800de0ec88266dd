/*
 * Exposes UnityEngine.SpriteRenderer to Lua as the "SpriteRenderer" library: a constructor, a
 * class-type query, an equality metamethod and ten read/write properties. Register builds the
 * method and field tables and hands them to LuaScriptMgr.RegisterLib; after that Lua calls the
 * static callbacks below directly. Every property callback follows the same path: fetch the object
 * from stack slot 1, raise a Lua error if it is missing, then either push the property value or
 * read the new value from slot 3 and assign it. Each callback returns how many results it left on
 * the Lua stack.
 */
using System;
using LuaInterface;

public class SpriteRendererWrap
{
	/// <summary>
	/// Cached Type pushed by GetClassType, so Lua receives the same Type object on every call.
	/// </summary>
	private static Type classType = typeof(UnityEngine.SpriteRenderer);

	/// <summary>
	/// Must run against a live Lua state before any Lua script uses SpriteRenderer; it binds only
	/// the members listed here.
	/// </summary>
	public static void Register(IntPtr L)
	{
		LuaMethod[] regs = new LuaMethod[]
		{
			new LuaMethod("New", _CreateSpriteRenderer),
			new LuaMethod("GetClassType", GetClassType),
			new LuaMethod("__eq", Lua_Eq),
		};

		// Each entry binds one Lua key to its getter and setter; the string must match the
		// property name Lua code uses, e.g. obj.flipX reaches get_flipX and set_flipX.
		LuaField[] fields = new LuaField[]
		{
			new LuaField("sprite", get_sprite, set_sprite),
			new LuaField("drawMode", get_drawMode, set_drawMode),
			new LuaField("size", get_size, set_size),
			new LuaField("adaptiveModeThreshold", get_adaptiveModeThreshold, set_adaptiveModeThreshold),
			new LuaField("tileMode", get_tileMode, set_tileMode),
			new LuaField("color", get_color, set_color),
			new LuaField("maskInteraction", get_maskInteraction, set_maskInteraction),
			new LuaField("flipX", get_flipX, set_flipX),
			new LuaField("flipY", get_flipY, set_flipY),
			new LuaField("spriteSortPoint", get_spriteSortPoint, set_spriteSortPoint),
		};

		// Passes UnityEngine.Renderer to RegisterLib as the parent type of this library.
		LuaScriptMgr.RegisterLib(L, "SpriteRenderer", typeof(UnityEngine.SpriteRenderer), regs, fields, typeof(UnityEngine.Renderer));
	}

	/// <summary>
	/// Backs SpriteRenderer.New; only the zero-argument form is accepted, and any argument at all
	/// raises "invalid arguments".
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int _CreateSpriteRenderer(IntPtr L)
	{
		// lua_gettop gives the argument count, so New() passes this test and New(x) goes to the
		// error branch.
		if (LuaDLL.lua_gettop(L) == 0)
		{
			var obj = new UnityEngine.SpriteRenderer();
			LuaScriptMgr.Push(L, obj);
			return 1;
		}
		else
		{
			LuaDLL.luaL_error(L, "invalid arguments to method: SpriteRenderer.New");
			// luaL_error raises a Lua error; the return 0 only satisfies the C# signature.
			return 0;
		}
	}

	/// <summary>
	/// Pushes the cached System.Type so Lua can pass it to APIs that need the CLR type.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int GetClassType(IntPtr L)
	{
		LuaScriptMgr.Push(L, classType);
		return 1;
	}

	/// <summary>
	/// Getter pattern shared by all ten properties: slot 1 holds the indexed object, and its
	/// managed SpriteRenderer is looked up and cast; exactly one value is pushed.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_sprite(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		// A null lookup is reported in two ways: if slot 1 is a table, the member is treated as
		// unknown on that table; for nil or any other value, the message reads like Lua's own
		// indexing error.
		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name sprite");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index sprite on a nil value");
			}
		}

		// Reached only with a resolved self, since both branches above raise a Lua error.
		LuaScriptMgr.Push(L, self.sprite);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_drawMode(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name drawMode");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index drawMode on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.drawMode);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_size(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name size");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index size on a nil value");
			}
		}

		// size is a Vector2 and is pushed by value, so changing the Lua copy does not resize the
		// sprite; assign through set_size instead.
		LuaScriptMgr.Push(L, self.size);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_adaptiveModeThreshold(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name adaptiveModeThreshold");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index adaptiveModeThreshold on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.adaptiveModeThreshold);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_tileMode(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name tileMode");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index tileMode on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.tileMode);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_color(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name color");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index color on a nil value");
			}
		}

		// color is a Color struct pushed by value; changes reach the renderer only through
		// set_color.
		LuaScriptMgr.Push(L, self.color);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_maskInteraction(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name maskInteraction");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index maskInteraction on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.maskInteraction);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_flipX(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name flipX");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index flipX on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.flipX);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_flipY(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name flipY");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index flipY on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.flipY);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int get_spriteSortPoint(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name spriteSortPoint");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index spriteSortPoint on a nil value");
			}
		}

		LuaScriptMgr.Push(L, self.spriteSortPoint);
		return 1;
	}

	/// <summary>
	/// Setter pattern shared by all properties: slot 1 is the object, slot 2 is skipped, and the
	/// new value is read from slot 3; nothing is pushed, so 0 is returned.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_sprite(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name sprite");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index sprite on a nil value");
			}
		}

		// The slot-3 value is converted through GetUnityObject, which is asked for a Sprite type.
		self.sprite = (UnityEngine.Sprite)LuaScriptMgr.GetUnityObject(L, 3, typeof(UnityEngine.Sprite));
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_drawMode(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name drawMode");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index drawMode on a nil value");
			}
		}

		// The Lua number arrives as a double and is cast straight to the enum, so 1 becomes member
		// value 1 and 1.7 is truncated to 1; no check rejects numbers outside the enum.
		self.drawMode = (UnityEngine.SpriteDrawMode)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_size(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name size");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index size on a nil value");
			}
		}

		// Slot 3 is converted to a Vector2 by GetVector2, and the struct is then assigned as a
		// whole.
		self.size = LuaScriptMgr.GetVector2(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_adaptiveModeThreshold(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name adaptiveModeThreshold");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index adaptiveModeThreshold on a nil value");
			}
		}

		// Narrowed from double to float, so values with more precision than a float lose digits.
		self.adaptiveModeThreshold = (float)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_tileMode(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name tileMode");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index tileMode on a nil value");
			}
		}

		self.tileMode = (UnityEngine.SpriteTileMode)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_color(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name color");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index color on a nil value");
			}
		}

		// Slot 3 is converted to a Color by GetColor before assignment.
		self.color = LuaScriptMgr.GetColor(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_maskInteraction(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name maskInteraction");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index maskInteraction on a nil value");
			}
		}

		self.maskInteraction = (UnityEngine.SpriteMaskInteraction)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_flipX(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name flipX");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index flipX on a nil value");
			}
		}

		// Slot 3 is read by GetBoolean.
		self.flipX = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_flipY(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name flipY");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index flipY on a nil value");
			}
		}

		self.flipY = LuaScriptMgr.GetBoolean(L, 3);
		return 0;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int set_spriteSortPoint(IntPtr L)
	{
		var self = (UnityEngine.SpriteRenderer)LuaScriptMgr.GetLuaObject(L, 1);

		if (self == null)
		{
			if (LuaDLL.lua_type(L, 1) == LuaTypes.LUA_TTABLE)
			{
				LuaDLL.luaL_error(L, "unknown member name spriteSortPoint");
			}
			else
			{
				LuaDLL.luaL_error(L, "attempt to index spriteSortPoint on a nil value");
			}
		}

		// Same double-to-enum truncation as set_drawMode.
		self.spriteSortPoint = (UnityEngine.SpriteSortPoint)LuaScriptMgr.GetNumber(L, 3);
		return 0;
	}

	/// <summary>
	/// The __eq metamethod; it compares two wrapped objects with UnityEngine.Object equality
	/// instead of Lua reference identity.
	/// </summary>
	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	private static int Lua_Eq(IntPtr L)
	{
		// Requires exactly two operands on the stack.
		LuaScriptMgr.CheckArgsCount(L, 2);
		// The as cast turns any value that is not a UnityEngine.Object into null, and no error is
		// raised.
		UnityEngine.Object obj1 = LuaScriptMgr.GetLuaObject(L, 1) as UnityEngine.Object;
		UnityEngine.Object obj2 = LuaScriptMgr.GetLuaObject(L, 2) as UnityEngine.Object;
		// Uses UnityEngine.Object's overloaded ==, so two references to the same native object
		// compare equal.
		LuaScriptMgr.Push(L, obj1 == obj2);
		return 1;
	}
}

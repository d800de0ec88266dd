// Part of the replacement of the Lua binding runtime (see LuaDLL.cs), handing the Lua work to KeraLua.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using KeraLua;

namespace LuaInterface
{
	/// <summary>
	/// Registers C# types as Lua libraries and moves values between C# and the Lua stack. An object
	/// goes to Lua as a userdata holding a GCHandle, with the metatable of its type's library. All
	/// state is kept in the Lua state itself.
	/// </summary>
	public static class LuaScriptMgr
	{
		// The Lua side of every library. Callbacks are wrapped so that an error they hand back as
		// (failed, message) is raised in Lua once they have returned. __index and __newindex find
		// methods and fields on the type's library, then on its base type's.
		private const string Runtime = @"
local failed, classes, bases = {}, {}, {}
local function check(...)
	if rawequal((...), failed) then error(select(2, ...), 0) end
	return ...
end
local function wrap(f) return function(...) return check(f(...)) end end
local function find(tname, key)
	while classes[tname] do
		local member = classes[tname][key]
		if member ~= nil then return member end
		tname = bases[tname]
	end
end
return failed, function(name, tname, bname, mt, methods, getters, setters)
	local class = {}
	classes[tname], bases[tname] = class, bname
	for key, f in pairs(methods) do
		if key:sub(1, 2) == '__' then mt[key] = wrap(f) else class[key] = wrap(f) end
	end
	for key, get in pairs(getters) do class[key] = { wrap(get), wrap(setters[key]) } end
	function mt.__index(self, key)
		local member = find(tname, key)
		if type(member) == 'table' then return member[1](self, key) end
		return member
	end
	function mt.__newindex(self, key, value)
		local member = find(tname, key)
		if type(member) == 'table' then member[2](self, key, value)
		elseif type(self) == 'table' then rawset(self, key, value)
		else error('unknown member name ' .. tostring(key), 2) end
	end
	_G[name] = setmetatable({}, { __index = mt.__index, __newindex = mt.__newindex })
end";

		// Keeps every callback's entry alive as long as Lua may call it.
		private static ConcurrentDictionary<LuaCSFunction, KeraLua.LuaFunction> entries = new ConcurrentDictionary<LuaCSFunction, KeraLua.LuaFunction>();

		/// <summary>
		/// A global table libName: methods are called as Lib.Name(...) and on instances as
		/// obj:Name(...), entries named __... are metamethods of the instances, and fields are read
		/// and written on both. An unknown key falls through to baseType's library.
		/// </summary>
		public static void RegisterLib(IntPtr L, string libName, Type type, LuaMethod[] regs, LuaField[] fields, Type baseType)
		{
			var lua = Lua.FromIntPtr(L);
			if (lua.GetField(LuaRegistry.Index, "LuaInterface.register") == LuaType.Nil)
			{
				lua.Pop(1);
				lua.LoadString(Runtime, "LuaInterface");
				lua.PCall(0, 2, 0);
				lua.SetField((int)LuaRegistry.Index, "LuaInterface.register");
				lua.SetField((int)LuaRegistry.Index, "LuaInterface.failed");
				lua.GetField(LuaRegistry.Index, "LuaInterface.register");
			}

			lua.PushString(libName);
			lua.PushString(type.FullName);
			lua.PushString(baseType.FullName);
			NewClass(lua, type);
			PushFunctions(lua, regs.Select(m => (m.name, m.func)));
			PushFunctions(lua, fields.Select(f => (f.name, f.getter)));
			PushFunctions(lua, fields.Select(f => (f.name, f.setter)));
			lua.PCall(7, 0, 0);
		}

		private static void PushFunctions(Lua lua, IEnumerable<(string, LuaCSFunction)> functions)
		{
			lua.NewTable();
			foreach (var (name, func) in functions)
			{
				lua.PushCFunction(Entry(func));
				lua.SetField(-2, name);
			}
		}

		// Every callback is entered here. An exception, from luaL_error or any other, is handed
		// back to the Lua wrapper as (failed, message), and raised there.
		private static KeraLua.LuaFunction Entry(LuaCSFunction func)
		{
			return entries.GetOrAdd(func, _ => L =>
			{
				try
				{
					return func(L);
				}
				catch (Exception e)
				{
					var lua = Lua.FromIntPtr(L);
					lua.GetField(LuaRegistry.Index, "LuaInterface.failed");
					lua.PushString(e.Message);
					return 2;
				}
			});
		}

		// Pushes the metatable of type's objects, made on first use with what every object needs.
		private static void NewClass(Lua lua, Type type)
		{
			if (lua.NewMetaTable(type.FullName))
			{
				lua.PushCFunction(Entry(Collect));
				lua.SetField(-2, "__gc");
				lua.PushCFunction(Entry(ObjectToString));
				lua.SetField(-2, "__tostring");
				lua.PushBoolean(true);
				lua.SetField(-2, "__object");
			}
		}

		private static GCHandle Handle(IntPtr L, int index)
		{
			return GCHandle.FromIntPtr(Marshal.ReadIntPtr(Lua.FromIntPtr(L).ToUserData(index)));
		}

		private static int Collect(IntPtr L)
		{
			Handle(L, 1).Free();
			return 0;
		}

		private static int ObjectToString(IntPtr L)
		{
			Lua.FromIntPtr(L).PushString(Handle(L, 1).Target.ToString());
			return 1;
		}

		/// <summary>
		/// Pushes o as a userdata bound to the library of its type or of its nearest registered
		/// base type.
		/// </summary>
		public static void PushObject(IntPtr L, object o)
		{
			var lua = Lua.FromIntPtr(L);
			Marshal.WriteIntPtr(lua.NewUserData(IntPtr.Size), GCHandle.ToIntPtr(GCHandle.Alloc(o)));
			Type type = o.GetType();
			while (type != typeof(object) && lua.GetMetaTable(type.FullName) == LuaType.Nil)
			{
				lua.Pop(1);
				type = type.BaseType;
			}

			if (type == typeof(object))
			{
				NewClass(lua, type);
			}

			lua.SetMetaTable(-2);
		}

		/// <summary>
		/// Pushes nil for null and for a destroyed UnityEngine.Object; strings, booleans and numbers
		/// (enums as their number); Vector2 and Color as tables; any other object as a userdata.
		/// </summary>
		public static void Push(IntPtr L, object o)
		{
			var lua = Lua.FromIntPtr(L);
			switch (o)
			{
				case null:
				case UnityEngine.Object unityObject when unityObject == null:
					lua.PushNil();
					break;
				case string s:
					lua.PushString(s);
					break;
				case bool b:
					lua.PushBoolean(b);
					break;
				case Enum e:
					lua.PushInteger(Convert.ToInt64(e));
					break;
				case IConvertible number:
					lua.PushNumber(number.ToDouble(null));
					break;
				case UnityEngine.Vector2 v:
					PushFields(lua, ("x", v.x), ("y", v.y));
					break;
				case UnityEngine.Color c:
					PushFields(lua, ("r", c.r), ("g", c.g), ("b", c.b), ("a", c.a));
					break;
				default:
					PushObject(L, o);
					break;
			}
		}

		private static void PushFields(Lua lua, params (string, float)[] fields)
		{
			lua.NewTable();
			foreach (var (key, value) in fields)
			{
				lua.PushNumber(value);
				lua.SetField(-2, key);
			}
		}

		// Reads the numbers under keys from the table at index, without metamethods.
		private static float[] GetFields(IntPtr L, int index, params string[] keys)
		{
			var lua = Lua.FromIntPtr(L);
			if (lua.Type(index) != LuaType.Table)
			{
				LuaDLL.luaL_error(L, "bad argument #" + index + ": table {" + string.Join(", ", keys) + "} expected");
			}

			return keys.Select(key =>
			{
				lua.PushString(key);
				lua.RawGet(index);
				float value = (float)lua.ToNumber(-1);
				lua.Pop(1);
				return value;
			}).ToArray();
		}

		public static UnityEngine.Vector2 GetVector2(IntPtr L, int index)
		{
			float[] v = GetFields(L, index, "x", "y");
			return new UnityEngine.Vector2(v[0], v[1]);
		}

		public static UnityEngine.Color GetColor(IntPtr L, int index)
		{
			float[] c = GetFields(L, index, "r", "g", "b", "a");
			return new UnityEngine.Color(c[0], c[1], c[2], c[3]);
		}

		/// <summary>
		/// The object of the userdata at index, else null.
		/// </summary>
		public static object GetLuaObject(IntPtr L, int index)
		{
			var lua = Lua.FromIntPtr(L);
			if (lua.Type(index) != LuaType.UserData || lua.GetMetaField(index, "__object") == LuaType.Nil)
			{
				return null;
			}

			lua.Pop(1);
			return Handle(L, index).Target;
		}

		public static object GetNetObjectSelf(IntPtr L, int index, string typeName)
		{
			object o = GetLuaObject(L, index);
			if (o == null)
			{
				LuaDLL.luaL_error(L, "no " + typeName + " object to call the method on: call it with ':'");
			}

			return o;
		}

		public static string GetString(IntPtr L, int index)
		{
			return Lua.FromIntPtr(L).ToString(index, false);
		}

		public static string GetLuaString(IntPtr L, int index)
		{
			return GetString(L, index);
		}

		public static double GetNumber(IntPtr L, int index)
		{
			return Lua.FromIntPtr(L).ToNumber(index);
		}

		public static bool GetBoolean(IntPtr L, int index)
		{
			return Lua.FromIntPtr(L).ToBoolean(index);
		}

		/// <summary>
		/// Null for nil, the object when it is of that type, else a Lua error.
		/// </summary>
		public static UnityEngine.Object GetUnityObject(IntPtr L, int index, Type type)
		{
			if (LuaDLL.lua_type(L, index) == LuaTypes.LUA_TNIL)
			{
				return null;
			}

			object o = GetLuaObject(L, index);
			if (!type.IsInstanceOfType(o))
			{
				LuaDLL.luaL_error(L, "bad argument #" + index + ": " + type.FullName + " expected");
			}

			return (UnityEngine.Object)o;
		}

		public static LuaFunction ToLuaFunction(IntPtr L, int index)
		{
			return LuaDLL.lua_type(L, index) == LuaTypes.LUA_TFUNCTION ? new LuaFunction(L, index) : null;
		}

		/// <summary>
		/// Null for nil, the function, else a Lua error.
		/// </summary>
		public static LuaFunction GetLuaFunction(IntPtr L, int index)
		{
			LuaTypes type = LuaDLL.lua_type(L, index);
			if (type != LuaTypes.LUA_TNIL && type != LuaTypes.LUA_TFUNCTION)
			{
				LuaDLL.luaL_error(L, "bad argument #" + index + ": function expected");
			}

			return ToLuaFunction(L, index);
		}

		public static void CheckArgsCount(IntPtr L, int count)
		{
			int top = LuaDLL.lua_gettop(L);
			if (top != count)
			{
				LuaDLL.luaL_error(L, count + " arguments expected, got " + top);
			}
		}

		/// <summary>
		/// Whether each value from begin on fits its type: a string, a function for LuaFunction, a
		/// userdata whose object is of the type; nil fits any.
		/// </summary>
		public static bool CheckTypes(IntPtr L, int begin, params Type[] types)
		{
			for (int i = 0; i < types.Length; i++)
			{
				LuaTypes luaType = LuaDLL.lua_type(L, begin + i);
				bool fits = luaType == LuaTypes.LUA_TNIL
					|| (types[i] == typeof(string) ? luaType == LuaTypes.LUA_TSTRING
					: types[i] == typeof(LuaFunction) ? luaType == LuaTypes.LUA_TFUNCTION
					: types[i].IsInstanceOfType(GetLuaObject(L, begin + i)));
				if (!fits)
				{
					return false;
				}
			}

			return true;
		}
	}
}

// A small replacement of the Lua binding runtime that the wraps are written against: our own code,
// written from what the wraps call, handing the Lua work to KeraLua (Lua 5.4).
using System;
using KeraLua;

namespace LuaInterface
{
	/// <summary>
	/// A C# function that Lua calls: it takes the Lua state and returns how many values it left on
	/// the stack.
	/// </summary>
	public delegate int LuaCSFunction(IntPtr L);

	/// <summary>
	/// Marks a function handed to Lua, as native callbacks are marked for AOT builds.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}

	public class LuaMethod
	{
		public string name;
		public LuaCSFunction func;

		public LuaMethod(string name, LuaCSFunction func)
		{
			this.name = name;
			this.func = func;
		}
	}

	public class LuaField
	{
		public string name;
		public LuaCSFunction getter;
		public LuaCSFunction setter;

		public LuaField(string name, LuaCSFunction getter, LuaCSFunction setter)
		{
			this.name = name;
			this.getter = getter;
			this.setter = setter;
		}
	}

	/// <summary>
	/// Lua's type numbers.
	/// </summary>
	public enum LuaTypes
	{
		LUA_TNONE = -1,
		LUA_TNIL = 0,
		LUA_TBOOLEAN = 1,
		LUA_TLIGHTUSERDATA = 2,
		LUA_TNUMBER = 3,
		LUA_TSTRING = 4,
		LUA_TTABLE = 5,
		LUA_TFUNCTION = 6,
		LUA_TUSERDATA = 7,
		LUA_TTHREAD = 8,
	}

	/// <summary>
	/// A Lua error met in C#: thrown by luaL_error and by a Lua function called from C#.
	/// </summary>
	public class LuaException : Exception
	{
		public LuaException(string message) : base(message)
		{
		}
	}

	public static class LuaDLL
	{
		public static int lua_gettop(IntPtr L)
		{
			return Lua.FromIntPtr(L).GetTop();
		}

		public static LuaTypes lua_type(IntPtr L, int index)
		{
			return (LuaTypes)Lua.FromIntPtr(L).Type(index);
		}

		/// <summary>
		/// Does not return: it ends the callback, and the script gets a Lua error with this message
		/// once the callback is out of C# (a Lua error must not unwind managed frames).
		/// </summary>
		public static int luaL_error(IntPtr L, string message)
		{
			throw new LuaException(message);
		}
	}

	/// <summary>
	/// A Lua function kept in the registry, for C# to call later.
	/// </summary>
	public class LuaFunction
	{
		private IntPtr L;
		private int reference;

		public LuaFunction(IntPtr L, int index)
		{
			var lua = Lua.FromIntPtr(L);
			lua.PushCopy(index);
			reference = lua.Ref(LuaRegistry.Index);
			this.L = L;
		}

		/// <summary>
		/// Calls the function with args; a Lua error in it is thrown as a LuaException.
		/// </summary>
		public void Call(params object[] args)
		{
			var lua = Lua.FromIntPtr(L);
			lua.RawGetInteger(LuaRegistry.Index, reference);
			foreach (object arg in args)
			{
				LuaScriptMgr.Push(L, arg);
			}

			if (lua.PCall(args.Length, 0, 0) != LuaStatus.OK)
			{
				string message = lua.ToString(-1, false);
				lua.Pop(1);
				throw new LuaException(message);
			}
		}
	}
}

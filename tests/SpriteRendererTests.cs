/*
 * Checks the SpriteRenderer binding from Lua. Each test runs a script on a state built by
 * Program.NewState and compares the string the script returns. Two tests also reach into the state
 * from C#, one to destroy a bound renderer and one to push the same renderer twice.
 */
using KeraLua;
using LuaInterface;
using Xunit;
using static Script;

public class SpriteRendererTests
{
	[Fact]
	public void NewGivesARendererAndTakesNoArguments()
	{
		Assert.Equal("false invalid arguments to method: SpriteRenderer.New",
			Run("return tostring(SpriteRenderer.New().flipX) .. ' ' .. select(2, pcall(SpriteRenderer.New, 1))"));
	}

	[Fact]
	public void GetClassTypeGivesTheType()
	{
		Assert.Equal("UnityEngine.SpriteRenderer", Run("return tostring(SpriteRenderer.GetClassType())"));
	}

	[Fact]
	public void EveryPropertyReadsBackWhatWasSet()
	{
		// Enums come back as Lua integers, while Vector2 and Color come back as tables of floats,
		// so drawMode reads as 2 but size.y reads as 2.0. A one-cell atlas of width 64 has one
		// 64-pixel cell, so the 32 by 32 notfound picture packs at (0,0).
		Assert.Equal("notfound (UnityEngine.Sprite) (x:0, y:0, width:32, height:32) nil 2 1 2 1 1.5 2.0 0.25 1.0 0.5 0.0 1.0 true false", Run(@"
			local r, other = SpriteRenderer.New(), SpriteRenderer.New()
			other.sprite = SuperAtlas.CreateAtlas('a', 1, 64):AddTextureToPack('notfound')
			local had = tostring(other.sprite)
			other.sprite = nil
			other.drawMode, other.tileMode, other.maskInteraction, other.spriteSortPoint = 2, 1, 2, 1
			r.drawMode, r.tileMode, r.maskInteraction, r.spriteSortPoint = other.drawMode, other.tileMode, other.maskInteraction, other.spriteSortPoint
			r.size, r.adaptiveModeThreshold = { x = 1.5, y = 2 }, 0.25
			r.color = { r = 1, g = 0.5, b = 0, a = 1 }
			r.flipX, r.flipY = true, false
			return table.concat({ had, tostring(other.sprite), r.drawMode, r.tileMode, r.maskInteraction, r.spriteSortPoint,
				r.size.x, r.size.y, r.adaptiveModeThreshold, r.color.r, r.color.g, r.color.b, r.color.a, tostring(r.flipX), tostring(r.flipY) }, ' ')"));
	}

	[Fact]
	public void PropertiesWithoutARendererRaiseTheWrapsMessages()
	{
		Assert.Equal("unknown member name sprite|unknown member name flipX",
			Run("return select(2, pcall(function() return SpriteRenderer.sprite end)) .. '|' .. select(2, pcall(function() SpriteRenderer.flipX = true end))"));

		using (Lua lua = Program.NewState(new UnityEngine.UI.Image()))
		{
			lua.DoString("r = SpriteRenderer.New()");
			lua.GetGlobal("r");
			UnityEngine.Object.Destroy((UnityEngine.Object)LuaScriptMgr.GetLuaObject(lua.Handle, -1));
			lua.DoString("return select(2, pcall(function() return r.drawMode end)) .. '|' .. select(2, pcall(function() r.flipY = true end))");
			Assert.Equal("attempt to index drawMode on a nil value|attempt to index flipY on a nil value", lua.ToString(-1));
		}
	}

	[Fact]
	public void EqualityGoesThroughTheBoundEq()
	{
		using (Lua lua = Program.NewState(new UnityEngine.UI.Image()))
		{
			var renderer = new UnityEngine.SpriteRenderer();
			LuaScriptMgr.Push(lua.Handle, renderer);
			lua.SetGlobal("a");
			LuaScriptMgr.Push(lua.Handle, renderer);
			lua.SetGlobal("b");
			// Each push makes a new userdata, so a and b are not raw-equal. The == operator then
			// falls to the bound __eq, which is true here because both hold the same renderer.
			lua.DoString("return tostring(rawequal(a, b)) .. ' ' .. tostring(a == b) .. ' ' .. tostring(a == SpriteRenderer.New())");
			Assert.Equal("false true false", lua.ToString(-1));
		}
	}
}

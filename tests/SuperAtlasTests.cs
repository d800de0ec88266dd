using System;
using System.IO;
using Xunit;
using static Script;

public class SuperAtlasTests : IDisposable
{
	private PictureServer server = new PictureServer();

	// url_1 is refused, url_2 serves the pictures.
	private string Atlas(int maxPicCount, int width)
	{
		// Every request fails at url_1 first, so Download moves on to url_2, where /pics/N.png is
		// an N by N picture.
		return "SuperAtlas.url_1 = 'http://127.0.0.1:" + FreePort() + "/pics/'\nSuperAtlas.url_2 = '" + server.Url + "pics/'\n"
			+ "local a, r = SuperAtlas.CreateAtlas('a', " + maxPicCount + ", " + width + "), SpriteRenderer.New()\n";
	}

	public void Dispose()
	{
		server.Dispose();
	}

	[Fact]
	public void CreateAtlasIsTheOnlyConstructor()
	{
		Assert.Equal("icons|SuperAtlas class does not have a constructor function|SuperAtlas", Run(@"
			local a = SuperAtlas.CreateAtlas('icons', 4, 256)
			return a.name .. '|' .. select(2, pcall(SuperAtlas.New)) .. '|' .. tostring(SuperAtlas.GetClassType())"));
	}

	[Fact]
	public void AddressesAreSharedAndNamesAreNot()
	{
		Assert.Equal("u1 u2 a bb unknown member name name", Run(@"
			local a, b = SuperAtlas.CreateAtlas('a', 1, 64), SuperAtlas.CreateAtlas('b', 1, 64)
			SuperAtlas.url_1, a.url_2, b.name = 'u1', 'u2', 'bb'
			return table.concat({ b.url_1, SuperAtlas.url_2, a.name, b.name, select(2, pcall(function() return SuperAtlas.name end)) }, ' ')"));
	}

	[Fact]
	public void AddTextureToPackPacksOnceAndInitEmpties()
	{
		// Four cells make two columns of 32 pixels. A second AddTextureToPack of a packed key
		// returns the same sprite, a missing Resources file gives nil, and Init forgets every
		// packed key.
		Assert.Equal("notfound (UnityEngine.Sprite) (x:0, y:0, width:32, height:32) true true nil nil nil", Run(Atlas(4, 64) + @"
			local s = tostring(a:AddTextureToPack('notfound'))
			local again, got, unknown = tostring(a:AddTextureToPack('notfound')), tostring(a:GetSprite('notfound')), a:GetSprite('nope')
			local missing = a:AddTextureToPack('missing')
			a:Init()
			return table.concat({ s, tostring(again == s), tostring(got == s), tostring(unknown), tostring(missing), tostring(a:GetSprite('notfound')) }, ' ')"));
	}

	[Fact]
	public void RequestPicFallsBackToUrl2AndFillsAndCalls()
	{
		var image = new UnityEngine.UI.Image();
		// Cells fill in order, two per row: 16.png takes cell 0 at (0,0), 20.png takes cell 1 at x
		// = 1 % 2 * 32 = 32, and 24.png takes cell 2 at y = 2 / 2 * 32 = 32.
		Assert.Equal("16.png (UnityEngine.Sprite) (x:0, y:0, width:16, height:16)|20.png (UnityEngine.Sprite) (x:32, y:0, width:20, height:20)|24.png (UnityEngine.Sprite) (x:0, y:32, width:24, height:24)",
			Run(Atlas(4, 64) + @"
			local got
			a:RequestPic('16.png')
			a:RequestPic('20.png', r)
			a:RequestPic('24.png', image, function(s) got = s end)
			return table.concat({ tostring(a:GetSprite('16.png')), tostring(r.sprite), tostring(got) }, '|')", image));
		Assert.Equal("24.png", image.sprite.name);
	}

	[Fact]
	public void RequestPicSetsNothingWithoutAPicture()
	{
		// A 404 under none/, text that is no PNG, and a 40-pixel picture larger than the 32-pixel
		// cell all leave r unset and the callback uncalled. The error thrown in 8.png's callback
		// leaves LuaFunction.Call as an exception, which Entry hands back and pcall receives as a
		// Lua error.
		Assert.Equal("nil nil 8.png boom", Run(Atlas(4, 64) + @"
			local called
			local pics = SuperAtlas.url_2
			SuperAtlas.url_2 = pics:gsub('pics/$', 'none/')
			a:RequestPic('16.png', r, function() called = true end)
			SuperAtlas.url_2 = pics
			a:RequestPic('text.png', r, function() called = true end)
			a:RequestPic('40.png', r, function() called = true end)
			local ok, e = pcall(a.RequestPic, a, '8.png', nil, function(s) error(tostring(s):match('%S+') .. ' boom', 0) end)
			return table.concat({ tostring(r.sprite), tostring(called), e }, ' ')"));
	}

	[Fact]
	public void FillSpriteShowsTheDownloadOrTheNotFoundPicture()
	{
		var image = new UnityEngine.UI.Image();
		Assert.Equal("16.png 20.png notfound 20.png", Run(Atlas(4, 64) + @"
			local calls = {}
			local function cb(s) calls[#calls + 1] = tostring(s):match('%S+') end
			a:FillSprite(image, '16.png', 'notfound', cb)
			a:FillSprite(r, '20.png', 'notfound', cb)
			a:FillSprite(image, 'text.png', 'notfound', cb)
			local shown = tostring(r.sprite):match('%S+')
			a:FillSprite(r, 'text.png', 'notfound', cb)
			return table.concat(calls, ' ') .. ' ' .. tostring(r.sprite):match('%S+') .. ' ' .. shown", image));
		Assert.Equal("notfound", image.sprite.name);
		Run(Atlas(4, 64) + "a:FillSprite(image, '16.png')", image);
		Assert.Equal("16.png", image.sprite.name);
	}

	[Fact]
	public void WrongFormsRaiseLuaErrors()
	{
		// Apart from the wraps' invalid-arguments message, these are the messages of
		// GetUnityObject, GetNetObjectSelf and GetLuaFunction. The three-argument FillSprite takes
		// only an Image, a call made with '.' has no self, and RequestPic's fourth argument must
		// be a function or nil.
		Assert.Equal("invalid arguments to method: SuperAtlas.FillSprite|invalid arguments to method: SuperAtlas.FillSprite|"
			+ "bad argument #2: UnityEngine.UI.Image expected|invalid arguments to method: SuperAtlas.RequestPic|"
			+ "no SuperAtlas object to call the method on: call it with ':'|bad argument #4: function expected", Run(Atlas(4, 64) + @"
			local function e(...) return select(2, pcall(...)) end
			return table.concat({ e(a.FillSprite, a, image, 'x', 'y'), e(a.FillSprite, a, 1, 'x', 'y', nil), e(a.FillSprite, a, r, 'x'),
				e(a.RequestPic, a), e(a.RequestPic, '16.png', r), e(a.RequestPic, a, '16.png', r, 1) }, '|')"));
	}

	[Fact]
	public void AFullAtlasPacksNothingUntilAPlaceIsFreed()
	{
		// Once notfound takes the single cell, Pack finds no free cell and 16.png shows nothing.
		// After Destroy, r still holds the destroyed sprite, which Push turns into nil.
		Assert.Equal("nil 16.png nil nil", Run(Atlas(1, 64) + @"
			a:AddTextureToPack('notfound')
			a:RequestPic('16.png', r)
			local full = tostring(r.sprite)
			a:DestroySingle('notfound')
			a:RequestPic('16.png', r)
			local packed = tostring(r.sprite):match('%S+')
			a:Destroy()
			return table.concat({ full, packed, tostring(r.sprite), tostring(a:GetSprite('16.png')) }, ' ')"));
	}

	[Fact]
	public void TheExampleRuns()
	{
		Assert.Equal(0, Program.Main(new[] { Path.Combine(AppContext.BaseDirectory, "example.lua") }));
	}
}

using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using KeraLua;
using Xunit;

// SuperAtlas's addresses are static: tests that set them must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Script
{
	/// <summary>
	/// Runs source on a state set up as the example sets it up, and gives its Lua error or its
	/// last result as a string.
	/// </summary>
	public static string Run(string source, UnityEngine.UI.Image image = null)
	{
		using (Lua lua = Program.NewState(image ?? new UnityEngine.UI.Image()))
		{
			lua.DoString(source);
			return lua.ToString(-1);
		}
	}

	public static int FreePort()
	{
		var socket = new TcpListener(IPAddress.Loopback, 0);
		socket.Start();
		int port = ((IPEndPoint)socket.LocalEndpoint).Port;
		socket.Stop();
		return port;
	}
}

/// <summary>
/// Serves /pics/N.png as the header of an N by N PNG, other names as text; on 127.0.0.1 only.
/// </summary>
public class PictureServer : IDisposable
{
	private HttpListener listener = new HttpListener();
	public string Url = "http://127.0.0.1:" + Script.FreePort() + "/";

	public PictureServer()
	{
		listener.Prefixes.Add(Url);
		listener.Start();
		Task.Run(() =>
		{
			while (listener.IsListening)
			{
				HttpListenerContext context = listener.GetContext();
				int size;
				byte[] body = int.TryParse(Path.GetFileNameWithoutExtension(context.Request.Url.AbsolutePath), out size)
					? Png(size) : System.Text.Encoding.ASCII.GetBytes("not a picture");
				context.Response.StatusCode = context.Request.Url.AbsolutePath.StartsWith("/pics/") ? 200 : 404;
				context.Response.OutputStream.Write(body);
				context.Response.Close();
			}
		});
	}

	private static byte[] Png(int size)
	{
		byte[] png = new byte[24];
		new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }.CopyTo(png, 0);
		png[18] = png[22] = (byte)(size >> 8);
		png[19] = png[23] = (byte)size;
		return png;
	}

	public void Dispose()
	{
		listener.Close();
	}
}

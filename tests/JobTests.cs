using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using BeldeNor;
using Xunit;

public class JobTests
{
    private readonly ConcurrentBag<string> asked = new ConcurrentBag<string>();
    private readonly string dir = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Binding port 0 makes the system choose a free port, which is released and reused for the
    /// HttpListener; a background thread answers every request with lesson.mp4 and records its
    /// path.
    /// </summary>
    private string Serve()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var host = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        var http = new HttpListener();
        http.Prefixes.Add("http://" + host);
        http.Start();
        var video = File.ReadAllBytes(Path.Combine(dir, "lesson.mp4"));
        new Thread(() =>
        {
            while (true)
            {
                var context = http.GetContext();
                asked.Add(context.Request.Url.AbsolutePath);
                try
                {
                    // Errors from a client that drops the connection are ignored, so the loop
                    // keeps serving.
                    context.Response.Close(video, false);
                }
                catch (Exception)
                {
                }
            }
        }) { IsBackground = true }.Start();
        return "gdx://" + host + "lesson.mp4";
    }

    [Fact]
    public void LinkStartRegistersProtocolPlaysAndEnds()
    {
        // A fresh HOME keeps mono's registry writes inside a temporary directory.
        var home = Path.GetTempPath() + Guid.NewGuid();
        var classes = home + "/.mono/registry/CurrentUser/software/classes/";
        Directory.CreateDirectory(classes);
        var exe = Path.Combine(dir, "BeldeNor.exe");
        var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + Serve()) { UseShellExecute = false };
        start.EnvironmentVariables["HOME"] = home;
        var process = Process.Start(start);
        Assert.True(process.WaitForExit(60000));
        Assert.Equal(0, process.ExitCode);
        Assert.Contains("/lesson.mp4", asked);
        Assert.Contains(">" + exe + "<", File.ReadAllText(classes + "gdx/values.xml"));
        Assert.Contains("&quot;" + exe + "&quot; &quot;%1&quot;", File.ReadAllText(classes + "gdx/shell/open/command/values.xml"));
        start.Arguments = "\"" + exe + "\" gdx://[";
        // A malformed link must leave the process running past nine seconds.
        Assert.False((process = Process.Start(start)).WaitForExit(9000));
        process.Kill();
    }

    [Fact]
    public void MainWindowPlaysTypedLink()
    {
        var form = new Form1();
        form.Show();
        form.Controls.OfType<TextBox>().Single().Text = Serve();
        form.Controls.OfType<Button>().Single().PerformClick();
        Assert.True(SpinWait.SpinUntil(() => asked.Contains("/lesson.mp4"), 30000));
    }

    [Fact]
    public void LinkWithoutHostThrows()
    {
        // The exception must surface before ShowDialog, which would otherwise block.
        Assert.Throws<UriFormatException>(() => new Form1().StartVod(new Uri("gdx://"), false));
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Jalmeria.Example;
using Jalmeria.UI.Dialog;
using UnityEngine;
using Xunit;

namespace Jalmeria.Tests
{
    /// <summary>
    /// Job 19: the title scene's check for a new version. The version server is a local
    /// HTTP server: the WWW stand-in's JALMERIA_WWW_BASE points the game's request at it.
    /// </summary>
    public class VersionCheckTests
    {
        private const string WharfPath = "/api/1/x/wharf/latest";

        [Fact]
        public void ANewerVersionOpensTheDialogWhoseConfirmOpensTheDownloadAndQuits()
        {
            (ConfirmDialog dialog, string[] errors) = Check(200, "{\"latest\":\"1.1\"}");

            Assert.Empty(errors);
            Assert.True(dialog.gameObject.activeSelf);
            Assert.Equal("A new version of the game is available on itch.io. Download it?", dialog.messageText.GetComponent<UnityEngine.UI.Text>().text);
            Play.Confirm();
            Assert.Equal(new[] { "https://game-downloads.example/latest" }, Application.OpenedUrls);
            Assert.True(Application.QuitRequested);
        }

        [Theory]
        [InlineData(200, "{\"latest\":\"1.0\"}")]
        [InlineData(200, "")]
        [InlineData(404, "{\"errors\":[\"not found\"]}")]
        [InlineData(0, null)]
        public void TheSameVersionOrAFailedRequestShowsNothing(int status, string body)
        {
            (ConfirmDialog dialog, string[] errors) = Check(status, body);

            Assert.Empty(errors);
            Assert.False(dialog.gameObject.activeSelf);
            Assert.Empty(Application.OpenedUrls);
        }

        /// <summary>
        /// The title scene (game version 1.0), whose version check asks at its start a local server
        /// that answers with the status and body (status 0: the connection is cut); frames played
        /// until the answer is read. The scene's confirm dialog, and the exceptions logged.
        /// </summary>
        private static (ConfirmDialog dialog, string[] errors) Check(int status, string body)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using HttpListener server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            int served = 0;
            server.BeginGetContext(result =>
            {
                HttpListenerContext context = server.EndGetContext(result);
                bool wharf = context.Request.Url.AbsolutePath == WharfPath && context.Request.QueryString["channel_name"] == "win32";
                if (status == 0)
                {
                    context.Response.Abort();
                }
                else
                {
                    context.Response.StatusCode = wharf ? status : 400;
                    byte[] bytes = Encoding.UTF8.GetBytes(wharf ? body : "");
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                Interlocked.Increment(ref served);
            }, null);
            TextWriter old = Console.Error;
            StringWriter err = new StringWriter();
            Console.SetError(err);
            Environment.SetEnvironmentVariable("JALMERIA_WWW_BASE", "http://127.0.0.1:" + port);
            try
            {
                Setup.Title();
                // The answer, then frames for the coroutine to read it and the dialog to fade in.
                for (int i = 0; i < 1000 && served == 0; i++)
                {
                    Engine.PlayFrame();
                    Thread.Sleep(2);
                }
                for (int i = 0; i < 30; i++)
                {
                    Engine.PlayFrame();
                    Thread.Sleep(2);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("JALMERIA_WWW_BASE", null);
                Console.SetError(old);
            }
            return (DialogManager.Instance.confirmDialog, err.ToString().Split('\n').Where(l => l.StartsWith("Exception:")).ToArray());
        }
    }
}

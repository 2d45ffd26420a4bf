using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Builder;

namespace Game.Tests
{
    /// <summary>
    /// The server stand-in, started once for the test run on a free loopback port, and a copy of the
    /// game's settings (Resources) whose server address names that port.
    /// </summary>
    public static class BackendFixture
    {
        private const string SettingsAddress = "http://127.0.0.1:5080";
        private static WebApplication app;
        private static readonly HttpClient Http = new HttpClient();

        public static string Url { get; private set; }

        public static void EnsureStarted()
        {
            if (app != null) return;
            var root = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            var content = Path.Combine(root, "content");
            app = Backend.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Path.Combine(root, "backend"), "--content", content });
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First().TrimEnd('/');

            // The settings and the served data name the server's address: copies name the test's port.
            CopyWithAddress(Path.Combine(AppContext.BaseDirectory, "Data"), content);
            var resources = Path.Combine(root, "resources");
            CopyWithAddress(Path.Combine(AppContext.BaseDirectory, "Resources"), resources);
            Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", resources);
        }

        /// <summary>Posts to the server as another device or the teachers' web side would.</summary>
        public static HttpResponseMessage Post(string path, object body)
        {
            EnsureStarted();
            return Http.PostAsync($"{Url}/{path}", JsonContent.Create(body)).GetAwaiter().GetResult();
        }

        private static void CopyWithAddress(string source, string target)
        {
            Directory.CreateDirectory(target);
            if (!Directory.Exists(source)) return;
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var to = Path.Combine(target, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                var ext = Path.GetExtension(file);
                if (ext == ".json" || ext == ".txt" || ext == ".csv") File.WriteAllText(to, File.ReadAllText(file).Replace(SettingsAddress, Url));
                else File.Copy(file, to);
            }
        }
    }
}

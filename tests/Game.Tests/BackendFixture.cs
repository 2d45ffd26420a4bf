using System;
using System.IO;
using System.Linq;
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

        public static string Url { get; private set; }

        public static void EnsureStarted()
        {
            if (app != null) return;
            var data = Path.Combine(Path.GetTempPath(), "game-tests", "backend-" + Guid.NewGuid().ToString("N"));
            app = Backend.BackendServer.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", data });
            app.StartAsync().GetAwaiter().GetResult();
            Url = app.Urls.First().TrimEnd('/');

            var source = Path.Combine(AppContext.BaseDirectory, "Resources");
            var copy = Path.Combine(Path.GetTempPath(), "game-tests", "resources-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.Exists(source) ? Directory.GetFiles(source, "*", SearchOption.AllDirectories) : Array.Empty<string>())
            {
                var target = Path.Combine(copy, Path.GetRelativePath(source, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.WriteAllText(target, File.ReadAllText(file).Replace(SettingsAddress, Url));
            }
            Directory.CreateDirectory(copy);
            Environment.SetEnvironmentVariable("GAME_RESOURCES_DIR", copy);
        }
    }
}

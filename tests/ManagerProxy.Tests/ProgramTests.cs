using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace ManagerProxy.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own temporary HOME with an
        /// empty Documents folder and returns the temp root.
        /// </summary>
        private readonly string home = Directory.CreateTempSubdirectory().CreateSubdirectory("Documents").Parent.FullName;

        // Starts the built proxy the way the mod manager does, with a game of our own; the game and
        // each profile script write their name and arguments to $HOME/out, which is returned.
        private string Launch(string profile, string[] scripts, params string[] args)
        {
            var profileDir = Path.Combine(AppContext.BaseDirectory, "profiles", profile);
            // Profile folders sit beside the test binaries and outlive a test, so every test uses
            // a distinct profile name.
            Directory.CreateDirectory(profileDir);
            foreach (var script in scripts)
            {
                // Profile scripts get no shebang or execute bit, unlike the game.
                File.WriteAllText(Path.Combine(profileDir, script), "echo " + script + " \"$@\" > \"$HOME/out\"\n");
            }
            var game = Path.Combine(home, "game");
            File.WriteAllText(game, "#!/bin/sh\necho game \"$@\" > \"$HOME/out\"\n");
            File.SetUnixFileMode(game, UnixFileMode.UserRead | UnixFileMode.UserExecute);

            var start = new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "ManagerProxy"), new[] { game }.Concat(args));
            start.Environment["HOME"] = home;
            Process.Start(start).WaitForExit();

            // The proxy does not wait for what it starts.
            var output = Path.Combine(home, "out");
            // echo ends its line with a newline, so a trailing newline marks a finished write; the
            // wait gives up after ten seconds.
            SpinWait.SpinUntil(() => File.Exists(output) && File.ReadAllText(output).EndsWith("\n"), 10000);
            // Swaps the temporary game path for GAME so expected strings stay fixed.
            return File.ReadAllText(output).Replace(game, "GAME");
        }

        [Fact]
        public void RunScriptWinsAndGetsEveryArgument()
        {
            // run_bepinex.sh is chosen over the server script even with --server present.
            var output = Launch("Run", new[] { "run_bepinex.sh", "start_server_bepinex.sh" }, "a", "true", "b", "true", "--r2profile", "Run", "--server");
            Assert.Equal("run_bepinex.sh GAME a true b true --r2profile Run --server\n", output);
        }

        [Fact]
        public void ServerFlagStartsServerScript()
        {
            var output = Launch("Server", new[] { "start_server_bepinex.sh", "start_game_bepinex.sh" }, "--r2profile", "Server", "--server");
            Assert.Equal("start_server_bepinex.sh GAME --r2profile Server --server\n", output);
        }

        [Fact]
        public void DefaultProfileStartsGameScriptWithoutServerFlag()
        {
            var output = Launch("Default", new[] { "start_server_bepinex.sh", "start_game_bepinex.sh" }, "x");
            Assert.Equal("start_game_bepinex.sh GAME x\n", output);
        }

        [Fact]
        public void ProfileWithoutScriptStartsGame()
        {
            var output = Launch("Empty", [], "x", "--r2profile", "Empty");
            Assert.Equal("game x --r2profile Empty\n", output);
        }

        [Fact]
        public void TraceGoesToDocuments()
        {
            Launch("P1", [], "x", "--r2profile", "P1");
            // Expects the parsed options, with server false when the flag is absent.
            Assert.Equal("Profile: P1, {\"r2profile\":\"P1\",\"server\":false}", File.ReadAllText(Path.Combine(home, "Documents", "proxyout.txt")));
        }
    }
}

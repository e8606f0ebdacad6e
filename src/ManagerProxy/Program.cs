/*
 * Launches a program through a profile-specific shell script found next to the proxy's own
 * executable, or runs the original command directly if no script exists. Options are parsed from
 * the full process command line and the profile directory is resolved. The parsed options are
 * logged to a text file in the user's documents folder. Then the first existing script in priority
 * order is run by sh with every original argument appended.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using CommandLine;

namespace ManagerProxy
{
    public class Program
    {
        public static void Main(string[] args)
        {
            new Parser((with) => with.IgnoreUnknownArguments = true).ParseArguments<CliParams>(Environment.GetCommandLineArgs()).WithParsed((CliParams parameters) =>
            {
                // Profiles live beside the executable, so with no profile option this resolves to
                // profiles/Default.
                var profileDir = Path.Combine(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName), "profiles", parameters.r2profile ?? "Default");
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "proxyout.txt"), "Profile: " + parameters.r2profile + ", " + JsonSerializer.Serialize(parameters));
                string script_name;

                // run_bepinex.sh takes priority even when the server flag is set.
                if (File.Exists(Path.Combine(profileDir, "run_bepinex.sh")))
                {
                    script_name = "run_bepinex.sh";
                }
                else if (parameters.server && File.Exists(Path.Combine(profileDir, "start_server_bepinex.sh")))
                {
                    script_name = "start_server_bepinex.sh";
                }
                else
                {
                    if (File.Exists(Path.Combine(profileDir, "start_game_bepinex.sh")))
                    {
                        script_name = "start_game_bepinex.sh";
                    }
                    else
                    {
                        // run normally in case there's a bepinex issue
                        Process.Start(args[0], args[1..]);
                        return;
                    }
                }

                var script_full = Path.Combine(profileDir, script_name);
                Process.Start("sh", new[] { script_full }.Concat(args));
            });
        }
    }
}

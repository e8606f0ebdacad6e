/*
 * Command-line options that the launcher proxy reads to pick a profile.
 */
using CommandLine;

class CliParams
{
    [Option("r2profile")] public string r2profile { get; set; }
    [Option("server")] public bool server { get; set; }
}

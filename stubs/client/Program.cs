// Stand-in for the client program that the launcher starts from bin\: it prints a line and leaves
// a mark, <exe name>.started, beside itself, so that a run shows it was started.
using System;
using System.IO;

static class Program
{
    static void Main()
    {
        string exe = typeof(Program).Assembly.Location;
        Console.WriteLine("Client stand-in started: " + exe);
        File.WriteAllText(Path.ChangeExtension(exe, "started"), DateTime.Now.ToString("o"));
    }
}

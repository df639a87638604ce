/*
 * Holds the launcher download URI template and install folder, and starts the patcher form on an
 * STA thread.
 */
using System.Windows.Forms;

public class Address
{
    public static readonly string LAUNCHER_URI = "";
    public static readonly string LAUNCHER_PATH = "";

    static Address()
    {
        LAUNCHER_URI = "https://cdn.updates.example/studybooster/launcher/release/ver{0}.zip";
        // If the LAUNCHER_URI environment variable is set, it replaces the built-in template.
        LAUNCHER_URI = System.Environment.GetEnvironmentVariable(nameof(LAUNCHER_URI)) ?? LAUNCHER_URI;
        // Uses the folder two levels above the startup folder, or an empty string when there is
        // none.
        LAUNCHER_PATH = System.IO.Directory.GetParent(Application.StartupPath).Parent?.FullName ?? "";
    }
}

namespace Patcher
{
    static class Program
    {
        [System.STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}

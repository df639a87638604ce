/*
 * Declares the launcher class LauncherMain, which has only an empty constructor.
 */
using System.IO.Compression;
using System.Windows.Forms;

namespace StudyBoosterLauncher.Script
{
    public class LauncherMain
    {
        public LauncherMain()
        {
        }

    }
}

/*
 * Downloads a zipped launcher into the folder given by Address.LAUNCHER_PATH, extracts it, then
 * starts Launcher.exe and exits. The Load handler runs this work on a thread pool task, and a
 * continuation on the UI thread reports any failure and quits. Both download and extraction
 * progress go through Progress, which resizes the gauge picture and updates the percentage label,
 * marshalling to the UI thread when needed.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Patcher
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // Task.Run unwraps the task returned by the async method, so an exception anywhere in
            // DownloadLauncher faults this task and reaches the continuation below.
            Task.Run(() => {
                return DownloadLauncher();
            }).ContinueWith(task =>
            {
                // Runs only when the task faults, on the UI context captured during Load, so the
                // message box and exit happen on the UI thread.
                Console.WriteLine(task.Exception.ToString());
                MessageBox.Show("Retry again", "Notice");
                Application.Exit();
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private async Task DownloadLauncher()
        {
            string rootDir = Address.LAUNCHER_PATH;
            string zipPath = rootDir + @"\launcher.zip";

            using (WebClient wc = new WebClient())
            {
                wc.DownloadProgressChanged += OnDownloadProgress;
                wc.DownloadFileCompleted += OnDownloadCompleted;
                // The version put into the template's {0} is fixed here. A failed download makes
                // the await throw, which ends the method before extraction.
                var uri = new Uri(string.Format(Address.LAUNCHER_URI, "1.0.0"));
                await wc.DownloadFileTaskAsync(uri, zipPath);
            }

            // Reads the entry count first so extraction can report a fraction, then closes the
            // archive so the stream below can open the file again.
            var zs = new ZipFile(zipPath);
            int count = (int) zs.Count;
            zs.Close();

            // FileShare.Delete lets File.Delete remove the zip while this stream is still open.
            using (ZipInputStream s = new ZipInputStream(new FileStream(zipPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete)))
            {
                ZipEntry theEntry;
                int index = 0;
                string rootFull = Path.GetFullPath(rootDir + @"\");

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string directoryName = rootDir + @"\" + Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);

                    string directoryFull = Path.GetFullPath(directoryName + @"\");
                    // Skips any entry whose directory resolves outside the root, such as a name
                    // with ..\ segments. The trailing backslash on both paths stops a sibling
                    // folder whose name starts with the root's name from passing.
                    if (!directoryFull.StartsWith(rootFull, StringComparison.OrdinalIgnoreCase))
                    {
                        continue;
                    }

                    Directory.CreateDirectory(directoryName);

                    // Directory entries have an empty file name, so they only create the folder
                    // and do not advance index.
                    if (!String.IsNullOrEmpty(fileName))
                    {
                        using (FileStream streamWriter = File.Create(directoryName + @"\" + fileName))
                        {

                            int size = 2048;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends the
                                // copy for that file.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }

                        index++;
                        // For example, with count 4 and index 2, rate is 0.5, which draws a
                        // 160-pixel gauge.
                        float rate = (float)index / count;

                        Console.WriteLine($"{index} / {count}");
                        Progress(rate);
                    }
                }


                File.Delete(zipPath);
                Progress(1f);
            }

            // Path.Combine: Mono looks for the launcher's dlls beside the last '/' of the path it is started with
            Process.Start(Path.Combine(Address.LAUNCHER_PATH, "Launcher.exe"));
            Application.Exit();
        }        

        private void OnDownloadProgress(object sender, DownloadProgressChangedEventArgs args)
        {
            // Converts the 0–100 percentage to the 0–1 rate that Progress expects. For example, 37
            // gives 0.37.
            float rate = args.ProgressPercentage / 100f;
            Progress(rate);
        }

        private void OnDownloadCompleted(object sender, AsyncCompletedEventArgs args)
        {
            // This only logs the error. The same error also makes the awaited download throw, and
            // the failure is handled there.
            if(args.Error != null)
            {
                Console.WriteLine(args.Error.ToString());
            }
        }

        private void Progress(float rate)
        {
            // 320 is the width of the background gauge image, so a rate of 1 fills it. P0 gives a
            // whole percentage formatted for the current culture.
            if(prgGuage.InvokeRequired)
            {
                prgGuage.Invoke((MethodInvoker)(() =>
                {
                    int width = (int)(320 * rate);
                    lbPrgress.Text = rate.ToString("P0");
                    prgGuage.Size = new Size(width, prgGuage.Height);
                }));
            }
            else
            {
                int width = (int)(320 * rate);
                lbPrgress.Text = rate.ToString("P0");
                prgGuage.Size = new Size(width, prgGuage.Height);
            }
        }
    }
}

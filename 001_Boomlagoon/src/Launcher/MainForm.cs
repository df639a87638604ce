/*
 * Runs the launcher window: it fetches version data from the server, then either starts a separate
 * patcher and quits, or downloads and unpacks the client into the bin folder and starts it. The
 * server response is parsed once into _versionData, which later steps read and finally write to
 * disk, so the checks must run before the download and the save. The work runs on a background
 * task, and the progress gauge is updated through Progress, which moves UI changes onto the form's
 * thread. Any fault in the chain shows a retry notice and exits the application.
 */
using Boomlagoon.JSON;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Launcher
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Set by CheckLauncer. DownloadClient reads appBundle and appVer from it, and
        /// MakeVersionData saves its json, so it must be filled before either of them runs.
        /// </summary>
        VersionData _versionData;

        public MainForm()
        {
            Console.WriteLine(AppDomain.CurrentDomain.BaseDirectory);
            InitializeComponent();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            // The continuation runs only when the task faults. It is scheduled on the UI context
            // captured here, so the MessageBox and Application.Exit run on the form's thread.
            Task.Run(() => { return MainProgressTask(); }).ContinueWith(task =>
            {
                // 종료
                Console.WriteLine(task.Exception.ToString());
                MessageBox.Show("Retry again", "Notice");
                Application.Exit();
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// The order is fixed: the launcher check comes first, because an update hands off to the
        /// patcher and returns before any client download.
        /// </summary>
        async Task MainProgressTask ()
        {
            // 구버전 확인
            if (await CheckLauncer() == true)
            {
                LauncherUpdate();
                return;
            }

            // 클라이언트 다운로드
            await DownloadClient();

            // 클라이언트 실행
            LaunchStudyBooster();
        }

        void OnDownloadProgress(object sender, DownloadProgressChangedEventArgs args)
        {
            // 프로그레스 바 값 갱신
            float progress = args.ProgressPercentage / 100f;
            Progress(progress);
        }

        void OnDownloadCompleted(object sender, AsyncCompletedEventArgs args)
        {
            if (args.Error != null)
            {
                // 종료
                Console.WriteLine(args.Error.ToString());
                MessageBox.Show("Retry again", "Notice");
                Application.Exit();
            }
        }

        /// <summary>
        /// Maps the rate onto the 320-pixel width of prgBG; for example, 0.5 gives a gauge 160 px
        /// wide and a label of about "50%". When called from a background thread, it marshals the
        /// update through Invoke.
        /// </summary>
        void Progress(float rate)
        {
            if (prgGuage.InvokeRequired)
            {
                prgGuage.Invoke(new MethodInvoker(delegate ()
                {
                    int guageWidth = (int)(320f * rate);
                    lbPrgress.Text = rate.ToString("P0");
                    prgGuage.Size = new System.Drawing.Size(guageWidth, prgGuage.Height);
                }));
            }
            else
            {
                int guageWidth = (int)(320f * rate);
                lbPrgress.Text = rate.ToString("P0");
                prgGuage.Size = new System.Drawing.Size(guageWidth, prgGuage.Height);
            }
        }

        /// <summary>
        /// Returns true only when a local version file exists and the server's launcherBundle is
        /// greater than Version.bundle. With no local file it returns false, so a first install
        /// goes straight to the client download.
        /// </summary>
        async Task<bool> CheckLauncer()
        {
            var request = WebRequest.Create(Address.SERVER_CHECK_URI);
            var response = await request.GetResponseAsync();
            using (var stream = new StreamReader(response.GetResponseStream()))
            {
                string str = stream.ReadToEnd();
                Console.WriteLine(str);

                _versionData = new VersionData(JSONObject.Parse(str));

                if (_versionData.errCode != 0)
                {
                    MessageBox.Show(_versionData.errMsg, "Notice");
                    Application.Exit();
                    // The throw aborts MainProgressTask, so nothing is downloaded after a
                    // server-reported error.
                    throw new OperationCanceledException(_versionData.errMsg);
                }

                // local과 비교
                if (File.Exists(Address.VERSION_PATH) == false)
                {
                    return false;
                }

                if (_versionData.launcherBundle > Version.bundle)
                {
                    return true;
                }
                return false;
            }
        }

        void LauncherUpdate()
        {
            // 패쳐 실행
            // Path.Combine: Mono looks for the patcher's dlls beside the last '/' of the path it is started with
            Process.Start(Path.Combine(Application.StartupPath, "bin", "patcher", "Patcher.exe"));

            // 종료
            Application.Exit();
        }

        async Task DownloadClient()
        {
            // local과 비교
            if (File.Exists(Address.VERSION_PATH) == true)
            {
                // 로컬 데이터 가져오기
                VersionData localVersionData = new VersionData(JSONObject.Parse(File.ReadAllText(Address.VERSION_PATH)));
                // The download is skipped when the local bundle is equal or newer; for example,
                // local 5 and server 5 skips it, while local 4 and server 5 downloads.
                if (localVersionData.appBundle >= _versionData.appBundle)
                {
                    // 이미 최신버전이므로 Pass
                    return;
                }
            }

            // 최신버전으로 클라이언트 다운로드
            // bin 생성, 아직 존재하지 않는다면
            string rootDir = Application.StartupPath + "\\bin"; // 다운 받는 위치
            string zipPath = rootDir + "\\client.zip";          // 다운 받는 파일 경로
            if (Directory.Exists(rootDir) == false)
            {
                Directory.CreateDirectory(rootDir);
            }

            // Download Client
            // https://stackoverflow.com/questions/5688216/problem-with-downloading-files-via-http-in-c-sharp
            using (WebClient wc = new WebClient())
            {
                wc.DownloadProgressChanged += OnDownloadProgress;
                wc.DownloadFileCompleted += OnDownloadCompleted;
                // The client URI template is filled with the server's appVer. While the file
                // downloads, the progress handler drives the gauge.
                await wc.DownloadFileTaskAsync(new Uri(string.Format(Address.CLIENT_URI, _versionData.appVer)), zipPath);
            }

            // 압축 풀기
            // https://stackoverflow.com/questions/13965404/c-sharp-gui-unzip-winforms-unzip-progress-bar-example
            ZipFile zipTest = new ZipFile(zipPath);
            // The entry count is read first to give the extraction progress a denominator. The
            // ZipFile is closed so the stream below can reopen the archive. The count includes
            // directory entries, while fileCount counts only files, so the Progress(1f) call after
            // the loop is what fills the gauge.
            int allFileCount = (int)zipTest.Count;
            zipTest.Close();

            // UnZip
            using (ZipInputStream s = new ZipInputStream(new FileStream(zipPath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete)))
            {
                ZipEntry theEntry;
                int fileCount = 0;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    // Each entry keeps its folder path under bin; for example, "data/a.txt" is
                    // written to bin\data\a.txt.
                    string directoryName = rootDir + "\\" + Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    //create directory
                    Directory.CreateDirectory(directoryName);
                    // Directory entries have an empty file name, so for them only the folder is
                    // created.
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        using (FileStream streamWriter = File.Create(directoryName + "\\" + fileName))
                        {
                            int size = 2048;
                            byte[] data = new byte[size];
                            while (true)
                            {
                                // Read returns 0 at the end of the current entry, which ends that
                                // file's copy loop.
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else { break; }
                            }
                        }

                        fileCount++;
                        // For example, the 3rd file of 12 entries gives a rate of 0.25.
                        float progress = (float)fileCount / allFileCount;
                        Console.WriteLine($"{fileCount} / {allFileCount}");
                        Progress(progress);
                    }
                }

                // 압축 파일 제거
                File.Delete(zipPath);

                // 추출(압축 해제) 완료 표시
                Progress(1f);
            }

            // 압축 파일 제거
            File.Delete(zipPath);
        }

        /// <summary>
        /// The version file is written before the client starts, so the next launch compares
        /// against this version and skips the download.
        /// </summary>
        void LaunchStudyBooster()
        {
            // local log
            MakeVersionData();

            // 클라이언트 실행
            Process.Start(Application.StartupPath + "\\bin\\Study Booster.exe");

            // 종료
            Application.Exit();
        }

        void MakeVersionData ()
        {
            // Saves the server JSON as the local version file. CheckLauncer tests for its
            // existence, and DownloadClient parses its appBundle.
            File.WriteAllText(Address.VERSION_PATH, _versionData.json.ToString());
        }
    }
}

/*
 * Checks a remote text file for a server value, then downloads an archive into a "gallenia"
 * subfolder of roaming AppData under an .exe name, showing progress in pb_down. Window_Initialized
 * creates the shared WebClient and attaches its progress and completion handlers, and
 * Window_Loaded runs the check and then the download. When the download ends without cancellation
 * or error, the saved file is started and this process ends.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;


namespace GenICE_Manager_Downloader
{
    /// <summary>
    /// MainWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    /// 
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Lets pb_down.Maximum be set only once per download, from the first progress event;
        /// Download clears it for each new download.
        /// </summary>
        Boolean setBaseSize = false;
        WebClient wc;

        public MainWindow()
        {
            InitializeComponent();
        }

        public async Task update_check()
        {
            //update server 정보 확인. 

            //URL주소로 바로 불러오기. 
            string URL_Latest = "https://updates.example:4438/resources/data/gallenia_support/genice/LATEST.txt";
            var webClient = new WebClient();
            try
            {
                // Only the first line of the response is read and shown; any failure shows a
                // message box instead of stopping the load.
                var readerLatest = new StreamReader(await webClient.OpenReadTaskAsync(URL_Latest));
                t_server.Text = await readerLatest.ReadLineAsync();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, e.GetType().FullName);
            }


        }
        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The download starts only after the check completes, and it still starts if the check
            // failed, because update_check handles its own exceptions.
            await update_check();
            Download();

        }

        public void Download()
        {
            //seup.exe에 대한 파일 다운로드 가능 경로 가져오기. 
            string URL = "https://updates.example:4438/resources/data/gallenia_support/genice/mysetup.zip";
            string urlSegment = Path.GetFileName(URL);
            // For "mysetup.zip", Split('.')[0] gives "mysetup" and the saved name becomes
            // "mysetup.exe"; a name with more dots keeps only the text before the first dot.
            String UpdateFile = urlSegment.Split('.')[0] + ".exe";
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);


            string localfilePath = String.Format(folderPath + "\\gallenia\\{0}", UpdateFile);



            System.IO.DirectoryInfo myDir = new System.IO.DirectoryInfo(folderPath + "\\gallenia");
            if (!myDir.Exists)
            {
                myDir.Create();
            }

            try
            {
                // This call returns at once, and the outcome arrives through the handlers attached
                // in Window_Initialized.
                wc.DownloadFileAsync(new Uri(URL), localfilePath);

                pb_down.Value = 0;
                setBaseSize = false;
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, e.GetType().FullName);
            }
        }


        private void fileDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            if (!setBaseSize)
            {
                // Progress events may arrive off the UI thread, so the progress bar is updated
                // through the Dispatcher.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    pb_down.Maximum = e.TotalBytesToReceive;
                }));

                setBaseSize = true;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                pb_down.Value = e.BytesReceived;
            }));
        }
        private void fileDownloadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                return;
            }
            if (e.Error != null)
            {
                MessageBox.Show(e.Error.Message, e.Error.GetType().FullName);
                return;
            }
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // This path matches the name Download builds from the URL, so both must change
            // together.
            System.Diagnostics.Process.Start(folderPath + "\\gallenia\\mysetup.exe");
            System.Diagnostics.Process.GetCurrentProcess().Kill();
        }

        private void t_server_Initialized(object sender, EventArgs e)
        {

        }

        private void b_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {

        }

        private void Window_Initialized(object sender, EventArgs e)
        {
            // Initialized fires before Loaded, so wc exists by the time Download uses it.
            wc = new WebClient();
            wc.DownloadFileCompleted += new AsyncCompletedEventHandler(fileDownloadCompleted);
            wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(fileDownloadProgressChanged);


        }
    }
}

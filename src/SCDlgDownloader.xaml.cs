/*
 * A window that streams a file from the download URL to a local path, shows percentage progress,
 * and then offers to run the file or close. Window_Loaded starts DownloadStart_ only when the
 * target file is absent. Progress flows from the read loop through a Progress<T> callback into
 * DownloadProgressUpdate_, which updates the text and bar or switches the dialog to its completed
 * state. m_DownloadStatus, the HttpClient and the cancellation source are shared by the download,
 * the Cancel button and Cleanup_; Cleanup_ runs on closing and deletes the file unless the
 * download completed. The action button's caption, "Install" or "Close", decides what a click
 * does.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace spacedeskConsole
{
    public partial class SCDlgDownloader : Window
    {
        public class HttpDownloadProgress
        {
            public long? ContentLength { get; set; }
            public long BytesRead { get; set; }
            public int ProgressPercentage
            {
                get;
                set;
            }
            /// <summary>
            /// This compares a long with a nullable long, so it is false whenever ContentLength is
            /// null. For example, 8192 read of 8192 is complete, but 8192 read of an unknown length
            /// is not.
            /// </summary>
            public bool IsCompleted => BytesRead == ContentLength;
        }
        public enum DownloadStatus { NotStarted, InProgress, Completed }
        DownloadStatus m_DownloadStatus = DownloadStatus.NotStarted;
        /// <summary>
        /// Size of each read/write chunk and of the FileStream buffer.
        /// </summary>
        const int BUFFER_SIZE = 4096;
        private readonly string m_strDownloadedFilePath = String.Empty;
        private readonly string m_strDownloadFileName = String.Empty;
        private HttpClient m_HttpClient;
        private CancellationTokenSource m_CancelToken;

        public SCDlgDownloader(string strDownloadedFilePath)
        {
            try
            {
                m_strDownloadedFilePath = strDownloadedFilePath;
                m_strDownloadFileName = System.IO.Path.GetFileName(strDownloadedFilePath);
                InitializeComponent();
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader - " + ex.Message);
            }
        }

        /// <summary>
        /// Puts the dialog in its finished state: full bar, action button captioned "Install" and
        /// enabled, Cancel disabled. Setting Completed here is what stops Cleanup_ from deleting
        /// the file.
        /// </summary>
        public void DownloadComplete(string strDownloadedFilePath)
        {
            try
            {
                LbDownloader.Content = "spacedesk Download Complete";
                TbStatus.Text = strDownloadedFilePath + "\nDownload Completed";
                PBStatus.Value = 100;
                BtnDownloadAction.Content = "Install";
                BtnDownloadAction.IsEnabled = true;
                BtnDownloadCancel.IsEnabled = false;
                m_DownloadStatus = DownloadStatus.Completed;
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.DownloadComplete - " + ex.Message);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // If a file already exists at the target path, no download starts and the file is
                // not overwritten.
                if (!System.IO.File.Exists(m_strDownloadedFilePath))
                {
                    LbDownloader.Content = " Downloading " + m_strDownloadFileName;
                    TbStatus.Text = "Downloading \n " + m_strDownloadFileName + " - 0% complete...";
                    BtnDownloadAction.Content = "Install";

                    DownloadStart_();
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.Window_Loaded - " + ex.Message);
            }

        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                Cleanup_();
                base.OnClosing(e);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.OnClosing - " + ex.Message);
            }
        }

        private void DownloadProgressUpdate_(int nPercent, bool IsCompleted)
        {
            try
            {
                // Dispatched again to the UI thread. Once IsCompleted is true, the percentage is
                // ignored and DownloadComplete takes over.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (!IsCompleted)
                    {
                        TbStatus.Text = string.Format("Downloading \n {0} - {1}% complete...", m_strDownloadFileName, nPercent);
                        PBStatus.Value = nPercent;
                    }
                    else
                        DownloadComplete(m_strDownloadedFilePath);
                }));
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.DownloadProgressUpdate_! " + ex.Message);
            }
        }

        private async void DownloadStart_()
        {
            try
            {
                m_HttpClient = new HttpClient();
                m_CancelToken = new CancellationTokenSource();

                string strDownloadURL = SCUtil.DownloadURLGet();

                // Progress<T> captures the synchronization context when it is constructed.
                // DownloadStart_ runs from Window_Loaded on the UI thread, so reports are posted
                // back to that thread.
                var progress = new Progress<HttpDownloadProgress>(dp =>
                {
                    DownloadProgressUpdate_(dp.ProgressPercentage, dp.IsCompleted);
                });

                // ResponseHeadersRead makes GetAsync return as soon as the headers arrive, so the
                // body is streamed chunk by chunk below instead of being buffered whole first.
                using (var response = await m_HttpClient.GetAsync(strDownloadURL, HttpCompletionOption.ResponseHeadersRead, m_CancelToken.Token))
                {
                    // A non-success status throws HttpRequestException before the status becomes
                    // InProgress and before the file is created.
                    response.EnsureSuccessStatusCode();

                    m_DownloadStatus = DownloadStatus.InProgress;

                    // FileMode.Create truncates any existing file, and the file stream is opened
                    // for asynchronous I/O with the same buffer size.
                    using (var streamToReadFrom = await response.Content.ReadAsStreamAsync())
                    using (var fileStream = new FileStream(m_strDownloadedFilePath, FileMode.Create, FileAccess.Write, FileShare.None, BUFFER_SIZE, true))
                    {
                        var buffer = new byte[BUFFER_SIZE];
                        long totalRead = 0;
                        int bytesRead;
                        // A read returns 0 at the end of the stream. Cancelling the token makes a
                        // pending read or write throw OperationCanceledException, which the first
                        // handler below catches.
                        while ((bytesRead = await streamToReadFrom.ReadAsync(buffer, 0, buffer.Length, m_CancelToken.Token)) > 0)
                        {
                            await fileStream.WriteAsync(buffer, 0, bytesRead, m_CancelToken.Token);
                            // Percentage example: 2048 of 8192 bytes gives (int)(0.25 * 100) = 25.
                            // With no content length the divisor is long.MaxValue, so the
                            // percentage stays 0 until the final report.
                            totalRead += bytesRead;

                            ((IProgress<HttpDownloadProgress>)progress).Report(new HttpDownloadProgress
                            {
                                ProgressPercentage = (int)((double)totalRead / (response.Content.Headers.ContentLength ?? long.MaxValue) * 100.0),
                                ContentLength = response.Content.Headers.ContentLength,
                                BytesRead = totalRead
                            });
                        }
                        // Without a content length no chunk completes the download; the end of the stream does.
                        if (null == response.Content.Headers.ContentLength)
                        {
                            ((IProgress<HttpDownloadProgress>)progress).Report(new HttpDownloadProgress { ProgressPercentage = 100, ContentLength = totalRead, BytesRead = totalRead });
                        }
                    }
                }

            }
            catch (OperationCanceledException)
            {
                // These handlers run after an await on the UI context, so they can set controls
                // directly. Each leaves the action button enabled and captioned "Close".
                TbStatus.Text = "Download Cancelled!";
                BtnDownloadCancel.IsEnabled = false;
                BtnDownloadAction.IsEnabled = true;
                BtnDownloadAction.Content = "Close";
            }
            catch (HttpRequestException ex)
            {
                TbStatus.Text = "Download Error: " + ex.Message.ToString();
                BtnDownloadCancel.IsEnabled = false;
                BtnDownloadAction.IsEnabled = true;
                BtnDownloadAction.Content = "Close";
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.DownloadStart_! " + ex.Message);
                TbStatus.Text = "Download Error: " + ex.Message;
                BtnDownloadCancel.IsEnabled = false;
                BtnDownloadAction.IsEnabled = true;
                BtnDownloadAction.Content = "Close";
            }
        }

        private void TitleBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws when the left mouse button is not down, e.g. on a right-click;
                // the catch only traces that.
                this.DragMove();
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.TitleBar_MouseDown - " + ex.Message);
            }
        }

        private void BtnDownloadCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Cancelling makes the running loop end in its OperationCanceledException handler,
                // which switches the button to "Close". The partial file is then removed.
                m_CancelToken?.Cancel();
                m_HttpClient?.CancelPendingRequests();
                SCUtil.FileCleanup(m_strDownloadedFilePath);
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.BtnDownloadCancel_Click - " + ex.Message);
            }
        }

        private void BtnDownloadAction_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button btn = sender as Button;
                if (null == btn)
                    return;

                // The caption selects the action. "Close" just closes. Otherwise the file is
                // started only if it exists and the dialog then closes; a missing file leaves the
                // dialog open.
                if (btn.Content.ToString().Equals("Close"))
                {
                    this.Close();
                }
                else if (System.IO.File.Exists(m_strDownloadedFilePath))
                {
                    SCUtil.DebugTrace("Downloaded file saved in :\n\t" + m_strDownloadedFilePath);
                    SCUtil.FileAutoStart(m_strDownloadedFilePath);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.BtnDownloadAction_Click - " + ex.Message);
            }
        }

        private void ButtonClick_Close(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.ButtonClick_Close! " + ex.Message);
            }
        }

        /// <summary>
        /// Called from OnClosing without being awaited, so closing continues as soon as this method
        /// reaches its first await.
        /// </summary>
        private async void Cleanup_()
        {
            try
            {
                //if still inprogress, cancel it.
                if (m_DownloadStatus == DownloadStatus.InProgress)
                {
                    m_CancelToken?.Cancel();
                    m_HttpClient?.CancelPendingRequests();

                    // The three-second pause gives the cancelled download time to unwind before
                    // its client and token are disposed.
                    await Task.Delay(3000);
                }

                m_CancelToken?.Dispose();
                m_CancelToken = null;
                m_HttpClient?.Dispose();
                m_HttpClient = null;

                // Any state other than Completed deletes the file at the target path. That
                // includes NotStarted, the state left when a file already existed at load time.
                if (m_DownloadStatus != DownloadStatus.Completed)
                {
                    SCUtil.FileCleanup(m_strDownloadedFilePath);
                }
            }
            catch (Exception ex)
            {
                SCUtil.DebugTrace("EXCEPTION: SCDlgDownloader.Cleanup_! " + ex.Message);
            }
        }
    }
}

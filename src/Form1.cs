/*
 * Plays a link through libVLC into the panel, whether it is typed into the text box or passed to
 * StartVod, and always fetches it over http whatever its scheme. When StartVod opens the form as a
 * modal dialog, the end-of-media handler closes it.
 */
using System;
using System.Windows.Forms;
using LibVLCSharp.Shared;

namespace BeldeNor
{
    public class Form1 : Form
    {
        private readonly TextBox textBox = new TextBox { Dock = DockStyle.Top };
        private readonly Button button = new Button { Text = "播放", Dock = DockStyle.Top };
        private readonly Panel panel = new Panel { Dock = DockStyle.Fill };
        private readonly LibVLC libVLC;
        private readonly MediaPlayer mediaPlayer;

        public Form1()
        {
            Text = "GYAP教学程序";
            // Docking runs from the last-added control back, so the text box sits on top, the
            // button under it, and the panel fills the rest.
            Controls.Add(panel);
            Controls.Add(button);
            Controls.Add(textBox);
            button.Click += (s, e) =>
            {
                try
                {
                    // Text that isn't an absolute URI makes the Uri constructor throw, and the
                    // catch below reports it.
                    StartVod(new Uri(textBox.Text), true);
                }
                catch (Exception)
                {
                    MessageBox.Show("启动参数错误: " + textBox.Text);
                }
            };
            Core.Initialize();
            libVLC = new LibVLC();
            mediaPlayer = new MediaPlayer(libVLC);
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                mediaPlayer.XWindow = (uint)panel.Handle;
            }
            else
            {
                mediaPlayer.Hwnd = panel.Handle;
            }
            // EndReached comes on libvlc's thread; the main window stays open.
            mediaPlayer.EndReached += (s, e) => BeginInvoke(new Action(() =>
            {
                if (Modal)
                {
                    Close();
                }
            }));
        }

        // A form not yet on screen is shown modally: this returns when the video ends or the window closes.
        public void StartVod(Uri uri, bool shown)
        {
            mediaPlayer.Play(new Media(libVLC, new UriBuilder(uri) { Scheme = "http" }.Uri));
            if (!shown)
            {
                ShowDialog();
            }
        }
    }
}

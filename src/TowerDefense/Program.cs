/*
 * Starts the game in a maximized form. On load the form attaches to the Director, loads the top
 * score and runs a first scene holding one FlashLayer. Frames are driven by painting: each OnPaint
 * runs one MainLoop pass and invalidates the form again. Closing pauses the Director and disposes
 * both it and the sound manager.
 */
using System;
using System.Windows.Forms;

using Cocos2d;

namespace TowerDefense
{
	static class Program
	{
		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[MTAThread]
		static void Main()
		{
			Application.Run(new GameForm());
		}
	}

	public class GameForm : System.Windows.Forms.Form
	{
        private System.Windows.Forms.MainMenu mainMenu1;
        private System.ComponentModel.IContainer components;

        public GameForm()
		{
			InitializeComponent();
			
			// Clearing Menu removes the mainMenu1 that InitializeComponent installed, so the form
			// shows no menu bar.
			this.WindowState = FormWindowState.Maximized;
			this.Menu = null;
			this.Text = "Tower Defense";

            // When the check fails the form closes before the Load handler is attached, so no
            // scene is ever started.
            if (!VerifyGenuine())
            {
                Close();
                return;
            }

			Load += onLoad;
		}

		private void onLoad(object sender, EventArgs e)
		{
			Director.Instance.AttachWindow(this);

			// 载入记录
			GameEngine.Instance.LoadTopScore();

			// 开始游戏
			Scene scene = new Scene();
			FlashLayer layer = new FlashLayer();
			scene.AddChild(layer);
			Director.Instance.Run(scene);
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			Director.Instance.IsPaused = true;

            // 关闭HSSManager前停止音乐播放以防其它错误发生
			HSSManager.Instance.StopAllSounds();
			Director.Instance.Dispose();

            HSSManager.Instance.Dispose();

			base.OnClosing(e);
		}

		/// <summary>
		/// Leaving out the base call keeps the form from erasing its background before each frame.
		/// </summary>
		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
		{
			// For cocos2d, do nothing
		}

		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
		{
			base.OnKeyDown(e);

			if (e.KeyCode == System.Windows.Forms.Keys.Escape)
			{
				Application.Exit();
			}
		}

		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Director.Instance.MainLoop();
			
			// Invalidate queues another paint, so MainLoop runs again on the next paint message
			// and the game keeps updating without a timer.
			Invalidate();
		}

        #region Verify Game

        /// <summary>
        /// Reads an integer value under a local-machine registry key and passes only if it exceeds
        /// a threshold. A missing key or value, or one that is not an int, throws and ends in
        /// false.
        /// </summary>
        private bool VerifyGenuine()
        {
            try
            {
                Microsoft.Win32.RegistryKey SLMKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\SynoMex\\TowerDefense");
                int nCount = (int)SLMKey.GetValue("Version");
                return nCount > 1000;
            }
            catch (System.Exception)
            {
            }

            return false;
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.Menu = this.mainMenu1;
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Text = "Form1";
            this.AutoScroll = true;
        }
	}
}

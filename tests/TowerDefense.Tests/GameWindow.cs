using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Cocos2d;
using TowerDefense;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TowerDefense.Tests
{
    /// <summary>
    /// The game window behind the licence check: a 480x800 form on its own thread, set up the way
    /// GameForm's onLoad does it. Every step that touches the game runs on that thread.
    /// </summary>
    public sealed class GameWindow
    {
        static readonly Lazy<GameWindow> instance = new Lazy<GameWindow>(() => new GameWindow());

        Form form;

        public static GameWindow Instance
        {
            get { return instance.Value; }
        }

        GameWindow()
        {
            ManualResetEvent ready = new ManualResetEvent(false);
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                form = new GameFormWithoutCheck();
                form.FormBorderStyle = FormBorderStyle.None;
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(0, 0);
                form.ClientSize = new Size(480, 800);
                form.Load += (sender, e) =>
                {
                    try
                    {
                        Director.Instance.AttachWindow(form);
                        GameEngine.Instance.LoadTopScore();
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                        ready.Set();
                    }
                };
                // Frames drawn before the window is on the screen are lost.
                form.Shown += (sender, e) =>
                {
                    Application.DoEvents();
                    Thread.Sleep(300);
                    Director.Instance.MainLoop();
                    ready.Set();
                };
                Application.Run(form);
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            if (failure != null)
            {
                throw failure;
            }
        }

        public void Run(System.Action action)
        {
            Run<object>(() =>
            {
                action();
                return null;
            });
        }

        /// <summary>
        /// Runs on the window's thread; an exception comes back as itself.
        /// </summary>
        public T Run<T>(Func<T> func)
        {
            try
            {
                return (T)form.Invoke(func);
            }
            catch (TargetInvocationException ex)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Moves timers and actions on by count steps of dt seconds each, drawing a frame after each.
        /// </summary>
        public void Tick(int count, float dt)
        {
            Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    Scheduler.Instance.Tick(dt);
                    Director.Instance.MainLoop();
                }
            });
        }

        /// <summary>
        /// Ticks until the condition holds, at most for the given game time.
        /// </summary>
        public bool TickUntil(Func<bool> condition, float seconds, float dt = 0.05f)
        {
            return Run(() =>
            {
                for (float t = 0; t < seconds; t += dt)
                {
                    if (condition())
                    {
                        return true;
                    }
                    Scheduler.Instance.Tick(dt);
                }
                return condition();
            });
        }

        /// <summary>
        /// Raises the form's mouse events, which the Director hands to the InputDispatcher.
        /// </summary>
        public void MouseDown(int x, int y)
        {
            Raise("OnMouseDown", x, y);
        }

        public void MouseMove(int x, int y)
        {
            Raise("OnMouseMove", x, y);
        }

        public void MouseUp(int x, int y)
        {
            Raise("OnMouseUp", x, y);
        }

        public void Click(int x, int y)
        {
            MouseDown(x, y);
            MouseUp(x, y);
        }

        void Raise(string method, int x, int y)
        {
            MethodInfo handler = typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            Run(() => handler.Invoke(form, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) }));
        }

        /// <summary>
        /// Draws one frame and reads the window off the screen.
        /// </summary>
        public Bitmap Screen()
        {
            return Run(() =>
            {
                Director.Instance.MainLoop();
                Bitmap bitmap = new Bitmap(480, 800);
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(form.PointToScreen(Point.Empty), Point.Empty, new Size(480, 800));
                }
                return bitmap;
            });
        }

        public Color PixelAt(int x, int y)
        {
            using (Bitmap bitmap = Screen())
            {
                Color c = bitmap.GetPixel(x, y);
                return Color.FromArgb(c.R, c.G, c.B);
            }
        }

        /// <summary>
        /// The colour in the middle of one of the game's images.
        /// </summary>
        public static Color ImageColor(string file)
        {
            using (Bitmap bitmap = new Bitmap(TextureManager.Instance.BasePath + file))
            {
                Color c = bitmap.GetPixel(bitmap.Width / 2, bitmap.Height / 2);
                return Color.FromArgb(c.R, c.G, c.B);
            }
        }

        public static void AssertColor(Color expected, Color actual)
        {
            Assert.True(Math.Abs(expected.R - actual.R) < 8 && Math.Abs(expected.G - actual.G) < 8
                && Math.Abs(expected.B - actual.B) < 8, "expected " + expected + " but saw " + actual);
        }

        /// <summary>
        /// Starts the game from its title screen, as the program does after the licence check.
        /// </summary>
        public void RunTitle()
        {
            Run(() =>
            {
                // The frame clock counts from the last frame, so one is drawn first.
                Director.Instance.MainLoop();
                Scene scene = new Scene();
                scene.AddChild(new FlashLayer());
                Director.Instance.ReplaceScene(scene);
            });
        }

        /// <summary>
        /// From the title to a running game of the given map and level (0 easy, 1 hard, 2 endless),
        /// clicking through the screens like a player, with the help closed.
        /// </summary>
        public void StartGame(int map, int level)
        {
            DeleteSave();
            RunTitle();
            Click(240, 400);
            Click(340, 400);
            Click(330, map == 0 ? 270 : 530);
            int[] levelY = { 217, 370, 290 };
            Click(level == 2 ? 85 : 166, levelY[level]);
            Click(113, 592);
            Tick(1, 0.05f);
            Click(240, 400);
        }

        /// <summary>
        /// Like GameForm, the form leaves its background to the game.
        /// </summary>
        class GameFormWithoutCheck : Form
        {
            protected override void OnPaintBackground(PaintEventArgs e)
            {
            }
        }

        public static void DeleteSave()
        {
            if (File.Exists(GameEngine.GameSaveFile))
            {
                File.Delete(GameEngine.GameSaveFile);
            }
        }
    }
}

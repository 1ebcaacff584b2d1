using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Cocos2d
{
    /// <summary>
    /// Singleton that owns the GL surface on the game window, runs the scene and drives each frame.
    /// </summary>
    class Director : IDisposable
    {
        static Director instance = new Director();

        IntPtr myDisplay, mySurface, myContext;
        Scene runningScene;
        Stopwatch myClock = new Stopwatch();
        double lastTime;

        private Director()
        {
        }

        public static Director Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// The client size of the attached window.
        /// </summary>
        public CGSize WindowSize { get; private set; }

        public bool IsPaused { get; set; }

        /// <summary>
        /// Makes a GL ES 1.1 surface on the form, sets the 2D projection and routes the form's mouse
        /// and key events to the InputDispatcher.
        /// </summary>
        public void AttachWindow(Form form)
        {
            WindowSize = new CGSize(form.ClientSize.Width, form.ClientSize.Height);

            EGLNativeDisplayType nativeDisplay = new EGLNativeDisplayType(form);
            myDisplay = egl.GetDisplay(nativeDisplay.Pointer);
            int major, minor;
            if (!egl.Initialize(myDisplay, out major, out minor))
            {
                throw new InvalidOperationException("eglInitialize failed: " + egl.GetError());
            }

            int[] configAttribs = { egl.EGL_RED_SIZE, 5, egl.EGL_GREEN_SIZE, 6, egl.EGL_BLUE_SIZE, 5,
                                    egl.EGL_SURFACE_TYPE, egl.EGL_WINDOW_BIT,
                                    egl.EGL_RENDERABLE_TYPE, egl.EGL_OPENGL_ES_BIT, egl.EGL_NONE };
            IntPtr[] configs = new IntPtr[1];
            int nConfigs;
            if (!egl.ChooseConfig(myDisplay, configAttribs, configs, 1, out nConfigs) || nConfigs < 1)
            {
                throw new InvalidOperationException("eglChooseConfig failed: " + egl.GetError());
            }

            mySurface = egl.CreateWindowSurface(myDisplay, configs[0], form.Handle, null);
            int[] contextAttribs = { egl.EGL_CONTEXT_CLIENT_VERSION, 1, egl.EGL_NONE };
            myContext = egl.CreateContext(myDisplay, configs[0], IntPtr.Zero, contextAttribs);
            if (mySurface == IntPtr.Zero || myContext == IntPtr.Zero
                || !egl.MakeCurrent(myDisplay, mySurface, mySurface, myContext))
            {
                throw new InvalidOperationException("EGL surface or context failed: " + egl.GetError());
            }

            gl.Viewport(0, 0, (int)WindowSize.Width, (int)WindowSize.Height);
            gl.MatrixMode(gl.GL_PROJECTION);
            gl.LoadIdentity();
            gl.Orthof(0, WindowSize.Width, 0, WindowSize.Height, -1024, 1024);
            gl.MatrixMode(gl.GL_MODELVIEW);
            gl.LoadIdentity();
            gl.Disable(gl.GL_DEPTH_TEST);
            gl.Enable(gl.GL_BLEND);
            gl.BlendFunc(gl.GL_SRC_ALPHA, gl.GL_ONE_MINUS_SRC_ALPHA);
            gl.ClearColor(0, 0, 0, 1);

            form.MouseDown += (sender, e) => InputDispatcher.Instance.OnMouseDown(e);
            form.MouseMove += (sender, e) => InputDispatcher.Instance.OnMouseMove(e);
            form.MouseUp += (sender, e) => InputDispatcher.Instance.OnMouseUp(e);
            form.KeyDown += (sender, e) => InputDispatcher.Instance.OnKeyDown(e);

            myClock.Start();
            lastTime = 0;
        }

        public void Run(Scene scene)
        {
            runningScene = scene;
            scene.OnEnter();
            scene.OnEnterTransitionDidFinish();
        }

        /// <summary>
        /// The old scene leaves the stage before the new one enters.
        /// </summary>
        public void ReplaceScene(Scene scene)
        {
            Scene oldScene = runningScene;
            runningScene = scene;
            if (oldScene != null)
            {
                oldScene.OnExit();
            }
            scene.OnEnter();
            scene.OnEnterTransitionDidFinish();
        }

        /// <summary>
        /// One frame: timers and actions move on by the time since the last frame, then the scene
        /// and the HUD text are drawn and shown.
        /// </summary>
        public void MainLoop()
        {
            if (IsPaused || mySurface == IntPtr.Zero)
            {
                return;
            }

            double now = myClock.Elapsed.TotalSeconds;
            float dt = (float)(now - lastTime);
            lastTime = now;

            Scheduler.Instance.Tick(dt);

            gl.Clear(gl.GL_COLOR_BUFFER_BIT);
            gl.LoadIdentity();
            if (runningScene != null)
            {
                runningScene.Visit();
            }

            // The HUD text is laid out for the phone turned with its right edge up: 800 wide, 480
            // high, y down, from the portrait screen's top right corner.
            gl.PushMatrix();
            gl.Translatef(WindowSize.Width, WindowSize.Height, 0);
            gl.Rotatef(-90, 0, 0, 1);
            gl.Scalef(1, -1, 1);
            MessageRender.Instance.RenderMessage(dt);
            gl.PopMatrix();

            egl.SwapBuffers(myDisplay, mySurface);
        }

        /// <summary>
        /// Window pixels (y down) to GL points (y up); the same flip converts back.
        /// </summary>
        public CGPoint ConvertCoordinate(float x, float y)
        {
            return new CGPoint(x, WindowSize.Height - y);
        }

        public void Dispose()
        {
            if (myDisplay == IntPtr.Zero)
            {
                return;
            }
            egl.MakeCurrent(myDisplay, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
            egl.DestroyContext(myDisplay, myContext);
            egl.DestroySurface(myDisplay, mySurface);
            egl.Terminate(myDisplay);
            myDisplay = mySurface = myContext = IntPtr.Zero;
        }
    }
}

/*
 * Drives the one shared GameWindow through the engine's parts. Each test builds nodes on the
 * window's thread through Run, then advances time with Scheduler ticks or raises mouse events on
 * the form. It checks callback counts, logs or pixels read off the screen. Most tests first call
 * RunEmptyScene, so that what they add is all that is drawn and takes input. The window and
 * singletons such as Scheduler, MessageRender and InputDispatcher keep their state from test to
 * test, so tests undo what they register: timers are unscheduled, handlers removed and FShowSave
 * cleared.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Cocos2d;
using TowerDefense;
using Xunit;

namespace TowerDefense.Tests
{
    /// <summary>
    /// The engine's jobs: the start, the title, menus, HUD text, actions; and the rules under them.
    /// </summary>
    public class EngineTests
    {
        readonly GameWindow window = GameWindow.Instance;

        /// <summary>
        /// Runs an empty scene, so no earlier screen takes the input.
        /// </summary>
        Scene RunEmptyScene()
        {
            // RenderState is reset to eNone so that HUD text set up by an earlier test is not left
            // in place over the new scene.
            return window.Run(() =>
            {
                Director.Instance.MainLoop();
                Scene scene = new Scene();
                Director.Instance.ReplaceScene(scene);
                MessageRender.Instance.RenderState = eRenderState.eNone;
                return scene;
            });
        }

        /// <summary>
        /// Unlike GameWindow.Tick, this only advances the scheduler and draws no frame, so tests
        /// that use it read sprite or callback state rather than pixels.
        /// </summary>
        void Step(int count, float dt)
        {
            window.Run(() =>
            {
                for (int i = 0; i < count; i++)
                {
                    Scheduler.Instance.Tick(dt);
                }
            });
        }

        [Fact]
        public void StartClosesWithoutLicenceValue()
        {
            // The shared window uses GameFormWithoutCheck, which derives from Form rather than
            // GameForm, so this constructor runs only here; the form is expected to be disposed by
            // the time it returns.
            Assert.True(window.Run(() => new GameForm().IsDisposed));
        }

        [Fact]
        public void TitleMovesToStartScreenAfterOneSecondOrOnClick()
        {
            // The centre colour of each image file is the expected colour at window (20, 20);
            // AssertColor accepts a difference below 8 in each channel.
            Color title = GameWindow.ImageColor("Resources/start/title.jpg");
            Color start = GameWindow.ImageColor("Resources/start/startbk.jpg");

            window.RunTitle();
            // Ten steps of 0.05 s make 0.5 s, so the title is still up; twelve more reach 1.1 s,
            // past the one-second switch.
            window.Tick(10, 0.05f);
            GameWindow.AssertColor(title, window.PixelAt(20, 20));
            window.Tick(12, 0.05f);
            GameWindow.AssertColor(start, window.PixelAt(20, 20));

            // RunTitle replaces the scene again, so the second half starts from a fresh title; a
            // click at the window centre switches screens with no ticks at all.
            window.RunTitle();
            GameWindow.AssertColor(title, window.PixelAt(20, 20));
            window.Click(240, 400);
            GameWindow.AssertColor(start, window.PixelAt(20, 20));
        }

        [Fact]
        public void MenuItemFiresOnlyWhenPressedAndReleasedOnIt()
        {
            Scene scene = RunEmptyScene();
            int fired = 0;
            window.Run(() =>
            {
                MenuItemImage item = MenuItemImage.InitWithImages("Resources\\tower\\UI\\sell_normal.png",
                    "Resources\\tower\\UI\\sell_select.png", null, () => fired++, null);
                CocosMenu menu = CocosMenu.InitWithItems(item);
                menu.Position = new CGPoint(100, 100);
                scene.AddChild(menu);
            });

            // The item is drawn at window x 120..160, y 660..700.
            window.MouseDown(140, 680);
            // The press is on the item but the release at (300, 300) is outside it; the next pair
            // reverses this, so a release over the item is not enough on its own.
            window.MouseUp(300, 300);
            Assert.Equal(0, fired);
            window.MouseDown(300, 300);
            window.MouseUp(140, 680);
            Assert.Equal(0, fired);
            window.Click(140, 680);
            Assert.Equal(1, fired);
        }

        [Fact]
        public void MenuItemInScaledParentIsHitWhereItIsDrawn()
        {
            Scene scene = RunEmptyScene();
            int fired = 0;
            CocosNode parent = null;
            window.Run(() =>
            {
                MenuItemImage item = MenuItemImage.InitWithImages("Resources\\tower\\UI\\sell_normal.png",
                    "Resources\\tower\\UI\\sell_select.png", null, () => fired++, null);
                parent = new CocosNode();
                parent.Position = new CGPoint(100, 100);
                parent.Scale = 2;
                parent.AddChild(CocosMenu.InitWithItems(item));
                scene.AddChild(parent);
            });

            // Scaled by two from (100, 100), the 40x40 item covers window x 140..220, y 620..700.
            GameWindow.AssertColor(GameWindow.ImageColor("Resources/tower/UI/sell_normal.png"), window.PixelAt(210, 630));
            // (130, 690) is just left of x 140, outside the scaled item, while (210, 630) is
            // inside near the opposite corner.
            window.Click(130, 690);
            Assert.Equal(0, fired);
            window.Click(210, 630);
            Assert.Equal(1, fired);

            // A new size or anchor moves the drawing and the hit area alike: by 40, then 80 pixels.
            window.Run(() =>
            {
                parent.AnchorPoint = new CGPoint(0.5f, 0.5f);
                parent.ContentSize = new CGSize(40, 40);
            });
            // The area has moved 40 left and 40 down in window terms, to x 100..180 and y
            // 660..740, so (200, 640) now misses and (110, 730) hits.
            window.Click(200, 640);
            Assert.Equal(1, fired);
            window.Click(110, 730);
            Assert.Equal(2, fired);
            window.Run(() => parent.AnchorPoint = new CGPoint(1, 1));
            // At anchor (1, 1) the shift is the full 40 scaled by two, giving x 60..140 and y
            // 700..780; (170, 690) misses, and (70, 770) is checked both for the drawn colour and
            // for the hit.
            window.Click(170, 690);
            Assert.Equal(2, fired);
            GameWindow.AssertColor(GameWindow.ImageColor("Resources/tower/UI/sell_normal.png"), window.PixelAt(70, 770));
            window.Click(70, 770);
            Assert.Equal(3, fired);
        }

        [Fact]
        public void DragMenuActivatesWhileHeldAndStopsOnRelease()
        {
            Scene scene = RunEmptyScene();
            int activated = 0, stopped = 0;
            window.Run(() =>
            {
                MenuDragItem item = new MenuDragItem(new CGSize(50, 50), () => activated++, () => stopped++);
                item.Position = new CGPoint(100, 100);
                MenuDragItem disabled = new MenuDragItem(new CGSize(50, 50), () => activated++, () => stopped++);
                disabled.Position = new CGPoint(300, 100);
                disabled.IsEnabled = false;
                scene.AddChild(CocosDragMenu.InitWithDragItems(item, disabled));
            });

            // A click away from both items calls neither callback.
            window.Click(300, 300);
            Assert.Equal(0, activated + stopped);

            // (120, 670) is on the enabled item at x 100, and (320, 670) later is on the disabled
            // one at x 300. The press activates once, and each move while held calls the activate
            // callback again, so two moves bring the count to 3. Only the release calls the stop
            // callback.
            window.MouseDown(120, 670);
            Assert.Equal(1, activated);
            window.MouseMove(200, 300);
            window.MouseMove(210, 310);
            Assert.Equal(3, activated);
            Assert.Equal(0, stopped);
            window.MouseUp(210, 310);
            Assert.Equal(1, stopped);

            // A disabled item is neither started nor stopped.
            window.MouseDown(320, 670);
            window.MouseMove(330, 670);
            window.MouseUp(330, 670);
            Assert.Equal(3, activated);
            Assert.Equal(1, stopped);
        }

        /// <summary>
        /// Scans the half-open box x0..x1, y0..y1 column by column and returns at the first pixel
        /// that passes the test; an empty box gives false.
        /// </summary>
        static bool HasBright(Bitmap screen, int x0, int y0, int x1, int y1, System.Func<Color, bool> test)
        {
            for (int x = x0; x < x1; x++)
            {
                for (int y = y0; y < y1; y++)
                {
                    if (test(screen.GetPixel(x, y)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Blue is ignored, so white and yellow text both count as light.
        /// </summary>
        static bool Light(Color c)
        {
            return c.R > 150 && c.G > 150;
        }

        [Fact]
        public void HudTextIsDrawnInTheTurnedFrame()
        {
            RunEmptyScene();
            window.Run(() =>
            {
                // Money 80 and life 20 are the values to draw; eGameRunning selects the in-game
                // HUD.
                MessageRender.Instance.PlayerMoney = 80;
                MessageRender.Instance.BaseLife = 20;
                MessageRender.Instance.RenderState = eRenderState.eGameRunning;
            });
            using (Bitmap screen = window.Screen())
            {
                // Money at (60, 2) of the turned frame reads down the right edge from window y 60;
                // HP at (650, 2) from y 650. Lines run along y, so nothing shows left of them.
                Assert.True(HasBright(screen, 462, 60, 480, 100, Light));
                Assert.True(HasBright(screen, 462, 650, 480, 690, Light));
                Assert.False(HasBright(screen, 380, 40, 455, 120, Light));
            }

            window.Run(() =>
            {
                MessageRender.Instance.StartTime = 5;
                // With eGameWillBegin the countdown for StartTime 5 is drawn instead of the HUD.
                // It is expected as light pixels in the strip x 440..456, y 320..420.
                MessageRender.Instance.RenderState = eRenderState.eGameWillBegin;
            });
            using (Bitmap screen = window.Screen())
            {
                Assert.True(HasBright(screen, 440, 320, 456, 420, Light));
            }

            window.Run(() =>
            {
                MessageRender.Instance.InputName = "ANNA";
                // The typed name is looked for at x 330..346, left of where the HUD and countdown
                // text were found.
                MessageRender.Instance.RenderState = eRenderState.eInputName;
            });
            using (Bitmap screen = window.Screen())
            {
                Assert.True(HasBright(screen, 330, 320, 346, 360, Light));
            }

            // The high-score rows stand side by side, the highlighted one in yellow.
            window.Run(() =>
            {
                MessageRender.Instance.ScoreList = new List<ScoreAndName>
                {
                    new ScoreAndName("ANNA", "Field", 300, 0), new ScoreAndName("BOB", "Field", 200, 1)
                };
                // CurScore 0 selects ANNA's row. It must be yellow (red over 150, blue under 120)
                // at x 320..336. BOB's row at x 296..311 is light but not yellow.
                MessageRender.Instance.CurScore = 0;
                MessageRender.Instance.RenderState = eRenderState.eTopScore;
            });
            using (Bitmap screen = window.Screen())
            {
                System.Func<Color, bool> yellow = c => c.R > 150 && c.B < 120;
                Assert.True(HasBright(screen, 320, 154, 336, 200, yellow));
                Assert.False(HasBright(screen, 296, 154, 311, 200, yellow));
                Assert.True(HasBright(screen, 296, 154, 311, 200, Light));
            }

            // The screenshot notice fades with its last second.
            window.Run(() =>
            {
                MessageRender.Instance.RenderState = eRenderState.eNone;
                // With FShowSave at 2.0 the notice is at full strength, with strongly red pixels
                // (R over 200) at x 224..240.
                MessageRender.Instance.FShowSave = 2.0f;
            });
            using (Bitmap screen = window.Screen())
            {
                Assert.True(HasBright(screen, 224, 100, 240, 200, c => c.R > 200));
            }
            // Two frames of 0.6 s bring the 2.0 down to 0.8, inside the last second. The red is
            // then dimmed: still above 40, no longer above 200.
            window.Run(() => MessageRender.Instance.RenderMessage(0.6f));
            window.Run(() => MessageRender.Instance.RenderMessage(0.6f));
            using (Bitmap screen = window.Screen())
            {
                Assert.False(HasBright(screen, 224, 100, 240, 200, c => c.R > 200));
                Assert.True(HasBright(screen, 224, 100, 240, 200, c => c.R > 40));
            }
            // FShowSave is cleared so the notice is not drawn over the screens of later tests.
            window.Run(() => MessageRender.Instance.FShowSave = 0);
        }

        [Fact]
        public void SequenceRunsOnceAndAnimationsStepThroughFrames()
        {
            Scene scene = RunEmptyScene();
            int calls = 0;
            Sprite sprite = null, dying = null, restored = null;
            Texture2D frame0 = null, frame1 = null, original = null;
            window.Run(() =>
            {
                // The sequence waits 0.5 s and then calls once; the last asserts check that it
                // still has run only once after 1.95 s of ticks.
                scene.RunAction(Sequence.Actions(new Delay(0.5f), new CallFunction(sender => calls++)));

                sprite = Sprite.SpriteWithFile("Resources\\tower\\laser\\laserlevel1_0.png");
                dying = Sprite.SpriteWithFile("Resources\\tower\\laser\\laserlevel1_0.png");
                scene.AddChild(sprite);
                scene.AddChild(dying);
                restored = Sprite.SpriteWithFile("Resources\\tower\\laser\\laserlevel2_0.png");
                // original is read before any action changes the sprite, as the frame the
                // restoring run must return to.
                original = restored.DisplayFrame;
                scene.AddChild(restored);
                // Two frames of 0.1 s each make one run last 0.2 s.
                Animation animation = new Animation("fire", 0.1f);
                animation.AddFrameWithFileName("Resources\\tower\\laser\\laserlevel1_0.png");
                animation.AddFrameWithFileName("Resources\\tower\\laser\\laserlevel1_1.png");
                frame0 = animation.Frames[0];
                frame1 = animation.Frames[1];
                sprite.RunAction(new RepeatForever(new Animate(animation)));
                dying.RunAction(new Animate(animation, false));
                restored.RunAction(new Animate(animation));
            });

            // Three steps are 0.15 s, so the looping sprite has moved on to its second frame.
            Step(3, 0.05f);
            Assert.True(sprite.IsFrameDisplayed(frame1));
            Assert.Equal(0, calls);
            Step(2, 0.05f);
            Step(1, 0.05f);
            // The loop starts over; the single run stays on its last frame and ends, or goes back
            // to the sprite's own frame when it restores.
            Assert.True(sprite.IsFrameDisplayed(frame0));
            Assert.True(dying.IsFrameDisplayed(frame1));
            Assert.True(restored.IsFrameDisplayed(original));
            // The run that does not restore has ended and removed itself, so the sprite has no
            // running actions.
            Assert.Equal(0, window.Run(() => dying.NumberOfRunningActions()));
            // Three more steps bring the loop round to its second frame again.
            Step(3, 0.05f);
            Assert.True(sprite.IsFrameDisplayed(frame1));

            // After these ten steps, 0.95 s has been ticked in all and the delayed call has run;
            // twenty more steps show it does not repeat.
            Step(10, 0.05f);
            Assert.Equal(1, calls);
            Step(20, 0.05f);
            Assert.Equal(1, calls);
        }

        [Fact]
        public void SchedulerStartsTimersNextTickAndFiresWithTheTimeBuiltUp()
        {
            List<float> fired = new List<float>();
            CocosTimer timer = null;
            window.Run(() =>
            {
                timer = new CocosTimer(this, dt => fired.Add(dt), 0.5f);
                Scheduler.Instance.ScheduleTimer(timer);
                Scheduler.Instance.Tick(0.2f);
                Scheduler.Instance.Tick(0.2f);
                Scheduler.Instance.Tick(0.2f);
                Scheduler.Instance.Tick(0.2f);
                Scheduler.Instance.UnscheduleTimer(timer);
                Scheduler.Instance.Tick(0.2f);
            });

            // The tick that adds the timer only starts its clock.
            Assert.Single(fired);
            // The next three ticks build up 0.2, 0.4 and 0.6 s. The first total at or past 0.5
            // fires once, with the whole 0.6 rather than 0.5. The fifth tick comes after
            // unscheduling and adds nothing.
            Assert.Equal(0.6f, fired[0], 3);
            // Scheduling the same timer twice throws ArithmeticException, which Run passes back
            // unchanged; the timer may still be scheduled from the first call, so it is removed
            // afterwards.
            Assert.Throws<System.ArithmeticException>(() => window.Run(() =>
            {
                Scheduler.Instance.ScheduleTimer(timer);
                Scheduler.Instance.ScheduleTimer(timer);
            }));
            window.Run(() => Scheduler.Instance.UnscheduleTimer(timer));
        }

        [Fact]
        public void DisplayModeFieldsKeepToTheirOwnBytes()
        {
            devicemodeW mode = new devicemodeW();
            // Names longer than 32 characters read back cut to 32. dmSize, dmSpecVersion and
            // dmLogPixels keep 192 and 0, showing the extra characters did not spill into
            // neighbouring fields.
            mode.dmDeviceName = new string('d', 40);
            mode.dmFormName = new string('f', 50);
            Assert.Equal(new string('d', 32), mode.dmDeviceName);
            Assert.Equal(new string('f', 32), mode.dmFormName);
            Assert.Equal(192, mode.dmSize);
            Assert.Equal(0, mode.dmSpecVersion);
            Assert.Equal(0, mode.dmLogPixels);

            // A value with the top bit set, read as a uint from byte offset 172, checks that
            // dmPelsWidth is stored there and keeps its full unsigned value.
            mode.dmPelsWidth = 0x80000000;
            Assert.Equal(0x80000000, (uint)mode.Get(typeof(uint), 172));
        }

        /// <summary>
        /// Logs its name on each mouse down and returns a fixed result at a fixed Priority, so the
        /// log shows the order in which the dispatcher tries handlers and where it stops.
        /// </summary>
        class RecordingLayer : Layer
        {
            readonly int myPriority;
            readonly EventHandleValue myResult;
            readonly List<string> myLog;
            readonly string myName;

            public RecordingLayer(string name, int priority, EventHandleValue result, List<string> log)
            {
                myName = name;
                myPriority = priority;
                myResult = result;
                myLog = log;
            }

            public override int Priority
            {
                get { return myPriority; }
            }

            public override EventHandleValue OnMouseDown(MouseEventArgs args)
            {
                myLog.Add(myName);
                return myResult;
            }
        }

        [Fact]
        public void DispatcherGoesByPriorityUntilOneHandles()
        {
            RunEmptyScene();
            List<string> log = new List<string>();
            RecordingLayer[] layers = window.Run(() => new[]
            {
                new RecordingLayer("two", 2, EventHandleValue.EventIgnore, log),
                new RecordingLayer("zero", 0, EventHandleValue.EventIgnore, log),
                new RecordingLayer("one", 1, EventHandleValue.EventHandled, log),
                new RecordingLayer("late", 2, EventHandleValue.EventIgnore, log),
                new RecordingLayer("off", 0, EventHandleValue.EventHandled, log)
            });
            window.Run(() =>
            {
                foreach (RecordingLayer layer in layers)
                {
                    layer.SetInputHandlerEnable(true);
                }
                // zero is added a second time directly; the log below holds it once, so the
                // duplicate is not called twice.
                InputDispatcher.Instance.AddHandler(layers[1]);
                // off has priority 0 and would handle the event, but with IsInputEnabled false it
                // never appears in the log.
                layers[4].IsInputEnabled = false;
            });

            window.MouseDown(10, 10);
            // Lowest priority goes first: zero (0) ignores the press, then one (1) handles it and
            // ends the walk, so two and late are not asked.
            Assert.Equal(new[] { "zero", "one" }, log);

            log.Clear();
            window.Run(() => layers[2].SetInputHandlerEnable(false));
            window.MouseDown(10, 10);
            // With one disabled, zero is followed by both priority-2 layers, two before late, all
            // ignoring.
            Assert.Equal(new[] { "zero", "two", "late" }, log);

            window.Run(() =>
            {
                foreach (RecordingLayer layer in layers)
                {
                    // Every layer is removed, including the one already disabled, so none of them
                    // takes clicks in later tests.
                    InputDispatcher.Instance.RemoveHandler(layer);
                }
            });
        }
    }
}

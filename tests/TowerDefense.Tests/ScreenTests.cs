/*
 * Plays the game end to end through the shared GameWindow, clicking, dragging and ticking at
 * window pixel coordinates the way a player does. After each step a test checks either a pixel's
 * colour against a resource image or the state of the engine, map, layer and message singletons.
 * Two helpers reach the start screen from the title and drag a tower from a side-bar slot onto the
 * map. All tests drive one window and one set of singletons, so each test builds the screen it
 * needs itself: it calls StartGame(0, 0), or deletes the save first when Continue or the save file
 * matters.
 */
using System;
using System.Drawing;
using System.IO;
using Cocos2d;
using TowerDefense;
using Xunit;

namespace TowerDefense.Tests
{
    /// <summary>
    /// The screens and the flow of play, driven with clicks the way a player does.
    /// </summary>
    public class ScreenTests
    {
        /// <summary>
        /// This is the single shared instance, so every test drives the same game and sees what
        /// earlier tests left in its singletons.
        /// </summary>
        readonly GameWindow window = GameWindow.Instance;

        // Window pixels of the side bar's slots, the zoom bar and the map cell (2, 7).
        const int BarX = 33, QuitY = 133, SpeedY = 199, PauseY = 265, MiniGunY = 331, RadioY = 661;
        /// <summary>
        /// Besides being the drop point for a tower at cell (2, 7), this point is also where a
        /// click opens that tower's pop-up.
        /// </summary>
        const int CellX = 180, CellY = 360;

        /// <summary>
        /// Gives the colour GameWindow.ImageColor reads from a resource image; tests compare it
        /// with PixelAt to tell which screen or button is showing.
        /// </summary>
        Color Screen(string file)
        {
            return GameWindow.ImageColor(file);
        }

        /// <summary>
        /// The click in the middle dismisses the title; from the start screen the tests then use
        /// (250, 400) for Continue, (160, 400) for About and (340, 400) for level select.
        /// </summary>
        void ToStartScreen()
        {
            window.RunTitle();
            window.Click(240, 400);
        }

        /// <summary>
        /// Presses on the slot at BarX, moves to 10 pixels left of the target and then onto it, and
        /// releases there, so the drop lands exactly on (x, y).
        /// </summary>
        void DragTower(int slotY, int x, int y)
        {
            window.MouseDown(BarX, slotY);
            window.MouseMove(x - 10, y);
            window.MouseMove(x, y);
            window.MouseUp(x, y);
        }

        [Fact]
        public void StartScreenButtonsDoTheirJobs()
        {
            GameWindow.DeleteSave();
            // With the save deleted, the start screen is identified by the colour at (20, 20) and
            // Continue has nothing to load.
            ToStartScreen();
            Color start = Screen("Resources/start/startbk.jpg");
            GameWindow.AssertColor(start, window.PixelAt(20, 20));

            // Without a saved game Continue does nothing.
            window.Click(250, 400);
            GameWindow.AssertColor(start, window.PixelAt(20, 20));

            window.Click(160, 400);
            GameWindow.AssertColor(Screen("Resources/start/about.jpg"), window.PixelAt(20, 20));
            // A click anywhere on the About page, here (300, 300), returns to the start screen.
            window.Click(300, 300);
            GameWindow.AssertColor(start, window.PixelAt(20, 20));

            window.Click(340, 400);
            GameWindow.AssertColor(Screen("Resources/ui/LevelSelect/back.jpg"), window.PixelAt(20, 20));
        }

        [Fact]
        public void LevelSelectStartsTheChosenGameAndGoesBack()
        {
            GameWindow.DeleteSave();
            ToStartScreen();
            window.Click(340, 400);
            // (428, 685) backs out of level select to the start screen.
            window.Click(428, 685);
            GameWindow.AssertColor(Screen("Resources/start/startbk.jpg"), window.PixelAt(20, 20));

            window.Click(340, 400);
            // Picks the map at (330, 530) and the hard level at (166, 378).
            window.Click(330, 530);
            window.Click(166, 378);
            // Pressed and dragged off, a choice is dropped and the screen shows the one kept.
            window.MouseDown(330, 270);
            window.MouseUp(240, 760);
            window.MouseDown(85, 315);
            window.MouseUp(240, 760);
            Assert.NotEqual(Screen("Resources/ui/LevelSelect/endless.jpg"), window.PixelAt(85, 315));
            GameWindow.AssertColor(Screen("Resources/ui/LevelSelect/hard.jpg"), window.PixelAt(166, 378));
            GameWindow.AssertColor(Screen("Resources/ui/LevelSelect/mapSelect.png"), window.PixelAt(330, 530));
            // The button at (113, 592) starts a game with the kept choices: map index 1, level 1,
            // not endless.
            window.Click(113, 592);
            Assert.Equal(1, GameEngine.Instance.MapIndex);
            Assert.Equal(1, GameEngine.Instance.GameLevel);
            Assert.False(GameEngine.Instance.EndLessGame);

            ToStartScreen();
            window.Click(340, 400);
            // Choosing endless and starting gives map index 0 with EndLessGame set.
            window.Click(85, 315);
            window.Click(113, 592);
            Assert.Equal(0, GameEngine.Instance.MapIndex);
            Assert.True(GameEngine.Instance.EndLessGame);
        }

        [Fact]
        public void HelpShowsUntilClickedThenCountdownThenWaves()
        {
            GameWindow.DeleteSave();
            ToStartScreen();
            window.Click(340, 400);
            window.Click(113, 592);
            window.Tick(1, 0.05f);
            // The help image name goes through LangManager, so the expected colour follows the
            // current language.
            string help = LangManager.Instance.EncodeResFile("Resources/ui/help", "jpg");
            GameWindow.AssertColor(Screen(help), window.PixelAt(300, 500));
            Assert.Equal(eRenderState.eGameHelp, MessageRender.Instance.RenderState);
            // Two seconds of play (20 ticks of 0.1) under the help page spawn no enemies, so waves
            // wait for the click.
            window.Tick(20, 0.1f);
            Assert.Empty(GameMap.Instance.EnemyList);

            window.Click(240, 400);
            GameWindow.AssertColor(Screen("Resources/map/map1.jpg"), window.PixelAt(400, 500));
            Assert.Equal(eRenderState.eGameWillBegin, MessageRender.Instance.RenderState);
            // After the click the game passes from eGameWillBegin to eGameRunning, and only then
            // do enemies appear.
            Assert.True(window.TickUntil(() => MessageRender.Instance.RenderState == eRenderState.eGameRunning, 10));
            Assert.True(window.TickUntil(() => GameMap.Instance.EnemyList.Count > 0, 5));
        }

        [Fact]
        public void SideBarPlacesAffordableTowersAndTogglesSpeedAndPause()
        {
            window.StartGame(0, 0);
            int money = GameEngine.Instance.PlayerMoney;

            // With the starting money, dragging the Radio slot onto the free cell places nothing.
            DragTower(RadioY, CellX, CellY);
            Assert.Empty(GameMap.Instance.TowerList);

            DragTower(MiniGunY, CellX, CellY);
            Tower tower = Assert.Single(GameMap.Instance.TowerList);
            Assert.Equal(TowerType.MiniGun, tower.GetTowerType());
            Assert.Equal(2, tower.GridX);
            Assert.Equal(7, tower.GridY);
            // The MiniGun's Price is taken from the money read before the drag.
            Assert.Equal(money - tower.Price, GameEngine.Instance.PlayerMoney);

            // Just left of the map's middle line is the cell on its left.
            DragTower(MiniGunY, 230, CellY);
            Assert.Contains(GameMap.Instance.TowerList, t => t.GridX == 3 && t.GridY == 7);

            window.Click(BarX, SpeedY);
            // The speed button toggles FastTime between 1 and 2.
            Assert.Equal(2.0f, GameEngine.Instance.FastTime);
            window.Click(BarX, SpeedY);
            Assert.Equal(1.0f, GameEngine.Instance.FastTime);

            window.Click(BarX, PauseY);
            Assert.True(GameEngine.Instance.IsPauseGame);
            // Waits for the snap state to become eEable, as the camera test also does before using
            // the camera button.
            Assert.True(window.TickUntil(() => GameLayer.Instance.MainMenu.eSnapState == GameMainMenu.SnapState.eEable, 2));
            window.Click(BarX, PauseY);
            Assert.False(GameEngine.Instance.IsPauseGame);
        }

        [Fact]
        public void ZoomBarZoomsAndTheZoomedMapDrags()
        {
            window.StartGame(0, 0);
            window.Click(300, 15);
            // The zoom bar's right button at (300, 15) sets the map scale to 1.5.
            Assert.Equal(1.5f, GameMap.Instance.ScaleX);

            window.MouseDown(240, 400);
            window.MouseMove(260, 420);
            window.MouseMove(300, 460);
            window.MouseUp(300, 460);
            // A 60-pixel drag right and down moves the map from (240, 400) to (300, 340): x grows
            // by 60 while y shrinks by 60, because the map's y runs opposite to the window's.
            Assert.Equal(300, GameMap.Instance.Position.X);
            Assert.Equal(340, GameMap.Instance.Position.Y);

            // The left button at (180, 15) restores scale 1 and re-centres the map at (240, 400).
            window.Click(180, 15);
            Assert.Equal(1.0f, GameMap.Instance.ScaleX);
            Assert.Equal(240, GameMap.Instance.Position.X);
            Assert.Equal(400, GameMap.Instance.Position.Y);
        }

        [Fact]
        public void TowerPopUpUpgradesAndSellsZoomedIn()
        {
            window.StartGame(0, 0);
            DragTower(MiniGunY, CellX, CellY);
            Tower tower = GameMap.Instance.TowerList[0];

            // Above the tower: sell at window y 300..340, upgrade at 220..260.
            window.Click(CellX, CellY);
            Assert.True(GameLayer.Instance.TowerMenu.Visible);
            int money = GameEngine.Instance.PlayerMoney;
            // The upgrade price is read before the click, because the tower's level changes with
            // it.
            int upgrade = tower.UpgradePrice;
            window.Click(CellX + 20, 240);
            Assert.Equal(1, tower.Level);
            Assert.Equal(money - upgrade, GameEngine.Instance.PlayerMoney);
            // After the first upgrade the tower is at Level 1, and its damage matches the setting
            // data for level 2.
            Assert.Equal(GameSetting.Instance.GetTowerData(TowerType.MiniGun, 2).MaxDamage, tower.MaxDamage);

            window.Click(CellX, CellY);
            window.Click(CellX + 20, 240);
            // A second upgrade gives Level 2, and the upgrade button then shows its disabled
            // image.
            Assert.Equal(2, tower.Level);

            // Zoomed by 1.5 about the centre, the tower stands at window (150, 340) and its pop-up
            // keeps its size on the screen.
            window.Click(300, 15);
            // Worked out: x = 240 + (180 − 240) × 1.5 = 150 and y = 400 + (360 − 400) × 1.5 = 340.
            window.Click(150, 340);
            GameWindow.AssertColor(Screen("Resources/tower/UI/levelup0_disable.png"), window.PixelAt(170, 220));
            window.Click(170, 220);
            // Clicking the disabled upgrade leaves the level at 2 and closes the pop-up.
            Assert.Equal(2, tower.Level);
            Assert.False(GameLayer.Instance.TowerMenu.Visible);
            money = GameEngine.Instance.PlayerMoney;
            window.Click(150, 340);
            // (170, 300) falls in the sell band of the pop-up; selling removes the tower and
            // refunds SellPrice.
            window.Click(170, 300);
            Assert.Empty(GameMap.Instance.TowerList);
            Assert.Equal(money + tower.SellPrice, GameEngine.Instance.PlayerMoney);
        }

        [Fact]
        public void CameraSavesScreenshotWhilePaused()
        {
            window.StartGame(0, 0);
            string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            // Counts the PNG files already in the Pictures folder so that exactly one new
            // screenshot can be detected; a missing folder counts as zero.
            int before = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.png").Length : 0;

            window.Click(BarX, PauseY);
            Assert.True(window.TickUntil(() => GameLayer.Instance.MainMenu.eSnapState == GameMainMenu.SnapState.eEable, 2));
            // The camera button sits beside the pause button at x 99 and is used once the pause
            // has fully taken effect.
            window.Click(99, PauseY);
            window.Tick(3, 0.05f);

            Assert.Equal(before + 1, Directory.GetFiles(folder, "*.png").Length);
            using (Bitmap screen = window.Screen())
            {
                bool notice = false;
                // Looks for a reddish pixel (red over 200, blue under 120) in the strip x
                // 224..239, y 100..199, where the save notice is drawn.
                for (int y = 100; y < 200 && !notice; y++)
                {
                    for (int x = 224; x < 240 && !notice; x++)
                    {
                        notice = screen.GetPixel(x, y).R > 200 && screen.GetPixel(x, y).B < 120;
                    }
                }
                Assert.True(notice);
            }
            // Clears the notice through window.Run, so later tests do not see it on screen.
            window.Run(() => MessageRender.Instance.FShowSave = 0);
        }

        [Fact]
        public void QuitAsksThenSavesAndContinueResumesPaused()
        {
            window.StartGame(0, 0);
            // The game is kept from the start of the second wave, once the first has left the field.
            Assert.True(window.TickUntil(() => GameEngine.Instance.WaveIndex >= 1, 120, 0.1f));
            Assert.True(window.TickUntil(() => GameMap.Instance.EnemyList.Count == 0, 120, 0.1f));
            Assert.True(window.TickUntil(() => GameMap.Instance.EnemyList.Count > 0, 30, 0.1f));

            // The idle bar has faded out; a click brings it back.
            window.Click(400, 600);
            window.Tick(1, 0.05f);
            // The Quit button pauses the game and shows the confirm box.
            window.Click(BarX, QuitY);
            Assert.True(GameEngine.Instance.IsPauseGame, "quit pauses");
            GameWindow.AssertColor(Screen("Resources/ui/confirm/QuitBack.png"), window.PixelAt(400, 700));
            // (240, 483) is No: the box closes and the pause stays.
            window.Click(240, 483);
            GameWindow.AssertColor(Screen("Resources/map/map1.jpg"), window.PixelAt(400, 700));
            Assert.True(GameEngine.Instance.IsPauseGame, "No keeps the pause");

            window.Click(BarX, QuitY);
            // (240, 593) is Yes: the game is saved to GameSaveFile and the start screen returns.
            window.Click(240, 593);
            GameWindow.AssertColor(Screen("Resources/start/startbk.jpg"), window.PixelAt(20, 20));
            Assert.True(File.Exists(GameEngine.GameSaveFile), "saved");

            // Continue loads the save into the Playing state but leaves the game paused.
            window.Click(250, 400);
            Assert.True(GameEngine.Instance.IsPauseGame, "resumed paused");
            Assert.Equal(GameState.Playing, GameEngine.Instance.GameState);
            GameWindow.AssertColor(Screen("Resources/map/map1.jpg"), window.PixelAt(400, 700));
        }

        [Fact]
        public void GameOverTakesNameShowsSavedTableAndReturnsForAnotherGame()
        {
            window.StartGame(0, 0);
            window.Run(() =>
            {
                // An empty table and one base life make the first enemy that gets through end the
                // game, with a score that enters the table.
                GameEngine.Instance.ScoreList.Clear();
                GameEngine.Instance.BaseLife = 1;
            });
            Assert.True(window.TickUntil(() => GameEngine.Instance.GameState == GameState.Over, 120, 0.1f));
            Assert.Equal(eRenderState.eInputName, MessageRender.Instance.RenderState);

            // Keys P and O, then OK.
            window.Click(278, 620);
            window.Click(278, 575);
            Assert.Equal("PO", MessageRender.Instance.InputName);
            // OK at (112, 400) stores the name and shows the score table with a current score of
            // 0.
            window.Click(112, 400);
            Assert.Equal(eRenderState.eTopScore, MessageRender.Instance.RenderState);
            Assert.Equal(0, MessageRender.Instance.CurScore);
            window.Run(() =>
            {
                GameEngine.Instance.ScoreList.Clear();
                // Reloading the table from storage shows that the name was saved, not only kept in
                // memory.
                GameEngine.Instance.LoadTopScore();
            });
            Assert.Equal("PO", Assert.Single(GameEngine.Instance.ScoreList).sName);

            window.Click(240, 400);
            GameWindow.AssertColor(Screen("Resources/start/startbk.jpg"), window.PixelAt(20, 20));

            // A second game draws like the first; a score off the table goes straight to it.
            window.StartGame(0, 0);
            // These colour checks show that the map and side bar are drawn again in a new game
            // after a finished one.
            GameWindow.AssertColor(Screen("Resources/map/map1.jpg"), window.PixelAt(400, 700));
            GameWindow.AssertColor(Screen("Resources/ui/mainUI/mainUI_0.png"), window.PixelAt(10, 120));
            window.Run(() =>
            {
                // Ten entries of 99999 put a zero score below the whole table, and setting base
                // life to 0 ends the game, so it goes straight to eTopScore with no name entry.
                for (int i = 0; i < 10; i++)
                {
                    GameEngine.Instance.ScoreList.Add(new ScoreAndName("TOP", "Field", 99999, 0));
                }
                GameEngine.Instance.BaseLife = 0;
            });
            Assert.Equal(eRenderState.eTopScore, MessageRender.Instance.RenderState);
            // Empties the table so that later tests start from no scores.
            window.Run(() => GameEngine.Instance.ScoreList.Clear());
        }

        [Fact]
        public void BarsFadeOutWithoutInputAndComeBackOnClick()
        {
            window.StartGame(0, 0);
            // With no input the side bar hides and UIState becomes eHideUI.
            Assert.True(window.TickUntil(() => !GameLayer.Instance.MainMenu.Visible, 10));
            Assert.Equal(eShowHideUI.eHideUI, GameEngine.Instance.UIState);

            window.Click(400, 600);
            // A click, then 1.5 seconds of ticks, bring the bar back.
            window.Tick(15, 0.1f);
            Assert.True(GameLayer.Instance.MainMenu.Visible);
            Assert.Equal(eShowHideUI.eShowUI, GameEngine.Instance.UIState);
        }

        [Fact]
        public void MusicPlaysDuringGameAndTowersSound()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            // Sounds are checked through their console messages, so the output is captured while
            // the game starts and a tower is placed.
            Console.SetOut(output);
            try
            {
                window.StartGame(0, 0);
                DragTower(MiniGunY, CellX, CellY);
            }
            finally
            {
                // Restored in finally, so a failed start does not leave the console captured for
                // other tests.
                Console.SetOut(console);
            }
            Assert.Contains("play music", output.ToString());
            // The background music bk.mod and the tower-install sound must both appear in the
            // captured output.
            Assert.Contains("bk.mod", output.ToString());
            Assert.Contains("TowerInstall.wav", output.ToString());
        }
    }
}

using System.IO;
using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// The start screen: a background and the New game, Continue and About buttons. The level
    /// select screen and the about screen are its children while they are up.
    /// </summary>
    class StartLayer : Layer
    {
        private Sprite myBackground;
        private CocosMenu myMenu;
        private MenuItemImage myNewGameItem;
        private MenuItemImage myContinueItem;
        private MenuItemImage myAboutItem;
        private LevelSelectLayer myLevelSelect;
        private AboutLayer myAboutLayer;

        public StartLayer()
        {
            CGPoint center = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);

            myBackground = Sprite.SpriteWithFile("Resources\\start\\startbk.jpg");
            myBackground.Position = center;
            AddChild(myBackground);

            myNewGameItem = MenuItemImage.InitWithImages("Resources\\start\\newgame_normal.png",
                "Resources\\start\\newgame_select.png", null, OnNewGame, null);
            myContinueItem = MenuItemImage.InitWithImages("Resources\\start\\continue_normal.png",
                "Resources\\start\\continue_select.png", "Resources\\start\\continue_disable.png", OnContinue, null);
            myAboutItem = MenuItemImage.InitWithImages("Resources\\start\\about_normal.png",
                "Resources\\start\\about_select.png", null, OnAbout, null);

            // Read with the phone turned, the buttons stand from the top: New game, Continue, About.
            myMenu = CocosMenu.InitWithItems(myAboutItem, myContinueItem, myNewGameItem);
            myMenu.Padding = 20;
            myMenu.Position = new CGPoint(center.X - 150, center.Y - 100);
            AddChild(myMenu, 1);

            // Continue is offered only while a saved game exists.
            myContinueItem.IsEnabled = File.Exists(GameEngine.GameSaveFile);

            myLevelSelect = new LevelSelectLayer();
            myLevelSelect.Position = center;
            myLevelSelect.Visible = false;
            AddChild(myLevelSelect, 2);

            HSSManager.Instance.Play(SoundId.ShowTitle);
        }

        /// <summary>
        /// Turns the buttons on or off while a child screen is up.
        /// </summary>
        public void EnableUI(bool bEnable)
        {
            myMenu.SetInputHandlerEnable(bEnable);
        }

        /// <summary>
        /// Starts the map and level chosen on the level select screen and shows the play screen.
        /// </summary>
        public void StartNewGame()
        {
            GameEngine.Instance.EndLessGame = GameEngine.Instance.GameLevel == 2;
            GameEngine.Instance.PlayerWin = false;

            Scene scene = new Scene();
            scene.AddChild(GameLayer.Instance);
            GameEngine.Instance.StartGame();
            Director.Instance.ReplaceScene(scene);
        }

        public void HideAbout()
        {
            if (myAboutLayer != null)
            {
                myAboutLayer.OnExit();
                Children.Remove(myAboutLayer);
                myAboutLayer = null;
            }
            EnableUI(true);
        }

        private void OnNewGame()
        {
            HSSManager.Instance.Play(SoundId.MenuSound);
            myLevelSelect.Active();
        }

        private void OnContinue()
        {
            HSSManager.Instance.Play(SoundId.MenuSound);

            Scene scene = new Scene();
            scene.AddChild(GameLayer.Instance);
            GameEngine.Instance.ResumeGame();
            Director.Instance.ReplaceScene(scene);
        }

        private void OnAbout()
        {
            HSSManager.Instance.Play(SoundId.MenuSound);

            myAboutLayer = new AboutLayer();
            myAboutLayer.Position = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            AddChild(myAboutLayer, 3);
            EnableUI(false);
        }
    }
}

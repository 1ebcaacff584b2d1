/*
 * Shows a modal yes/no quit prompt over the game. The constructor builds the two-button menu
 * hidden, LoadTex creates or recreates the background picture, and Active shows both and pauses
 * play. While the layer is visible, its mouse handlers mark every press, move and release as
 * handled. Yes saves the game and returns to the start screen; No hides the prompt and restores
 * playing input.
 */
using Cocos2d;
using System.Windows.Forms;


namespace TowerDefense
{
    internal class ConfirmLayer : Layer
    {
        private Sprite myBackBmp;
        private CocosMenu confirmMenu;
        private MenuItemImage myNoItem;
        private MenuItemImage myYesItem;

        public ConfirmLayer()
        {
            // Each menu item takes the callback to run when it is chosen: the yes item runs Quit
            // and the no item runs BackToGame.
            myNoItem = MenuItemImage.InitWithImages("Resources\\ui\\confirm\\NoNormal.png", "Resources\\ui\\confirm\\NoSelect.png", null, BackToGame, null);
            myYesItem = MenuItemImage.InitWithImages("Resources\\ui\\confirm\\YesNormal.png", "Resources\\ui\\confirm\\YesSelect.png", null, Quit, null);
            
            confirmMenu = CocosMenu.InitWithItems(myYesItem, myNoItem);
            AddChild(confirmMenu, 1);
            confirmMenu.Visible = false;
            // The position scales with the window; for example, a 480-wide, 800-high window puts
            // the menu at about (160, 146).
            confirmMenu.Position = new CGPoint(Director.Instance.WindowSize.Width / 4 + 40, Director.Instance.WindowSize.Height / 3 - 120);
            confirmMenu.Padding = 50;
            confirmMenu.Alignment = MenuAlignment.Vertical;
        }

        public void LoadTex()
        {
            // Any earlier background is detached and removed before a new one loads, so repeated
            // calls don't stack sprites.
            if (myBackBmp != null)
            {
                myBackBmp.Parent = null;
                Children.Remove(myBackBmp);
            }
            myBackBmp = Sprite.SpriteWithFile("Resources\\ui\\confirm\\QuitBack.png");
            AddChild(myBackBmp);
            myBackBmp.Position = new CGPoint(Director.Instance.WindowSize.Width / 2, Director.Instance.WindowSize.Height / 2);
        }

        /// <summary>
        /// Turns playing input off and flags the game as paused. BackToGame turns input back on but
        /// leaves the pause flag and the pause highlight as they were set here.
        /// </summary>
        public void Active()
        {
            Visible = true;
            confirmMenu.Visible = true;
            GameLayer.Instance.EnablePlayingInput(false);
            GameLayer.Instance.MainMenu.SetPauseState(true);
            GameEngine.Instance.IsPauseGame = true;
        }

        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            // Swallowing input while visible keeps taps from reaching the game underneath; when
            // the layer is hidden, the event passes on.
            if (Visible)
            {
                return EventHandleValue.EventHandled;
            }
            return EventHandleValue.EventIgnore;
        }
        public override EventHandleValue OnMouseMove(MouseEventArgs args)
        {
            if (Visible)
            {
                return EventHandleValue.EventHandled;
            }
            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            if (Visible)
            {
                return EventHandleValue.EventHandled;
            }
            return EventHandleValue.EventIgnore;
        }

        private void Quit()
        {
            Visible = false;
            confirmMenu.Visible = false;
            GameLayer.Instance.EnablePlayingInput(true);
            // The game is saved before leaving for the start screen; after that, touch state and
            // game state are reset to their initial values.
            GameEngine.Instance.SaveGame();
            GameLayer.Instance.QuitToStartLayer();
            GameLayer.Instance.TouchState = eTouchState.eBeforeShowHelp;
            GameEngine.Instance.GameState = GameState.Init;
        }

        private void BackToGame()
        {
            Visible = false;
            confirmMenu.Visible = false;
            GameLayer.Instance.EnablePlayingInput(true);
        }
    }
}

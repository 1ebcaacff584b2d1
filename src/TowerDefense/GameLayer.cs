using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// The play screen: the map, the side bar, the zoom bar, the quit dialog and, at game over, the
    /// name entry and the score table. It also handles the clicks and drags on the map itself.
    /// </summary>
    class GameLayer : Layer
    {
        #region 成员定义

        /// <summary>
        /// Seconds without input before the side bar and the zoom bar fade out.
        /// </summary>
        private const float HideUITime = 5.0f;

        /// <summary>
        /// A press that moves further than this many pixels is a drag, not a click.
        /// </summary>
        private const int DragDistance = 8;

        private static GameLayer instance = new GameLayer();

        private GameMainMenu myMainMenu;
        private ZoomMenu myZoomMenu;
        private ConfirmLayer myConfirmLayer;
        private InputNameLayer myInputNameLayer;
        private Sprite myHelpSprite;
        private Sprite myScoreBack;

        private bool bPressed;
        private bool bMoved;
        private Point myPressPos;
        private Point myLastPos;

        private bool bDragTower;
        private CGPoint myDragPos;

        private bool bScoreShown;
        private bool bTakeSnapShot;

        #endregion

        private GameLayer()
        {
            IsInputEnabled = true;

            GameMap.Instance.ContentSize = ContentSize;
            AddChild(GameMap.Instance);

            myMainMenu = new GameMainMenu();
            AddChild(myMainMenu, 2);

            myZoomMenu = new ZoomMenu();
            AddChild(myZoomMenu, 2);

            // While visible the dialog swallows the clicks meant for the map.
            myConfirmLayer = new ConfirmLayer();
            myConfirmLayer.IsInputEnabled = true;
            myConfirmLayer.Visible = false;
            AddChild(myConfirmLayer, 3);
        }

        public static GameLayer Instance
        {
            get { return instance; }
        }

        #region 公共属性

        public eTouchState TouchState { get; set; }

        public GameMainMenu MainMenu
        {
            get { return myMainMenu; }
        }

        public ScreenMenu TowerMenu
        {
            get { return GameMap.Instance.TowerMenu; }
        }

        public float NoRespondTime { get; set; }

        /// <summary>
        /// Set by the side bar once the camera button is out of the picture; the next frame is saved.
        /// </summary>
        public bool ShowSnapShotAni { get; set; }

        #endregion

        #region 公共方法

        /// <summary>
        /// Called every frame by the GameEngine, paused or not.
        /// </summary>
        public void Tick(float dt)
        {
            if (GameEngine.Instance.GameState != GameState.Playing)
            {
                return;
            }

            if (TouchState == eTouchState.eBeforeShowHelp)
            {
                myHelpSprite.Visible = true;
                TouchState = eTouchState.eShowHelp;
            }

            myMainMenu.Tick(dt);

            if (ShowSnapShotAni)
            {
                ShowSnapShotAni = false;
                bTakeSnapShot = true;
            }

            UpdateUIState(dt);
        }

        public void ResetLayerData()
        {
            GameMap.Instance.ResetMapScaleAndPos();
            NoRespondTime = 0;
            GameEngine.Instance.UIState = eShowHideUI.eShowUI;
            ShowSnapShotAni = false;
            bTakeSnapShot = false;
            bPressed = false;
            bDragTower = false;
            bScoreShown = false;
            myConfirmLayer.Visible = false;
            MessageRender.Instance.CurScore = -1;
        }

        /// <summary>
        /// Loads every texture of the screen again, since they are released when a scene exits. A
        /// new game shows its help picture first, and the bars take input once it is closed.
        /// </summary>
        public void ReLoadTex(bool bShowHelp)
        {
            myMainMenu.LoadTex();
            myMainMenu.ShowOrHideAllUI(true);
            myMainMenu.Opacity = 1;
            myZoomMenu.LoadTex();
            myZoomMenu.Visible = true;
            myZoomMenu.Opacity = 1;
            myConfirmLayer.LoadTex();

            if (myHelpSprite != null)
            {
                myHelpSprite.Parent = null;
                Children.Remove(myHelpSprite);
            }
            myHelpSprite = Sprite.SpriteWithFile(LangManager.Instance.EncodeResFile("Resources\\ui\\help", "jpg"));
            myHelpSprite.Position = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            myHelpSprite.Visible = bShowHelp;
            AddChild(myHelpSprite, 5);

            if (myScoreBack != null)
            {
                myScoreBack.Parent = null;
                Children.Remove(myScoreBack);
            }
            myScoreBack = Sprite.SpriteWithFile("Resources\\ui\\score\\scoreback.jpg");
            myScoreBack.Position = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            myScoreBack.Visible = false;
            AddChild(myScoreBack, 4);

            EnablePlayingInput(!bShowHelp);
        }

        /// <summary>
        /// Turns the side bar and the zoom bar on or off.
        /// </summary>
        public void EnablePlayingInput(bool bEnable)
        {
            myMainMenu.SetInputHandlerEnable(bEnable);
            myZoomMenu.SetInputHandlerEnable(bEnable);
        }

        /// <summary>
        /// A score that makes the top ten asks for a name first; otherwise the table shows at once.
        /// </summary>
        public void GameOver()
        {
            if (TouchState == eTouchState.eGameOver)
            {
                return;
            }
            TouchState = eTouchState.eGameOver;
            EnablePlayingInput(false);
            HideLevelUpAndSellUI();

            if (GameEngine.Instance.IsInTopScore())
            {
                myInputNameLayer = new InputNameLayer();
                myInputNameLayer.Position = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);
                AddChild(myInputNameLayer, 5);
            }
            else
            {
                ShowScoreLay();
            }
        }

        /// <summary>
        /// Shows the high-score table and saves it.
        /// </summary>
        public void ShowScoreLay()
        {
            if (myInputNameLayer != null)
            {
                myInputNameLayer.OnExit();
                Children.Remove(myInputNameLayer);
                myInputNameLayer = null;
            }

            GameEngine.Instance.SaveTopScore();
            MessageRender.Instance.ScoreList = GameEngine.Instance.ScoreList;
            MessageRender.Instance.RenderState = eRenderState.eTopScore;
            myScoreBack.Visible = true;
            bScoreShown = true;
        }

        public void UpdateUI(int nIndex)
        {
            myMainMenu.UpdateUI(nIndex);
        }

        public void ShowLevelUpAndSellUI()
        {
            GameMap.Instance.ShowTowerUI();
        }

        public void HideLevelUpAndSellUI()
        {
            GameMap.Instance.ResetSelUnitData();
        }

        public void ShowQuitConfirm()
        {
            myConfirmLayer.Active();
        }

        public void GameFastForward()
        {
            GameEngine.Instance.FastTime = 2.0f;
        }

        public void GameRunNormal()
        {
            GameEngine.Instance.FastTime = 1.0f;
        }

        public void GamePause()
        {
            GameEngine.Instance.IsPauseGame = true;
        }

        public void GameUnPause()
        {
            GameEngine.Instance.IsPauseGame = false;
        }

        /// <summary>
        /// Dragging a tower slot off the side bar: moves over the map show where it would stand.
        /// </summary>
        public void SetTouchAddTower(int eType)
        {
            GameMap.Instance.eTowerType = (TowerType)eType;
            TouchState = eTouchState.eAddTower;
            bDragTower = true;
        }

        /// <summary>
        /// Ends a tower drag: the tower is placed where the drag last showed it, if it may stand
        /// there.
        /// </summary>
        public void SetTouchMoveMapOrDeleteUnit()
        {
            if (bDragTower)
            {
                bDragTower = false;
                GameMap.Instance.OnQuickAddUnit(myDragPos);
            }
            TouchState = eTouchState.eMoveMapOrSelectUnit;
        }

        public void QuitToStartLayer()
        {
            HSSManager.Instance.StopAllSounds();
            MessageRender.Instance.RenderState = eRenderState.eNone;

            Scene scene = new Scene();
            scene.AddChild(new StartLayer());
            Director.Instance.ReplaceScene(scene);
        }

        public void ZoomIn()
        {
            HideLevelUpAndSellUI();
            if (GameMap.Instance.ScaleX < 2)
            {
                GameMap.Instance.Scale = GameMap.Instance.ScaleX + 0.5f;
                GameMap.Instance.RecalculateMapPos(false);
            }
        }

        public void ZoomOut()
        {
            HideLevelUpAndSellUI();
            if (GameMap.Instance.ScaleX > 1)
            {
                GameMap.Instance.Scale = GameMap.Instance.ScaleX - 0.5f;
                GameMap.Instance.RecalculateMapPos(true);
            }
        }

        #endregion

        #region 输入处理

        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            NoRespondTime = 0f;
            bPressed = true;
            bMoved = false;
            myPressPos = myLastPos = new Point(args.X, args.Y);
            return EventHandleValue.EventHandled;
        }

        public override EventHandleValue OnMouseMove(MouseEventArgs args)
        {
            if (TouchState == eTouchState.eAddTower)
            {
                myDragPos = GameMap.Instance.InputPosToMapPos(args.X, args.Y);
                GameMap.Instance.OnDragMove(myDragPos);
                return EventHandleValue.EventHandled;
            }

            if (bPressed && TouchState == eTouchState.eMoveMapOrSelectUnit)
            {
                if (Math.Abs(args.X - myPressPos.X) > DragDistance || Math.Abs(args.Y - myPressPos.Y) > DragDistance)
                {
                    bMoved = true;
                }
                // Only a zoomed map can be moved; window y grows down, the map's y up.
                if (bMoved && GameMap.Instance.ScaleX > 1)
                {
                    GameMap.Instance.MoveScreen(GameMap.Instance.Position.X + args.X - myLastPos.X,
                        GameMap.Instance.Position.Y - (args.Y - myLastPos.Y));
                }
                myLastPos = new Point(args.X, args.Y);
                return EventHandleValue.EventHandled;
            }
            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            bool bClick = bPressed && !bMoved;
            bPressed = false;

            switch (TouchState)
            {
                case eTouchState.eShowHelp:
                    // Closing the help starts the countdown to the first wave.
                    myHelpSprite.Visible = false;
                    TouchState = eTouchState.eMoveMapOrSelectUnit;
                    MessageRender.Instance.RenderState = eRenderState.eGameWillBegin;
                    EnablePlayingInput(true);
                    break;
                case eTouchState.eGameOver:
                    if (bScoreShown)
                    {
                        bScoreShown = false;
                        TouchState = eTouchState.eBeforeShowHelp;
                        QuitToStartLayer();
                    }
                    break;
                case eTouchState.eAddTower:
                    myDragPos = GameMap.Instance.InputPosToMapPos(args.X, args.Y);
                    SetTouchMoveMapOrDeleteUnit();
                    break;
                case eTouchState.eMoveMapOrSelectUnit:
                    if (bClick)
                    {
                        GameMap.Instance.TrySelectOneUnit(GameMap.Instance.InputPosToMapPos(args.X, args.Y));
                    }
                    break;
            }
            return EventHandleValue.EventHandled;
        }

        #endregion

        /// <summary>
        /// A screenshot is read back right after the screen is drawn, before the HUD text.
        /// </summary>
        public override void Visit()
        {
            base.Visit();

            if (bTakeSnapShot)
            {
                bTakeSnapShot = false;
                SaveSnapShot();
            }
        }

        #region 私有方法

        /// <summary>
        /// Without input for HideUITime the bars fade out; any click (which sets NoRespondTime to 0)
        /// fades them in again.
        /// </summary>
        private void UpdateUIState(float dt)
        {
            NoRespondTime += dt;
            float fOpacity;
            switch (GameEngine.Instance.UIState)
            {
                case eShowHideUI.eShowUI:
                    if (NoRespondTime > HideUITime && TouchState == eTouchState.eMoveMapOrSelectUnit
                        && !GameEngine.Instance.IsPauseGame)
                    {
                        GameEngine.Instance.UIState = eShowHideUI.eHidingUI;
                    }
                    break;
                case eShowHideUI.eHidingUI:
                case eShowHideUI.eHideUI:
                    if (NoRespondTime < HideUITime)
                    {
                        myMainMenu.ShowOrHideAllUI(true);
                        myZoomMenu.Visible = true;
                        GameEngine.Instance.UIState = eShowHideUI.eShowingUI;
                    }
                    else if (GameEngine.Instance.UIState == eShowHideUI.eHidingUI)
                    {
                        fOpacity = Math.Max(0, myMainMenu.Opacity - dt);
                        myMainMenu.Opacity = myZoomMenu.Opacity = fOpacity;
                        if (fOpacity <= 0)
                        {
                            myMainMenu.ShowOrHideAllUI(false);
                            myZoomMenu.Visible = false;
                            GameEngine.Instance.UIState = eShowHideUI.eHideUI;
                        }
                    }
                    break;
                case eShowHideUI.eShowingUI:
                    fOpacity = Math.Min(1, myMainMenu.Opacity + dt);
                    myMainMenu.Opacity = myZoomMenu.Opacity = fOpacity;
                    if (fOpacity >= 1)
                    {
                        GameEngine.Instance.UIState = eShowHideUI.eShowUI;
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves what is on the screen as a PNG in the user's pictures folder.
        /// </summary>
        private void SaveSnapShot()
        {
            int width = (int)ContentSize.Width;
            int height = (int)ContentSize.Height;
            byte[] pixels = new byte[width * height * 4];
            gl.ReadPixels(0, 0, width, height, gl.GL_RGBA, gl.GL_UNSIGNED_BYTE, pixels);

            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                // GL rows start at the bottom and hold RGBA; the bitmap's start at the top.
                BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                byte[] row = new byte[width * 4];
                for (int y = 0; y < height; y++)
                {
                    int offset = (height - 1 - y) * width * 4;
                    for (int x = 0; x < row.Length; x += 4)
                    {
                        row[x] = pixels[offset + x + 2];
                        row[x + 1] = pixels[offset + x + 1];
                        row[x + 2] = pixels[offset + x];
                        row[x + 3] = 255;
                    }
                    System.Runtime.InteropServices.Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), row.Length);
                }
                bitmap.UnlockBits(data);

                string folder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                Directory.CreateDirectory(folder);
                bitmap.Save(Path.Combine(folder, "TowerDefense" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".png"), ImageFormat.Png);
            }

            HSSManager.Instance.Play(SoundId.SnapShot);
            MessageRender.Instance.FShowSave = 3.0f;
        }

        #endregion
    }
}

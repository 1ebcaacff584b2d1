/*
 * Runs the in-game toolbar down the left edge: a column of 66-pixel slots for quit, speed-up,
 * pause and six tower types, plus a camera button that slides out beside pause while the game is
 * paused. A press highlights a slot and, for an unlocked tower, starts a tower drag. A release on
 * the same slot toggles speed or pause or opens the quit prompt, and a release off the toolbar
 * ends a drag. The camera moves through SnapState values set by the handlers and by Tick, which
 * must run every frame. LoadTex must run before any member that touches the sprites.
 */
using Cocos2d;
using System.Windows.Forms;


namespace TowerDefense
{
    internal class GameMainMenu : Layer
    {
        private Sprite myPauseSel, mySpeedSel, myOtherSel, mySnapBtn;
        private Sprite[] mySpriteForMoney = new Sprite[7];

        /// <summary>
        /// Slot order down the column; each value is the row index returned by GetSelectItem, and
        /// eMiniGun through eRadio are the six tower slots.
        /// </summary>
        private enum SelectIndex
        {
            eQuit = 0,
            eSpeedUp,
            ePause,
            eMiniGun,
            eLaser,
            eRocket,
            eFire,
            eLight,
            eRadio,
            eNone,
        };

        /// <summary>
        /// eShowing slides the camera in and eEable accepts taps. eSelectHiding and eHiding are
        /// one-frame requests that Tick turns back into eHide.
        /// </summary>
        public enum SnapState
        {
            eHide = 0,
            eShowing,
            eEable,
            eSelectHiding,
            eHiding
        };

        private float ShowSnapTime;

        /// <summary>
        /// Slot pressed on the last mouse down; eNone means no press is pending.
        /// </summary>
        private SelectIndex eCurSelection = SelectIndex.eNone;
        /// <summary>
        /// Which of the seven strip images is shown. It also gates the tower slots: tower type t
        /// can be dragged only while this index is greater than t.
        /// </summary>
        private int nCurShowIndex;
        /// <summary>
        /// Top and bottom margin in screen pixels: 100 on an 800-high window, 20 otherwise.
        /// </summary>
        private float fYOffset;
        private const int ItemSize = 66;
        /// <summary>
        /// Top of the slot column in scene coordinates, where y grows upward. Slot n is centred at
        /// startPos.Y − 33 − 66n; for example, pause (n = 2) is at startPos.Y − 165.
        /// </summary>
        readonly CGPoint startPos = new CGPoint(33, Director.Instance.WindowSize.Height/2 + 297);

        public GameMainMenu()
        {
            fYOffset = Director.Instance.WindowSize.Height == 800 ? 100 : 20;
        }
        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                base.Opacity = value;
                // Passes the opacity to the overlay sprites and to the strip image now shown only;
                // hidden strip images keep theirs until UpdateUI copies it across.
                myPauseSel.Opacity = mySpeedSel.Opacity = myOtherSel.Opacity = mySnapBtn.Opacity = mySpriteForMoney[nCurShowIndex].Opacity = value;
            }
        }
        public override int Priority
        {
            get
            {
                return 1;
            }
        }
        public void SetPauseState(bool bPause)
        {
            // The quit prompt calls this with true, so the pause highlight shows while the prompt
            // holds the game paused.
            myPauseSel.Visible = bPause;
        }
        public void ShowOrHideAllUI(bool bVisible)
        {
            Visible = bVisible;
            mySpriteForMoney[nCurShowIndex].Visible = bVisible;
        }
        public void LoadTex()
        {
            // Each sprite is detached and removed before it is reloaded, so calling LoadTex again
            // swaps textures without stacking children.
            for (int i = 0; i < 7; ++i)
            {
                if (mySpriteForMoney[i] != null)
                {
                    mySpriteForMoney[i].Parent = null;
                    Children.Remove(mySpriteForMoney[i]);
                }
                mySpriteForMoney[i] = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\mainUI_" + i + ".png");
                mySpriteForMoney[i].Visible = false;
                // startPos.Y − 297 is Height/2, so the strip images are centred vertically.
                mySpriteForMoney[i].Position = new CGPoint(startPos.X, startPos.Y-297);
                AddChild(mySpriteForMoney[i]);
            }
            if (mySnapBtn != null)
            {
                mySnapBtn.Parent = null;
                Children.Remove(mySnapBtn);
            }
            mySnapBtn = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\camera.png");
            AddChild(mySnapBtn);
            mySnapBtn.Visible = false;
            // The camera starts fully transparent behind the pause slot; Tick later fades it in
            // and slides it out.
            mySnapBtn.Opacity = 0;
            mySnapBtn.Position = new CGPoint(startPos.X, startPos.Y- ItemSize/2-ItemSize * 2);
            
            if (myOtherSel != null)
            {
                myOtherSel.Parent = null;
                Children.Remove(myOtherSel);
            }
            myOtherSel = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\IconSelected.png");
            AddChild(myOtherSel);
            myOtherSel.Visible = false;

            if (myPauseSel != null)
            {
                myPauseSel.Parent = null;
                Children.Remove(myPauseSel);
            }
            myPauseSel = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\pauseSelect.png");
            AddChild(myPauseSel);
            myPauseSel.Visible = false;
            myPauseSel.Position = new CGPoint(startPos.X, startPos.Y - ItemSize / 2 - ItemSize * 2);

            if (mySpeedSel != null)
            {
                mySpeedSel.Parent = null;
                Children.Remove(mySpeedSel);
            }
            mySpeedSel = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\speedSelect.png");
            AddChild(mySpeedSel);
            mySpeedSel.Visible = false;
            mySpeedSel.Position = new CGPoint(startPos.X, startPos.Y - ItemSize / 2 - ItemSize);

            // After a reload the first strip image is shown, which locks every tower slot until
            // UpdateUI raises the index.
            nCurShowIndex = 0;
            mySpriteForMoney[nCurShowIndex].Visible = true;
        }
        public bool UpdateUI(int nIndex)
        {
            bool bRes = false;
            if (nCurShowIndex != nIndex)
            {
                bRes = true;
                for (int i = 0; i < 7; ++i)
                {
                    mySpriteForMoney[i].Visible = false;
                }
                // The incoming image takes the outgoing image's opacity so a fade in progress
                // carries over, and the outgoing image is reset to 1 for when it is shown again.
                // The method returns true only when the index changed.
                mySpriteForMoney[nIndex].Opacity = mySpriteForMoney[nCurShowIndex].Opacity;
                mySpriteForMoney[nCurShowIndex].Opacity = 1;
                mySpriteForMoney[nIndex].Visible = true;
                nCurShowIndex = nIndex;
            }
            return bRes;
        }
        public SnapState eSnapState
        {
            get;
            set;
        }
        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            if (!Visible)
            {
                // While the toolbar is hidden, a tap anywhere still retracts the camera.
                HideCamera();
                return EventHandleValue.EventIgnore;
            }
            // Any tap that reaches the toolbar resets GameLayer's NoRespondTime to zero.
            GameLayer.Instance.NoRespondTime = 0f;
            if (args.Button == MouseButtons.Left)
            {
                // The camera sits in the second column beside the pause slot, so it is tested
                // first. A hit queues eSelectHiding, which Tick turns into the snapshot request.
                if (SelectSnap(args.X, args.Y))
                {
                    mySnapBtn.Visible = false;
                    mySnapBtn.StopAllActions();
                    eSnapState = SnapState.eSelectHiding;
                    return EventHandleValue.EventHandled;
                }
                // Any other tap retracts the camera, including a tap on a slot.
                HideCamera();
                int nIndex = GetSelectItem(args.X, args.Y);
                if (nIndex == -1)
                {
                    return EventHandleValue.EventIgnore;
                }
                GameLayer.Instance.HideLevelUpAndSellUI();
                return DoWithMouseDown(nIndex);
            }
            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            // The press highlight is cleared on every release, even when the toolbar is hidden.
            if (myOtherSel.Visible)
            {
                myOtherSel.Visible = false;
            }
            if (!Visible)
            {
                return EventHandleValue.EventIgnore;
            }
            GameLayer.Instance.NoRespondTime = 0f;
            if (args.Button == MouseButtons.Left)
            {
                int nIndex = GetSelectItem(args.X, args.Y);
                return DoWithMouseUp(nIndex);
            }
            return EventHandleValue.EventIgnore;
        }

        private void HideCamera()
        {
            // Only a camera that is sliding out or usable is hidden; eHiding lets Tick reset its
            // opacity and position on the next frame.
            if (eSnapState == SnapState.eEable || eSnapState == SnapState.eShowing)
            {
                mySnapBtn.Visible = false;
                mySnapBtn.StopAllActions();
                eSnapState = SnapState.eHiding;
            }
        }

        private int GetSelectItem(int x, int y)
        {
            // Only x below 66 and y inside the margins count. For example, with fYOffset 100, y =
            // 250 gives (250 − 100) / 66 = 2, the pause slot.
            if(x >= ItemSize || y < fYOffset || y > Director.Instance.WindowSize.Height - fYOffset)
            {
                return -1;
            }
            y -= (int)fYOffset;
            return y / ItemSize;
        }
        
        private bool SelectSnap(int x, int y)
        {
            if (eSnapState != SnapState.eEable)
            {
                return false;
            }

            y -= (int)fYOffset;

            // Accepts the second column, x from 66 to 132, and row 2 once the margin is removed;
            // with fYOffset 100, y = 250 gives row 2.
            if (x > 2 * ItemSize || x < ItemSize || y < 0 || y > Director.Instance.WindowSize.Height)
            {
                return false;
            }
            y /= ItemSize;
            if (y == 2)
            {
                return true;
            }
            return false;
        }
        private EventHandleValue DoWithMouseDown(int nSelect)
        {
            SelectIndex select = (SelectIndex)nSelect;
            myOtherSel.Visible = true;
            // Moves the highlight onto the pressed slot, using the same row spacing as the other
            // sprites.
            myOtherSel.Position = new CGPoint(startPos.X, startPos.Y - ItemSize / 2 - nSelect * ItemSize);
            switch (select)
            {
                // Quit, speed and pause do nothing on press; they act on the matching release in
                // DoWithMouseUp.
                case SelectIndex.eQuit:
                    break;
                case SelectIndex.eSpeedUp:
                    break;
                case SelectIndex.ePause:
                    break;
                default:
                    {
                        // Counting from the first tower slot turns a slot index into a tower type, 0
                        // to 5.
                        if (nCurShowIndex > nSelect - (int)SelectIndex.eMiniGun)
                        {
                            DragActivehandler(nSelect - (int)SelectIndex.eMiniGun);
                        }
                    }
                    break;
            }
            // Recorded even for a locked tower slot, so a later release off the toolbar still
            // resets touch to map moving.
            eCurSelection = select;
            return EventHandleValue.EventHandled;
        }
        private EventHandleValue DoWithMouseUp(int nSelect)
        {
            EventHandleValue eRes = EventHandleValue.EventIgnore;
            if (nSelect == -1)
            {
                // A release off the toolbar after pressing a tower slot ends the drag and returns
                // touch to map moving.
                if (eCurSelection >= SelectIndex.eMiniGun && eCurSelection <= SelectIndex.eRadio)
                {
                    GameLayer.Instance.TouchState = eTouchState.eMoveMapOrSelectUnit;
                    DragStophandler();
                    eRes = EventHandleValue.EventHandled;
                }
            }
            else
            {
                SelectIndex select = (SelectIndex)nSelect;
                switch (select)
                {
                    case SelectIndex.eQuit:
                        // Each action fires only when the press and the release land on the same
                        // slot.
                        if (eCurSelection == SelectIndex.eQuit)
                        {
							GameLayer.Instance.ShowQuitConfirm();
						}
                        myOtherSel.Visible = false;
                        break;
                    case SelectIndex.eSpeedUp:
                        if (eCurSelection == SelectIndex.eSpeedUp)
                        {
                            mySpeedSel.Visible = !mySpeedSel.Visible;
                            if (mySpeedSel.Visible)
                            {
                                mySpeedSel.Visible = true;
                                GameLayer.Instance.GameFastForward();
                            }
                            else
                            {
                                mySpeedSel.Visible = false;
                                GameLayer.Instance.GameRunNormal();
                            }
                        }
                        break;
                    case SelectIndex.ePause:
                        if (eCurSelection == SelectIndex.ePause)
                        {
                            myPauseSel.Visible = !myPauseSel.Visible;
                            if (myPauseSel.Visible)
                            {
                                myPauseSel.Visible = true;
                                // Pausing starts the camera slide from behind the pause slot at
                                // scale 1; Tick takes over the animation from there.
                                eSnapState = SnapState.eShowing;
                                ShowSnapTime = 0f;
                                mySnapBtn.Scale = 1;
                                mySnapBtn.Visible = true;
                                mySnapBtn.Position = new CGPoint(startPos.X, startPos.Y - ItemSize / 2 - ItemSize * 2);
                                GameLayer.Instance.GamePause();
                            }
                            else
                            {
                                myPauseSel.Visible = false;

                                GameLayer.Instance.GameUnPause();
                            }
                        }
                        break;
                }
                // Any release on the toolbar puts touch back into map-moving mode.
                GameLayer.Instance.TouchState = eTouchState.eMoveMapOrSelectUnit;
                eRes = EventHandleValue.EventHandled;
            }
            // Cleared after every release, so each release needs its own press.
            eCurSelection = SelectIndex.eNone;
            return eRes;
        }

        public void Tick(float dt)
        {
            // bSnapShot is set on the tick that handles eSelectHiding and hides the button, so the
            // snapshot request is raised on the following tick.
            if (bSnapShot && !mySnapBtn.Visible)
            {
                bSnapShot = false;
                GameLayer.Instance.ShowSnapShotAni = true;
            }
            switch (eSnapState)
            {
                case SnapState.eShowing:
                    {
                        // Over about 0.7 s the camera fades in at 1.42 per second and slides right
                        // at 93.72 pixels per second, reaching roughly 0.99 opacity and 66 pixels,
                        // one slot width. It then snaps to exactly one slot to the right at full
                        // opacity and pulses between scales 1.2 and 0.8, taking 0.6 s each way.
                        if (ShowSnapTime > 0.7f)
                        {
                            eSnapState = SnapState.eEable;
                            mySnapBtn.Opacity = 1;
                            mySnapBtn.Visible = true;
                            mySnapBtn.Position = new CGPoint(startPos.X + ItemSize, startPos.Y - ItemSize / 2 - ItemSize * 2);
                            RepeatForever repeat = new RepeatForever(Sequence.Actions(new ScaleTo(0.6f, 1.2f), new ScaleTo(0.6f, 0.8f)));
                            mySnapBtn.RunAction(repeat);
                        }
                        else
                        {
                            ShowSnapTime += dt;
                            mySnapBtn.Opacity += 1.42f * dt;
                            mySnapBtn.Position = new CGPoint(mySnapBtn.Position.X + 93.71999f * dt, mySnapBtn.Position.Y);
                        }
                    }
                    break;
                // The camera was tapped: it is reset the same way as in eHiding, and bSnapShot is
                // set so the next tick raises the snapshot.
                case SnapState.eSelectHiding:
                    {
                        mySnapBtn.Visible = false;
                        mySnapBtn.Opacity = 0;
                        mySnapBtn.Position = new CGPoint(startPos.X, startPos.Y - ItemSize / 2 - ItemSize * 2);
                        eSnapState = SnapState.eHide;
                        ShowSnapTime = 0f;
                        bSnapShot = true;
                    }
                    break;
                case SnapState.eHiding:
                    {
                        mySnapBtn.Visible = false;
                        mySnapBtn.Opacity = 0;
                        mySnapBtn.Position = new CGPoint(startPos.X, startPos.Y - ItemSize / 2 - ItemSize * 2);
                        eSnapState = SnapState.eHide;
                        ShowSnapTime = 0f;
                    }
                    break;
                case SnapState.eEable:
                    break;
            }
        }
        /// <summary>
        /// Set when the camera was tapped, and cleared by Tick once the snapshot request has been
        /// passed to GameLayer.
        /// </summary>
        private bool bSnapShot;
        /// <summary>
        /// eType is the tower type, 0 to 5, counted from the first tower slot.
        /// </summary>
        private void DragActivehandler(int eType)
        {
            GameLayer.Instance.SetTouchAddTower(eType);
        }
        private void DragStophandler()
        {
            GameLayer.Instance.SetTouchMoveMapOrDeleteUnit();
        }
    }
}

/*
 * Runs the zoom control at the top centre of the screen: a background picture with two
 * pressed-state images, where index 0 zooms out and index 1 zooms in. A press hides the background
 * and shows the pressed image. The release restores the background and zooms only if it lands on
 * the same half. LoadTex must run before the handlers or the Opacity setter, because they use the
 * sprites it creates.
 */
using Cocos2d;
using System.Windows.Forms;


namespace TowerDefense
{
    internal class ZoomMenu : Layer
    {
        private const int ItemSizeWidth = 122;
        private const int ItemSizeHeight = 15;
        /// <summary>
        /// Scene coordinates grow upward, so Height − 10 sits near the top edge, matching the touch
        /// test of y ≤ 30 measured from the top.
        /// </summary>
        readonly CGPoint startPos = new CGPoint(Director.Instance.WindowSize.Width / 2, Director.Instance.WindowSize.Height - 10);

        private Sprite myZoomBack;
        private Sprite[] myZoomTex = new Sprite[2];

        public override float Opacity
        {
            get
            {
                return base.Opacity;
            }
            set
            {
                base.Opacity = value;
                // Sets the same opacity on the background and both pressed images, so LoadTex must
                // have created them first.
                myZoomTex[0].Opacity = myZoomTex[1].Opacity = myZoomBack.Opacity = value;
            }
        }

        public override int Priority
        {
            get
            {
                return 1;
            }
        }

        /// <summary>
        /// Half pressed on the last mouse down, 0 or 1, or -1 when no press is pending.
        /// </summary>
        private int nCurSel = -1;

        public void LoadTex()
        {
            if (myZoomBack != null)
            {
                myZoomBack.Parent = null;
                Children.Remove(myZoomBack);
            }
            myZoomBack = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\zoomInOut.png");
            myZoomBack.Position = new CGPoint(startPos.X, startPos.Y);
            AddChild(myZoomBack);

            // zoom0 and zoom1 overlay the background at the same spot with z-order 1.
            for (int i = 0; i <= 1; ++i)
            {
                if (myZoomTex[i] != null)
                {
                    myZoomTex[i].Parent = null;
                    Children.Remove(myZoomTex[i]);
                }
                myZoomTex[i] = Sprite.SpriteWithFile("Resources\\ui\\mainUI\\zoom" + i + ".png");
                AddChild(myZoomTex[i], 1);
                myZoomTex[i].Visible = false;
                myZoomTex[i].Position = new CGPoint(startPos.X, startPos.Y);
            }
            // Clears any press left pending from before the reload.
            nCurSel = -1;
        }

        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            if (!Visible)
            {
                return EventHandleValue.EventIgnore;
            }
            GameLayer.Instance.NoRespondTime = 0f;
            if (args.Button == MouseButtons.Left)
            {
                int nIndex = GetSelectItem(args.X, args.Y);
                if (nIndex == -1)
                {
                    return EventHandleValue.EventIgnore;
                }
                return DoWithMouseDown(nIndex);
            }
            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            if (!Visible)
            {
                return EventHandleValue.EventIgnore;
            }
            GameLayer.Instance.NoRespondTime = 0f;
            if (args.Button == MouseButtons.Left)
            {
                // On every left release the pressed image is hidden and the background restored,
                // whether or not the release hits a half.
                if (nCurSel != -1)
                {
                    myZoomTex[nCurSel].Visible = false;
                }
                myZoomBack.Visible = true;
                int nIndex = GetSelectItem(args.X, args.Y);
                if (nIndex != -1)
                {
                    DoWithMouseUp(nIndex);
                    nCurSel = -1;
                    return EventHandleValue.EventHandled;
                }
                nCurSel = -1;
            }
            return EventHandleValue.EventIgnore;
        }

        private int GetSelectItem(int x, int y)
        {
            // Accepts only the top 30 pixels between x 110 and Width − 120, then maps x to a half
            // in 122-pixel steps. For example, x = 150 gives (150 − 118) / 122 = 0, zoom out, and
            // x = 250 gives 132 / 122 = 1, zoom in. x = 111 gives −7 / 122, which integer division
            // truncates to 0.
            if (x <= 110 || x >= Director.Instance.WindowSize.Width - 120 || y > 30) 
            {
                return -1;
            }
            x -= ItemSizeWidth - 4;
            x = x / ItemSizeWidth;
            return x;
        }
        private EventHandleValue DoWithMouseDown(int nSelect)
        {
            nCurSel = nSelect;
            myZoomBack.Visible = false;
            myZoomTex[nCurSel].Visible = true;
            // Pressing the zoom control also puts touch back into map-moving mode.
            GameLayer.Instance.TouchState = eTouchState.eMoveMapOrSelectUnit;
            return EventHandleValue.EventHandled;
        }
        private EventHandleValue DoWithMouseUp(int nSelect)
        {
            // A release with no matching press, such as one that follows a reload, zooms nothing
            // but is still reported as handled.
            if (nCurSel == nSelect)
            {
                if (nCurSel == 0)
                {
                    GameLayer.Instance.ZoomOut();
                }
                else
                {
                    GameLayer.Instance.ZoomIn();
                }
            }
            GameLayer.Instance.TouchState = eTouchState.eMoveMapOrSelectUnit;
            return EventHandleValue.EventHandled;
        }
    }
}

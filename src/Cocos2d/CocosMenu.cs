/*
 * Lays out a row or column of image buttons and turns left mouse presses into button activations.
 * A press finds the item under the cursor through ItemForPoint, records it through SelectItem and
 * highlights it. Moves are claimed while that press lasts, and a release over the same item calls
 * its Activate. The field selectedItem is the only state the three mouse handlers share, so
 * nothing fires unless a press comes before the release. Layout, hit tests and opacity all cast
 * children to MenuItemImage, so every child is expected to be one.
 */
using System.Windows.Forms;

namespace Cocos2d
{
    class CocosMenu : Layer
    {
        #region 属性声明

        //菜单的排序方式
        protected MenuAlignment alignment = MenuAlignment.Horizontal;
        /// <summary>
        /// The item pressed and not yet released. It is null when no press is pending or when the
        /// pressed item was disabled.
        /// </summary>
        protected MenuItemImage selectedItem;
        /// <summary>
        /// Gap in node units that the layout methods add after each item.
        /// </summary>
        protected float padding;
        protected float myOpacity = 1.0f;

        #endregion

        #region 构造、析构函数
        public CocosMenu()
        {
            // Needed so the mouse handlers below receive events.
            IsInputEnabled = true;
        }
        #endregion

        #region 公共属性
        public override int Priority
        {
            get
            {
                return 1;
            }
        }

        public MenuAlignment Alignment
        {
            get { return alignment; }
            // Setting Alignment or Padding re-runs the layout at once, so items move even after
            // the menu is built.
            set
            {
                alignment = value;
                AlignMenuItems();
            }
        }

        public float Padding
        {
            get { return padding; }
            set
            {
                padding = value;
                AlignMenuItems();
            }
        }
        #endregion

        #region 公共方法
        //获得一个菜单，并把传进去的MenuItem都加到上面
        public static CocosMenu InitWithItems(params MenuItemImage[] items)
        {
            CocosMenu menu = new CocosMenu();
            // Items are added in argument order, which is also the order used for layout and hit
            // tests.
            foreach (MenuItemImage item in items)
            {
                menu.AddChild(item);
            }
            menu.AlignMenuItems();

            return menu;
        }

        //排序菜单的图标按钮
        public void AlignMenuItems()
        {
            // Any other MenuAlignment value leaves the items where they are.
            switch (alignment)
            {
                case MenuAlignment.Vertical:
                    AlignItemsVertically();
                    break;
                case MenuAlignment.Horizontal:
                    AlignItemsHorizontally();
                    break;
            }

        }

        /// <summary>
        /// Stacks items upward from y = 0, centred on x = 0. An item's centre sits half its scaled
        /// height above the running offset, and the offset then grows by the full scaled height
        /// plus padding. Two items 40 high with ScaleY 1 and padding 10 land at y = 20 and y = 70.
        /// </summary>
        protected void AlignItemsVertically()
        {
            float pos = 0;
            foreach (MenuItemImage item in Children)
            {
                item.Position = new CGPoint(0, pos + item.ContentSize.Height * item.ScaleY / 2);
                pos += item.ContentSize.Height * item.ScaleY + padding;
            }
        }

        /// <summary>
        /// Same walk along X. With widths 60 and 40, ScaleX 1 and padding 5, the centres fall at x
        /// = 30 and x = 85.
        /// </summary>
        protected void AlignItemsHorizontally()
        {
            float pos = 0;
            foreach (MenuItemImage item in Children)
            {
                item.Position = new CGPoint(pos + item.ContentSize.Width * item.ScaleX / 2, 0);
                pos += item.ContentSize.Width * item.ScaleX + padding;
            }
        }

        /// <summary>
        /// Moves the pending press to item. Pressing the already selected item does nothing;
        /// otherwise the old item loses its highlight first. A null or disabled item leaves no
        /// selection. It never sets IsSelected to true itself, because OnMouseDown does that.
        /// </summary>
        protected void SelectItem(MenuItemImage item)
        {
            if (selectedItem != null)
            {
                if (selectedItem == item)
                {
                    return;
                }
                else//如果原有控制值，则值为未触发
                {
                    selectedItem.IsSelected = false;
                    selectedItem = null;
                }
            }

            if (item != null && item.IsEnabled == true)
            {
                selectedItem = item;
            }
        }

        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            if (Visible == false)
            {
                return EventHandleValue.EventIgnore;
            }

            if (args.Button == MouseButtons.Left)
            {
                MenuItemImage item = ItemForPoint(args.X, args.Y);
                SelectItem(item);

                if (selectedItem != null && selectedItem.Visible == true)
                {
                    selectedItem.IsSelected = true;
                    return EventHandleValue.EventHandled;
                }
            }

            return EventHandleValue.EventIgnore;
        }

        /// <summary>
        /// While a press is pending, every move is reported as handled.
        /// </summary>
        public override EventHandleValue OnMouseMove(MouseEventArgs args)
        {
            if (Visible == false)
            {
                return EventHandleValue.EventIgnore;
            }

            if (selectedItem != null)
            {
                return EventHandleValue.EventHandled;
            }

            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            if (Visible == false)
            {
                return EventHandleValue.EventIgnore;
            }

            if (args.Button == MouseButtons.Left)
            {
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = false;
                    // The hit test is repeated at release, so pressing an item and releasing
                    // somewhere else cancels the press without activating it.
                    MenuItemImage item = ItemForPoint(args.X, args.Y);

                    //鼠标按下时和抬起时在同一个单元的text范围内，就为触发
                    if (item == selectedItem && selectedItem.Visible == true)
                    {
                        selectedItem.Activate();
                    }

                    // Cleared after every left release that had a pending press, whether or not it
                    // activated.
                    selectedItem = null;
                    return EventHandleValue.EventHandled;
                }
            }
            
            return EventHandleValue.EventIgnore;
        }

        public override float Opacity
        {
            get
            {
                return myOpacity;
            }
            set
            {
                // The stored value is pushed to each child, and the as-cast expects every child to
                // be a MenuItemImage.
                myOpacity = value;

                MenuItemImage curNode;
                foreach (CocosNode itemNode in Children)
                {
                    curNode = itemNode as MenuItemImage;
                    curNode.Opacity = myOpacity;
                }
            }
        }
        #endregion

        #region 私有、保护方法
        //获得鼠标点击时，所在的菜单格子
        protected MenuItemImage ItemForPoint(int x, int y)
        {
            // Mouse coordinates are converted once to the Director's coordinate space and then
            // into each item's own space, where the item covers (0, 0) to its width and height.
            // The first child in child order whose box holds the point wins, and null means the
            // point is on no item.
            CGPoint window = Director.Instance.ConvertCoordinate(x, y);

            foreach (MenuItemImage itemNode in Children)
            {
                CGPoint gl = itemNode.ConvertToSelfSpace(window);
                CGRect frame = itemNode.Rect;
                CGRect thisRect = new CGRect(0, 0, frame.Width, frame.Height);

                if(thisRect.ContainPoint(gl))
                {
                    return itemNode;
                }
            }
            return null;
        }
        #endregion
    }
}

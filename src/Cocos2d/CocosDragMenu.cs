/*
 * A layer of draggable menu items that lays its children out in a row or column and reacts to
 * mouse presses on them. A left press hit-tests the children, remembers the one under the cursor
 * in selectedItem, marks it selected and activates it. Every mouse move while that item stays
 * selected activates it again, and the left release stops it, clears its selection and forgets it.
 * Handlers return EventHandled only when they acted on a selected item, and an invisible menu
 * ignores all input. The code casts every child to MenuDragItem.
 */
using System.Windows.Forms;

namespace Cocos2d
{
    //level menu
    class CocosDragMenu : Layer
    {
        protected MenuDragItem selectedItem;//only valid when begin dragging

        //menu support
        protected MenuAlignment alignment;
        float myOpacity = 1.0f;
        float padding = 5;


        protected CGPoint uiPosition;//The 'top,left' position of Menu

        public CocosDragMenu()
        {
            IsInputEnabled = true;
        }

        public override int Priority
        {
            get
            {
                return 1;
            }
        }


        /// <summary>
        /// Setting opacity pushes the same value to each child item; reading it returns the menu's
        /// own stored value.
        /// </summary>
        public override float Opacity
        {
            get { return myOpacity; }
            set
            {
                myOpacity = value;
                MenuDragItem item;
                foreach (CocosNode node in Children)
                {
                    item = node as MenuDragItem;
                    item.Opacity = myOpacity;
                }
            }
        }

        /// <summary>
        /// Changing Alignment or Padding re-lays out the current children. Items added later are
        /// not positioned until one of these is set again.
        /// </summary>
        public MenuAlignment Alignment
        {
            get { return alignment; }
            set
            {
                alignment = value;
                AlignMenuItems();
            }
        }

        public float Padding { get { return padding; } set { padding = value; AlignMenuItems(); } }

        public CGPoint UIPos { get { return uiPosition; } set { uiPosition = value; } }

        public static CocosDragMenu InitWithDragItems(params MenuDragItem[] items)
        {
            CocosDragMenu menu = new CocosDragMenu();
            foreach (MenuDragItem item in items)
            {
                menu.AddChild(item);
            }
            return menu;
        }

        void AlignMenuItems()
        {
            switch (alignment)
            {
                case MenuAlignment.Vertical:
                    AlignItemsVertically();
                    break;
                case MenuAlignment.Horizontal:
                    AlignItemsHorizontally();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Stacks items upward from y = 0, each centred on its scaled height, with padding between
        /// them. Two items of height 20 at scale 1 with padding 5 get centres at y 10 and 35.
        /// </summary>
        void AlignItemsVertically()
        {
            //Position of Y
            float posY = 0;
            foreach (MenuDragItem item in Children)
            {
                item.Position = new CGPoint(0, posY + item.ContentSize.Height * item.ScaleY / 2);
                posY += item.ContentSize.Height * item.ScaleY + padding;
            }
        }


        /// <summary>
        /// Uses the same scheme along x, and y stays 0.
        /// </summary>
        void AlignItemsHorizontally()
        {
            //Position of X
            float posX = 0;
            foreach (MenuDragItem item in Children)
            {
                item.Position = new CGPoint(posX + item.ContentSize.Width * item.ScaleX / 2, 0);
                posX += item.ContentSize.Width * item.ScaleX + padding;
            }
        }

        /// <summary>
        /// selectedItem is set even when no item was hit or the item is disabled. Callers check
        /// IsSelected before treating it as a drag.
        /// </summary>
        void DragItemBegin(MenuDragItem item)
        {
            selectedItem = item;
            if (item != null && item.IsEnabled)
            {
                item.IsSelected = true;
                item.Activate();
            }
        }

        /// <summary>
        /// Requires a non-null selectedItem; OnMouseUp only calls this after checking that.
        /// </summary>
        void DragItemEnd()
        {
            selectedItem.Stop();
            selectedItem.IsSelected = false;
            selectedItem = null;
        }

        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            if (!Visible)
            {
                return EventHandleValue.EventIgnore;
            }
            if (args.Button == MouseButtons.Left)
            {
                MenuDragItem item = ItemForPoint(args.X, args.Y);
                DragItemBegin(item);
                if (selectedItem != null && selectedItem.Visible && selectedItem.IsSelected)
                {
                    return EventHandleValue.EventHandled;
                }
            }
            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseMove(MouseEventArgs args)
        {
            if (!Visible)
            {
                return EventHandleValue.EventIgnore;
            }
            if (selectedItem != null && selectedItem.Visible && selectedItem.IsSelected)
            {
                selectedItem.Activate();
            }
            return EventHandleValue.EventIgnore;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            if (!Visible)
            {
                return EventHandleValue.EventIgnore;
            }
            if (args.Button == MouseButtons.Left && selectedItem != null && selectedItem.Visible && selectedItem.IsSelected)
            {
                DragItemEnd();
                return EventHandleValue.EventHandled;
            }
            return EventHandleValue.EventIgnore;
        }

        /// <summary>
        /// Converts window coordinates through the Director, then tests each child's rectangle in
        /// the child's own space, starting from (0,0). The first child in Children order that
        /// contains the point wins; if none does, the result is null.
        /// </summary>
        MenuDragItem ItemForPoint(int x, int y)
        {
            CGPoint point = Director.Instance.ConvertCoordinate(x, y);
            foreach (MenuDragItem item in Children)
            {
                CGPoint local = item.ConvertToSelfSpace(point);
                CGRect rect = item.Rect;
                CGRect r = new CGRect(0, 0, rect.Width, rect.Height);
                if (r.ContainPoint(local))
                {
                    return item;
                }
            }
            return null;
        }
    }
}

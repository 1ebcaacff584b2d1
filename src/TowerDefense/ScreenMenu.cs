/*
 * Adapts the menu for the tower pop-up, where pressing or releasing outside its buttons also
 * closes the level-up and sell UI and clears the map's tower selection. Down and up share
 * selectedItem as in the base class. A press on a button is claimed, and a release over the same
 * button activates it. A release with no press pending hides the menu.
 */
using System.Windows.Forms;
using Cocos2d;

namespace TowerDefense
{
    class ScreenMenu : Cocos2d.CocosMenu
    {
        #region 构造、析构函数
        public ScreenMenu()
            : base()
        {
        }
        #endregion

        #region 公共方法
        //获得一个菜单，并把传进去的MenuItem都加到上面
        public static ScreenMenu InitWithItems(params MenuItemImage[] items)
        {
            // Same as the base InitWithItems, but it builds a ScreenMenu, which a static method
            // inherited from the base cannot return.
            ScreenMenu menu = new ScreenMenu();

            foreach (MenuItemImage item in items)
            {
                menu.AddChild(item);
            }
            menu.AlignMenuItems();

            return menu;
        }
        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            if (Visible == false)
            {
                return EventHandleValue.EventIgnore;
            }

            if (args.Button == MouseButtons.Left)
            {
                // Unlike the base class, the item is not highlighted here and its Visible flag is
                // not checked.
                MenuItemImage item = ItemForPoint(args.X, args.Y);

                SelectItem(item);

                if (selectedItem != null)
                {
                    return EventHandleValue.EventHandled;
                }
                else
                {
                    // A press on no enabled item closes the tower UI but still returns
                    // EventIgnore.
                    GameLayer.Instance.HideLevelUpAndSellUI();
                    GameMap.Instance.ResetSelUnitData();
                }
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
                //如果点的范围不包含菜单范围，则设为不可视
                if (selectedItem != null)
                {
                    selectedItem.IsSelected = false;
                    MenuItemImage item = ItemForPoint(args.X, args.Y);

                    //鼠标按下时和抬起时在同一个单元的text范围内，就为触发
                    if (item == selectedItem)
                    {
                        selectedItem.Activate();
                    }
                    else//如果不符合，则有用户的插入
                    {
                        // Releasing away from the pressed button closes the tower UI instead of
                        // activating it.
                        GameLayer.Instance.HideLevelUpAndSellUI();
                        GameMap.Instance.ResetSelUnitData();
                    }

                    // Cleared after either outcome, and the release is reported as handled.
                    selectedItem = null;
                    return EventHandleValue.EventHandled;
                }
                else
                {
                    //不符合上面的，就是没碰到菜单
                    Visible = false;
                }
            }
            
            return EventHandleValue.EventIgnore;
        }
        #endregion
    }
}

/*
 * A sized menu item node holding two optional handlers: Activate calls the first only while
 * IsEnabled is true, and Stop calls the second with no such check; a null handler is skipped.
 */
namespace Cocos2d
{
    enum MenuAlignment { None, Vertical, Horizontal }

    public delegate void MenuItemSelecthandler();

    public delegate void MenuItemUnSelecthandler();

    /// <summary>
    /// An item of a CocosDragMenu: Activate runs while it is pressed or dragged, Stop when it is
    /// released.
    /// </summary>
    class MenuDragItem : CocosNode
    {
        public MenuDragItem(CGSize size, MenuItemSelecthandler activateHandler, MenuItemUnSelecthandler stopHandler)
        {
            ContentSize = size;
            // Items start enabled; IsSelected keeps its default of false.
            IsEnabled = true;
            ActivateHandler = activateHandler;
            StopHandler = stopHandler;
        }

        public bool IsEnabled { get; set; }

        public bool IsSelected { get; set; }

        public MenuItemSelecthandler ActivateHandler { get; set; }

        public MenuItemUnSelecthandler StopHandler { get; set; }

        public void Activate()
        {
            if (IsEnabled && ActivateHandler != null)
            {
                ActivateHandler();
            }
        }

        /// <summary>
        /// Stop does not look at IsEnabled, so an item disabled after Activate still gets its stop
        /// handler.
        /// </summary>
        public void Stop()
        {
            if (StopHandler != null)
            {
                StopHandler();
            }
        }
    }
}

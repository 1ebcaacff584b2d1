/*
 * A clickable image button that draws one of three sprites by state. It shows the select image
 * while selected and the normal image otherwise. When disabled, it shows the disable image, or the
 * normal one if no disable image was given. InitWithImages builds the item, Activate and
 * UnActivate call the stored handlers only while the item is enabled, and opacity is applied
 * across all its sprites.
 */
using System;

namespace Cocos2d
{
    //single button node , for other node , such as MenuItemLabel and MenuItemToggle
    class MenuItemImage : CocosNode
    {
        bool isSelected;
        bool isEnabled;
        Sprite normalImage;
        Sprite selectImage;
        Sprite disableImage;

        public MenuItemImage()
        {
            IsSelected = false;
            IsEnabled = true;
        }

        /// <summary>
        /// The normal and select images are required and throw ArgumentNullException for an empty
        /// name or a null sprite. The disable image is optional and only checked when a name is
        /// given. The item's size is taken from the normal image.
        /// </summary>
        public static MenuItemImage InitWithImages(String normalImgName,String selectImgName, String disableImgName, MenuItemSelecthandler selecthandler, MenuItemUnSelecthandler unSelecthandler)
        {
            MenuItemImage menu = new MenuItemImage();
            if (String.IsNullOrEmpty(normalImgName))
            {
                throw new ArgumentNullException("normalImgName");
            }
            menu.normalImage = Sprite.SpriteWithFile(normalImgName);

            if (menu.normalImage == null)
            {
                throw new ArgumentNullException("NormalImg");
            }

            if (String.IsNullOrEmpty(selectImgName))
            {
                throw new ArgumentNullException("selectImgName");
            }
            menu.selectImage = Sprite.SpriteWithFile(selectImgName);

            if (menu.selectImage == null)
            {
                throw new ArgumentNullException("SelectImg");
            }
            if (!String.IsNullOrEmpty(disableImgName))
            {
                menu.disableImage = Sprite.SpriteWithFile(disableImgName);

                if (menu.disableImage == null)
                {
                    throw new ArgumentNullException("DisableImg");
                }
            }
            menu.ContentSize = menu.normalImage.ContentSize;
            menu.SelectHandler = selecthandler;
            menu.UnSelectHandler = unSelecthandler;
            return menu;
        }

        public bool IsSelected
        {
            get
            {
                return isSelected;
            }
            set
            {
                isSelected = value;
            }
        }
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                isEnabled = value;
            }
        }

        public MenuItemSelecthandler SelectHandler { get; set; }

        public MenuItemUnSelecthandler UnSelectHandler { get; set; }

        /// <summary>
        /// Finds the bottom-left corner from Position and AnchorPoint. Position (100, 50), size
        /// 40×20 and anchor (0.5, 0.5) give a rectangle at (80, 40) of 40×20.
        /// </summary>
        public override CGRect Rect
        {
            get
            {
                return new CGRect(Position.X - ContentSize.Width * AnchorPoint.X, Position.Y - ContentSize.Height * AnchorPoint.Y, ContentSize.Width, ContentSize.Height);
            }
        }


        /// <summary>
        /// Does nothing while disabled or with no handler set; whether the item is selected is not
        /// checked.
        /// </summary>
        public void Activate()
        {
            if (IsEnabled && SelectHandler!=null)
            {
                SelectHandler();
            }
        }

        public void UnActivate()
        {
            if (IsEnabled && UnSelectHandler!=null)
            {
                UnSelectHandler();
            }
        }

        #region CocosNode Overwrite Members
        public override void Draw()
        {
            if (IsEnabled)
            {
                if (IsSelected)
                {
                    selectImage.Draw();
                }
                else
                {
                    normalImage.Draw();
                }
            }
            else
            {
                if (disableImage != null)
                {
                    disableImage.Draw();
                }
                else
                {
                    if (normalImage!=null)
                    {
                        normalImage.Draw();
                    }
                }
            }
        }
        #endregion CocosNode Overwrite Members


        /// <summary>
        /// The getter reads the normal image alone. The setter keeps the sprites in step, skipping
        /// the optional disable image when it is absent.
        /// </summary>
        public override float Opacity
        {
            get
            {
                return normalImage.Opacity;
            }
            set
            {
                normalImage.Opacity = value;
                selectImage.Opacity = value;
                if (disableImage != null)
                {
                    disableImage.Opacity = value;
                }
            }
        }
    }
}

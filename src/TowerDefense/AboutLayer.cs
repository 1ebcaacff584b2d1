/*
 * Full-screen about page: it shows the about image, consumes every mouse press, and on release
 * asks its parent StartLayer to hide it.
 */
using Cocos2d;
using System.Windows.Forms;

namespace TowerDefense
{
    class AboutLayer : Layer
    {
        public AboutLayer()
        {
	        Sprite aboutSprite = Sprite.SpriteWithFile("Resources\\start\\about.jpg");
	        AddChild(aboutSprite);
	        IsInputEnabled = true;
        }
        public override int Priority
        {
            get
            {
                return 0;
            }
        }
        public override EventHandleValue OnMouseDown(MouseEventArgs args)
        {
            return EventHandleValue.EventHandled;
        }
        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            // Expects this layer to be a child of a StartLayer.
            StartLayer start = Parent as StartLayer;
            start.HideAbout();//hide the menu
            return EventHandleValue.EventHandled;
        }
    }
}

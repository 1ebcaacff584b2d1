/*
 * Root node that fills the director's window, anchored at its centre with RelativeAnchorPoint off.
 */
namespace Cocos2d
{
    class Scene : CocosNode
    {
        public Scene()
        {
            ContentSize = Director.Instance.WindowSize;
            RelativeAnchorPoint = false;
            AnchorPoint = new CGPoint(0.5f, 0.5f);
        }
    }
}

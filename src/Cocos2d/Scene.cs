namespace Cocos2d
{
    class Scene : CocosNode
    {
        public Scene()
        {
            CGSize s = Director.Instance.WindowSize;
            ContentSize = s;
            // Anchors at the centre, with RelativeAnchorPoint off so positions are not offset by
            // it.
            RelativeAnchorPoint = false;
            AnchorPoint = new CGPoint(0.5f, 0.5f);
        }
    }
}

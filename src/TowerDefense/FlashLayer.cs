/*
 * Shows the title image and switches to a new scene holding a StartLayer after one second, or at
 * once when the mouse is released.
 */
using Cocos2d;

namespace TowerDefense
{
  class FlashLayer : Layer
  {
    Sprite background;

    public FlashLayer()
    {
      background = Sprite.SpriteWithFile("Resources\\start\\title.jpg");
      background.Position = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);
      AddChild(background);
      SetInputHandlerEnable(true);

      FiniteTimeAction delayAction = Sequence.Actions(new Delay(1.0f), new CallFunction(GotoStart));
      background.RunAction(delayAction);
    }

    void GotoStart(CocosNode sender)
    {
      Scene ccScene = new Scene();
      StartLayer startLayer = new StartLayer();
      ccScene.AddChild(startLayer);

      Director.Instance.ReplaceScene(ccScene);
    }

    public override EventHandleValue OnMouseUp(System.Windows.Forms.MouseEventArgs args)
    {
      // Hiding the layer and stopping the delay keep a second click, or the pending timer, from
      // replacing the scene again.
      if (Visible)
      {
        Visible = false;
        background.StopAllActions();
        GotoStart(null);
      }

      return EventHandleValue.EventHandled;
    }

    public override int Priority
    {
      get { return 1; }
    }
  }
}

/*
 * Gives scenes a node that fills the window and can take mouse and keyboard input. Each handler
 * ignores the event unless a subclass overrides it. The node joins the input dispatcher when it
 * enters with input enabled, and leaves it on exit.
 */
namespace Cocos2d
{
  class Layer : CocosNode, InputHandler
  {
    public Layer()
    {
      ContentSize = Director.Instance.WindowSize;
      AnchorPoint = new CGPoint(0.5f, 0.5f);
      RelativeAnchorPoint = false;
      IsInputEnabled = false;
    }

    public virtual EventHandleValue OnMouseDown(System.Windows.Forms.MouseEventArgs args)
    {
      return EventHandleValue.EventIgnore;
    }

    public virtual EventHandleValue OnMouseMove(System.Windows.Forms.MouseEventArgs args)
    {
      return EventHandleValue.EventIgnore;
    }

    public virtual EventHandleValue OnMouseUp(System.Windows.Forms.MouseEventArgs args)
    {
      return EventHandleValue.EventIgnore;
    }

    public virtual EventHandleValue OnKeyDown(System.Windows.Forms.KeyEventArgs args)
    {
      return EventHandleValue.EventIgnore;
    }

    /// <summary>
    /// Only OnEnter and OnExit read this. Setting it directly does not register or unregister the
    /// layer, unlike SetInputHandlerEnable.
    /// </summary>
    public bool IsInputEnabled { get; set; }
    public virtual int Priority
    {
      get { return 2; }
    }

    public override void OnEnter()
    {
      base.OnEnter();
      if (IsInputEnabled)
        InputDispatcher.Instance.AddHandler(this);
    }

    public override void OnExit()
    {
      base.OnExit();
      if (IsInputEnabled)
        InputDispatcher.Instance.RemoveHandler(this);
    }

    /// <summary>
    /// Registers or unregisters at once, whether or not the layer has entered yet.
    /// </summary>
    public void SetInputHandlerEnable(bool bEnable)
    {
      IsInputEnabled = bEnable;

      if (bEnable)
        InputDispatcher.Instance.AddHandler(this);
      else
        InputDispatcher.Instance.RemoveHandler(this);
    }
  }
}

/*
 * Runs a level-select overlay inside a StartLayer parent, where the player picks a difficulty and
 * one of two maps, then starts or closes it. A mouse press hit-tests the point in layer space with
 * CheckSelection, stores the region in LevelSelect and shows a pressed look. The release commits
 * only if it lands in the same region: it writes the choice to GameEngine.Instance.GameLevel or
 * MapIndex, or calls the parent. LevelSelect is the only state carried from press to release. The
 * committed choices live in GameEngine, and a cancelled release rebuilds the visuals from them.
 * Active shows the overlay, resets both choices and disables the parent's UI.
 */
using Cocos2d;

namespace TowerDefense
{
  class LevelSelectLayer : Cocos2d.Layer
  {
    Sprite myBackBmp;
    /// <summary>
    /// Only one of the three difficulty images is visible at a time, marking the current level.
    /// </summary>
    Sprite myEasy;
    Sprite myHard;
    Sprite myEndless;
    Sprite myMapSelect;
    Sprite myQuit;
    Sprite myStart;

    /// <summary>
    /// Hit rectangles are in the same node space as the sprite positions, because touches pass
    /// through ConvertToSelfSpace before testing. The diffSelect order is easy, hard, endless,
    /// matching CheckSelection.
    /// </summary>
    CGRect[] mapSelect = new CGRect[2];
    CGRect[] diffSelect = new CGRect[3];
    CGRect startSelect;
    CGRect quitSelect;

    /// <summary>
    /// The map marker moves between these two positions: map1Pos stands for map index 0 and map2Pos
    /// for 1.
    /// </summary>
    CGPoint map1Pos = new CGPoint(50, 122);
    CGPoint map2Pos = new CGPoint(50, -136);

    float offset;

    public LevelSelectLayer()
    {
      // This is set in the constructor, before the layer enters, so OnEnter registers it with the
      // input dispatcher.
      IsInputEnabled = true;
      ReLoadTex();
      offset = (800 - Director.Instance.WindowSize.Height) / 2;

      mapSelect[0] = new CGRect(-40, 5, 170, 250);
      mapSelect[1] = new CGRect(-40, -265, 170, 250);
      diffSelect[0] = new CGRect(-103, 108, 58, 133);
      diffSelect[1] = new CGRect(-103, -45, 58, 133);
      diffSelect[2] = new CGRect(-184, 18, 58, 133);
      startSelect = new CGRect(-172, -237, 90, 90);
      quitSelect = new CGRect(148, -325, 80, 80);
    }

    public eLevelSelection LevelSelect { get; set; }

    public void ReLoadTex()
    {
      myBackBmp = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\back.jpg");
      // The background is added at the default z order and every overlay at 1, which keeps the
      // overlays drawn above it.
      AddChild(myBackBmp);

      myEasy = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\easy.jpg");
      myEasy.Position = new CGPoint(-88, 158);
      AddChild(myEasy, 1);
      myEasy.Visible = true;

      myHard = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\hard.jpg");
      myHard.Position = new CGPoint(-88, 9);
      AddChild(myHard, 1);
      myHard.Visible = false;

      myEndless = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\endless.jpg");
      myEndless.Position = new CGPoint(-159, 88);
      AddChild(myEndless, 1);
      myEndless.Visible = false;

      myStart = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\start.png");
      myStart.Position = new CGPoint(-129 , -180);
      AddChild(myStart, 1);
      myStart.Visible = false;

      myMapSelect = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\mapSelect.png");
      myMapSelect.Position = map1Pos;
      AddChild(myMapSelect, 1);
      myMapSelect.Visible = true;

      myQuit = Sprite.SpriteWithFile("Resources\\ui\\LevelSelect\\quit.png");
      myQuit.Position = new CGPoint(173, -261);
      AddChild(myQuit, 1);
      myQuit.Visible = false;
    }

    public void ResetData()
    {
      LevelSelect = eLevelSelection.eNone;
      // Restores the defaults shown at construction: easy level, first map, and no pressed start
      // or quit.
      myMapSelect.Position = map1Pos;
      myEasy.Visible = true;
      myHard.Visible = false;
      myEndless.Visible = false;
      myQuit.Visible = false;
      myStart.Visible = false;
      GameEngine.Instance.GameLevel = 0;
      GameEngine.Instance.MapIndex = 0;
    }

    public void Active()
    {
      Visible = true;
      ResetData();
      ((StartLayer)Parent).EnableUI(false);
    }

    public override EventHandleValue OnMouseDown(System.Windows.Forms.MouseEventArgs args)
    {
      if (Visible)
      {
        CGPoint touchPos = Director.Instance.ConvertCoordinate(args.X, args.Y);
        CGPoint pos = ConvertToSelfSpace(touchPos);
        // LevelSelect remembers the pressed region for OnMouseUp, and is eNone when the press
        // missed every rectangle.
        LevelSelect = CheckSelection(pos);
        DoWithMouseDown();
      }

      return EventHandleValue.EventIgnore;
    }

    public override EventHandleValue OnMouseUp(System.Windows.Forms.MouseEventArgs args)
    {
      if (Visible)
      {
        CGPoint touchPos = Director.Instance.ConvertCoordinate(args.X, args.Y);
        CGPoint pos = ConvertToSelfSpace(touchPos);
        // A press and a release that both miss every region also match here, as eNone. The event
        // is then reported handled with nothing changed.
        if (LevelSelect == CheckSelection(pos))
        {
          DoWithMouseUp();
          LevelSelect = eLevelSelection.eNone;
          return EventHandleValue.EventHandled;
        }
        else
        {
          // Dragged off: clear the pressed look of start and quit, and show the kept level and map.
          myStart.Visible = false;
          myQuit.Visible = false;
          // Only the difficulty whose index equals GameLevel is shown: GameLevel 1 shows hard and
          // hides the others.
          myEasy.Visible = GameEngine.Instance.GameLevel == 0;
          myHard.Visible = GameEngine.Instance.GameLevel == 1;
          myEndless.Visible = GameEngine.Instance.GameLevel == 2;
          myMapSelect.Position = GameEngine.Instance.MapIndex == 0 ? map1Pos : map2Pos;
        }
      }

      // Clearing here stops an old press from matching a later release.
      LevelSelect = eLevelSelection.eNone;
      return EventHandleValue.EventIgnore;
    }

    void DoWithMouseDown()
    {
      // Shows the pressed choice without touching GameEngine, so a cancelled release can restore
      // the committed state.
      switch (LevelSelect)
      {
        case eLevelSelection.eEasy:
          {
            myEasy.Visible = true;
            myHard.Visible = false;
            myEndless.Visible = false;
          }
          break;
        case eLevelSelection.eHard:
          {
            myHard.Visible = true;
            myEasy.Visible = false;
            myEndless.Visible = false;
          }
          break;
        case eLevelSelection.eEndLess:
          {
            myEndless.Visible = true;
            myEasy.Visible = false;
            myHard.Visible = false;
          }
          break;
        //MapSelect
        case eLevelSelection.eMap1:
          // Map markers move on press; a cancelled release puts the marker back at MapIndex.
          myMapSelect.Position = map1Pos;
          break;
        case eLevelSelection.eMap2:
          myMapSelect.Position = map2Pos;
          break;

        //Start or Quit
        case eLevelSelection.eStart:
          myStart.Visible = true;
          break;
        case eLevelSelection.eQuit:
          myQuit.Visible = true;
          break;
      }
    }

    void DoWithMouseUp()
    {
      // Commits the pressed region. The difficulties map to GameLevel 0, 1 and 2 in easy, hard,
      // endless order, and the maps to MapIndex 0 and 1.
      switch (LevelSelect)
      {
        case eLevelSelection.eEasy:
          {
            GameEngine.Instance.GameLevel = 0;
            myEasy.Visible = true;
            myHard.Visible = false;
            myEndless.Visible = false;
          }
          break;
        case eLevelSelection.eHard:
          {
            GameEngine.Instance.GameLevel = 1;
            myHard.Visible = true;
            myEasy.Visible = false;
            myEndless.Visible = false;
          }
          break;
        case eLevelSelection.eEndLess:
          {
            GameEngine.Instance.GameLevel = 2;
            myEndless.Visible = true;
            myEasy.Visible = false;
            myHard.Visible = false;
          }
          break;
        case eLevelSelection.eMap1:
          GameEngine.Instance.MapIndex = 0;
          myMapSelect.Position = map1Pos;
          break;
        case eLevelSelection.eMap2:
          GameEngine.Instance.MapIndex = 1;
          myMapSelect.Position = map2Pos;
          break;

        case eLevelSelection.eStart:
          myStart.Visible = true;
          OnGameStartSelect();
          break;
        case eLevelSelection.eQuit:
          myQuit.Visible = true;
          OnQuit();
          break;
      }
    }

    eLevelSelection CheckSelection(CGPoint touchPos)
    {
      // Regions are tested in a fixed order and the first containing rectangle wins. A point
      // inside none of them returns eNone.
      if (mapSelect[0].ContainPoint(touchPos))
        return eLevelSelection.eMap1;
      if (mapSelect[1].ContainPoint(touchPos))
        return eLevelSelection.eMap2;

      if (diffSelect[0].ContainPoint(touchPos))
        return eLevelSelection.eEasy;
      if (diffSelect[1].ContainPoint(touchPos))
        return eLevelSelection.eHard;
      if (diffSelect[2].ContainPoint(touchPos))
        return eLevelSelection.eEndLess;

      if (startSelect.ContainPoint(touchPos))
        return eLevelSelection.eStart;
      if (quitSelect.ContainPoint(touchPos))
        return eLevelSelection.eQuit;

      return eLevelSelection.eNone;
    }

    void OnQuit()
    {
      // Hides the overlay and hands input back to the parent's UI without changing the stored
      // level or map.
      Visible = false;
      ((StartLayer)Parent).EnableUI(true);
    }

    void OnGameStartSelect()
    {
      Visible = false;
      var startLayer = Parent as StartLayer;
      // The game starts with the GameLevel and MapIndex already stored in GameEngine, and the
      // parent's UI stays disabled afterwards.
      startLayer.StartNewGame();
      startLayer.EnableUI(false);
    }

    /// <summary>
    /// Returns 1, like FlashLayer, in place of the base layer's 2.
    /// </summary>
    public override int Priority
    {
      get
      {
        return 1;
      }
    }
  }
}

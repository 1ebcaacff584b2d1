/*
 * A letter-keyboard layer for entering a name for the high-score table. A press picks a letter
 * from one of three letter rows, or the backspace or OK area, and shows a highlight sprite. The
 * release commits the pick to MessageRender's InputName and hides the highlights. On OK it records
 * the score under the name, hides itself and shows the score layer. The constructor clears
 * InputName and switches MessageRender into its name-entry state, so the typed text appears on
 * screen.
 */
using Cocos2d;
using System.Windows.Forms;

namespace TowerDefense
{
    class InputNameLayer : Layer
    {
        CGRect closeRect;  //远弹程序关闭区域

        CGRect okRect;      //确定退出框
        CGRect line1Rect;
        CGRect line2Rect;
        CGRect line3Rect;
        CGRect backRect;

        Sprite okButton;
        Sprite backButton;
        Sprite charButton;

        /// <summary>
        /// The letter order matches cell order along each row, from the rect's Y origin upward in
        /// steps of 47.
        /// </summary>
        char[] line1Table = { 'P', 'O', 'I', 'U', 'Y', 'T', 'R', 'E', 'W', 'Q' };
        char[] line2Table = { 'L', 'K', 'J', 'H', 'G', 'F', 'D', 'S', 'A' };
        char[] line3Table = { 'M', 'N', 'B', 'V', 'C', 'X', 'Z' };

        char inputChar;

        bool backSpacePressed;
        bool okPressed;

        public InputNameLayer()
        {
            closeRect = new CGRect(158, 247, 40, 40);
            okRect = new CGRect(-150, -62, 44, 132);       
            line1Rect = new CGRect(16,-245,44,467);      
            line2Rect = new CGRect(-35,-218,44,410);       
            line3Rect = new CGRect(-80,-130,44,326);
            backRect = new CGRect(-83, -204, 36, 60);

            Sprite backGround = Sprite.SpriteWithFile("Resources\\ui\\input\\inputbk.jpg");
            AddChild(backGround);

            okButton = Sprite.SpriteWithFile("Resources\\ui\\input\\ok.png");
            okButton.Position = new CGPoint(-124, -4);
            okButton.Visible = false;
            AddChild(okButton);

			backButton = Sprite.SpriteWithFile("Resources\\ui\\input\\backspace.png");
            backButton.Position = new CGPoint(backRect.X+22, backRect.Y+34);
			backButton.Visible = false;
			AddChild(backButton);
			
            charButton = Sprite.SpriteWithFile("Resources\\ui\\input\\char.png");
            charButton.Position = new CGPoint(line1Rect.X+22, line1Rect.Y+22);
            charButton.Visible = false;
            AddChild(charButton);

            IsInputEnabled = true;
            Visible = true;

            MessageRender.Instance.InputName = "";
            MessageRender.Instance.RenderState = eRenderState.eInputName;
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
            if (!Visible)
                return EventHandleValue.EventIgnore;

            CGPoint temp = Director.Instance.ConvertCoordinate(args.X, args.Y);
            CGPoint p = ConvertToSelfSpace(temp);

            // A space means no letter was hit; OnMouseUp adds nothing in that case.
            inputChar = ' ';
            if (line1Rect.ContainPoint(p))
            {
                charButton.Visible = true;
                // The cell index comes from the Y offset: for line1Rect.Y = -245 and p.Y = -150,
                // (95)/47 = 2, which selects 'I'. The highlight is centred on that 47-pixel cell.
                int i = (int)((p.Y - line1Rect.Y)/47);
                charButton.Position = new CGPoint(line1Rect.X+22, line1Rect.Y + i*47+22);
                inputChar = line1Table[i];
            }
            // Rows are tested separately, so if the rects overlap the later row wins.
            if (line2Rect.ContainPoint(p))
            {
				charButton.Visible = true;
                int i = (int)((p.Y - line2Rect.Y)/47);
                charButton.Position = new CGPoint(line2Rect.X+22, line2Rect.Y + i*47+22);
                inputChar = line2Table[i];
            }
			if (line3Rect.ContainPoint(p))
            {
				charButton.Visible = true;
                int i = (int)((p.Y - line3Rect.Y)/47);
                charButton.Position = new CGPoint(line3Rect.X+22, line3Rect.Y + i*47+22);
                inputChar = line3Table[i];
            }

			backSpacePressed = false;
			okPressed = false;
			// Backspace is tested first; OK is checked only when backspace was not hit.
			if (backRect.ContainPoint(p))
            {
                backSpacePressed = true;
                backButton.Visible = true;
			}
			else if(okRect.ContainPoint(p))
			{
				okPressed = true;
				okButton.Visible = true;
			}

            return EventHandleValue.EventHandled;
        }

        public override EventHandleValue OnMouseUp(MouseEventArgs args)
        {
            if (!Visible)
                return EventHandleValue.EventIgnore;

            int len = MessageRender.Instance.InputName.Length;
            // Names stop growing at 11 characters, since a letter is added only while the length
            // is below 11.
            if (inputChar != ' ' && len < 11)
            {
                MessageRender.Instance.InputName += inputChar;
            }

            charButton.Visible = false;
			okButton.Visible = false;
			backButton.Visible = false;

			// Uses the length from before the typed letter.
			if(backSpacePressed && len>0)
				MessageRender.Instance.InputName = MessageRender.Instance.InputName.Substring(0,len-1);

			if(okPressed)
			{
				// A name of zero or one character gets "player" appended: "A" becomes "Aplayer"
				// and an empty name becomes "player".
				if(MessageRender.Instance.InputName.Length > 1)
					MessageRender.Instance.CurScore = GameEngine.Instance.AddTopScore(MessageRender.Instance.InputName);
				else
					MessageRender.Instance.CurScore = GameEngine.Instance.AddTopScore(MessageRender.Instance.InputName + "player");

				Visible = false;
                GameLayer.Instance.ShowScoreLay();
			}

            return EventHandleValue.EventHandled;
        }
    }
}

/*
 * Draws the game's text overlay with OpenGL glyph runs. Callers set RenderState and the value
 * properties on the single shared MessageRender, then call RenderMessage each frame; it draws one
 * screen's text chosen by the state and then runs the timed save notice. Each text item is placed
 * by translating to its position, drawing, and translating back by the same amount, so the matrix
 * is unchanged for the next item. ScoreAndName holds one high-score row, sorts with the highest
 * score first, and feeds the top-score table, where its nLevel picks a difficulty label.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Cocos2d
{
    public class ScoreAndName : IComparable
    {
        public string sName;
        public string sMap;
        public int nScore;
        /// <summary>
        /// Used as an index into MessageRender's LevelName, so it must be 0, 1 or 2 when the row is
        /// shown in the score table; any other value makes that lookup throw.
        /// </summary>
        public int nLevel;
        public ScoreAndName()
        {

        }
        public ScoreAndName(string Name, string Map, int Score ,int nLevel)
        {
            sName = Name;
            sMap = Map;
            nScore = Score;
            this.nLevel = nLevel;
        } 

        /// <summary>
        /// Orders by descending score, so sorting puts the highest first; equal scores return 0.
        /// obj must be a ScoreAndName, or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            int ret = 0;
            ScoreAndName tmp = (ScoreAndName)obj;
            if (this.nScore < tmp.nScore)
            {
                ret = 1;
            }
            else if (this.nScore > tmp.nScore)
            {
                ret = -1;
            }
            return ret;
        }
    }

    class MessageRender
    {
        /// <summary>
        /// Created with the class, and the field initialisers below read
        /// Director.Instance.WindowSize, so the director must already be able to supply a window
        /// size when MessageRender is first used.
        /// </summary>
        static MessageRender instance = new MessageRender();

       public static MessageRender Instance
        {
            get
            {
                return instance;
            }
        }

       /// <summary>
       /// Vertical spacing of score table rows: row i is drawn at TopScorePos.Y + 25 * (i + 1), so
       /// the first entry sits at 145 and the third at 195, below the headers at 120.
       /// </summary>
       private const int scoreHeight = 25;


       /// <summary>
       /// Each colour set is filled corner by corner in the constructor, and every colour shader
       /// callback below returns one whole set for each glyph.
       /// </summary>
       GlyphColors myFontColors;
       GlyphColors myHighFontColors;
       /// <summary>
       /// Holds the same values as the highlight set, but its alpha is changed at run time to fade
       /// the save notice, so it is kept separate from the table highlight.
       /// </summary>
       GlyphColors mySaveColors;


       OpenGLFont myFont = new OpenGLFont(new Font(FontFamily.GenericSerif, 8, FontStyle.Regular));

       OpenGLFont myScoreFont = new OpenGLFont(new Font(FontFamily.GenericSerif, 8, FontStyle.Bold));


       OpenGLFont mySaveFont = new OpenGLFont(new Font(FontFamily.GenericSerif, 10, FontStyle.Regular));

       /// <summary>
       /// These positions are passed straight to gl.Translatef. Several are offsets from half of
       /// WindowSize.Height, computed once when the instance is built, so a later change of window
       /// size does not move them.
       /// </summary>
       CGPoint moneyPos = new CGPoint(60, 2);

       CGPoint lifePos = new CGPoint(Director.Instance.WindowSize.Height / 2.0f + 250, 2);

       CGPoint wavePos = new CGPoint(Director.Instance.WindowSize.Height / 2.0f - 100, 2);

       CGPoint scorePos = new CGPoint(Director.Instance.WindowSize.Height / 2.0f + 100, 2);

       CGPoint timePos = new CGPoint(Director.Instance.WindowSize.Height / 2.0f - 80, 25);

       CGPoint SavePos = new CGPoint(Director.Instance.WindowSize.Height / 8.0f, Director.Instance.WindowSize.Width/2.0f);

       CGPoint TopScorePos = new CGPoint(154, 120);

       /// <summary>
       /// Indexed by ScoreAndName.nLevel when the difficulty column is drawn.
       /// </summary>
       readonly string[] LevelName = new string[]{"Easy","Hard","EndLess"};

       CGPoint inputNamePos = new CGPoint(Director.Instance.WindowSize.Height / 2.0f - 80, 135);

        MessageRender()
       {
           myFontColors.TopLeft = new Vector4f(0.9f, 0.9f, 0.9f, 1.0f);
           myFontColors.BottomLeft = new Vector4f(0.9f, 0.9f, 0.9f, 1.0f);
           myFontColors.TopRight = new Vector4f(0.9f, 0.9f, 0.9f, 1.0f);
           myFontColors.BottomRight = new Vector4f(0.9f, 0.9f, 0.9f, 1.0f);

           myHighFontColors.TopLeft = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);
           myHighFontColors.BottomLeft = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);
           myHighFontColors.TopRight = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);
           myHighFontColors.BottomRight = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);

           mySaveColors.TopLeft = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);
           mySaveColors.BottomLeft = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);
           mySaveColors.TopRight = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);
           mySaveColors.BottomRight = new Vector4f(1.0f, 0.9f, 0.21f, 1.0f);

           // -1 matches no row index, so no score row is highlighted until a caller sets CurScore
           // to the index of an entry.
           CurScore = -1;
       }

       public eRenderState RenderState
       {
           get;
           set;
       }

       /// <summary>
       /// Shown as the countdown number while the game is about to begin.
       /// </summary>
       public int StartTime
       {
           get;
           set;
       }
       /// <summary>
       /// RenderTopScore reads Count and indexes this list with no null check, so it must be set
       /// before the top-score state is drawn. Rows are drawn in list order, so any ranking must
       /// already be in the list.
       /// </summary>
       public List<ScoreAndName> ScoreList
       {
           get;
           set;
       }
       public int PlayerMoney
       {
           get;
           set;
       }
       public int PlayerScore
       {
           get;
           set;
       }
       public int WaveIndex
       {
           get;
           set;
       }
       public int BaseLife
       {
           get;
           set;
       }

       public string InputName
       {
           get;
           set;
       }
       public int CurScore
       {
           get;
           set;
       }

       /// <summary>
       /// Seconds left to show the save notice. RenderSaveMsg counts it down and draws nothing once
       /// it is zero or below.
       /// </summary>
       float myfShowSave;

       /// <summary>
       /// Write-only. Starting a notice also sets alpha back to full on all four corners, undoing
       /// any fade left from an earlier notice.
       /// </summary>
       public float FShowSave
       {
           set
           {
               myfShowSave = value;
               mySaveColors.BottomRight.W = 1.0f;
               mySaveColors.BottomLeft.W = 1.0f;
               mySaveColors.TopLeft.W = 1.0f;
               mySaveColors.TopRight.W = 1.0f;
           }
       }

       /// <summary>
       /// Call once per frame with the seconds since the last frame. eNone draws no state text, but
       /// the save notice is still handled because RenderSaveMsg runs after the switch for every
       /// state.
       /// </summary>
       public void RenderMessage(float elapsedTime)
       {

           switch (RenderState)
           {

               case eRenderState.eGameHelp:
                   {
                       RenderHelp();
                       break;
                   }
               case eRenderState.eGameWillBegin:
                   {
                       RenderBeforePlaying();
                       break;
                   }
               case eRenderState.eGameRunning:
                   {
                       RenderDurPlaying();
                       break;
                   }
               case eRenderState.eTopScore:
                   {
                       RenderTopScore();
                       break;
                   }
               case eRenderState.eInputName:
                   {
                       RenderInputName();
                       break;
                   }
               case eRenderState.eNone:
                   {
                       break;
                   }

           }

           RenderSaveMsg(elapsedTime);

       }

       /// <summary>
       /// Example: with FShowSave = 3 and 0.02 s frames, the notice draws at full alpha for about
       /// two seconds. Once less than 1 second is left, each frame takes the frame time off the
       /// alpha, which reaches about zero as the timer runs out, so the last second is a fade.
       /// </summary>
       private void RenderSaveMsg(float elapsedTime)
       {
           if (myfShowSave > 0)
           {
               // The timer is reduced before drawing, so the frame that takes it to zero or below
               // still draws the notice once.
               myfShowSave -= elapsedTime;
               gl.Translatef(SavePos.X, SavePos.Y, 0f);

               GlyphRun message = new GlyphRun(mySaveFont, "Screenshot saved in My Documents\\My Pictures");
               message.ApplyColorShader(new VertexShaderHandler<GlyphColors>((GlyphPosition glyphPos) =>
               {
                   return mySaveColors;
               }));
               message.Draw();
               gl.Translatef(-SavePos.X, -SavePos.Y, 0f);

               if (myfShowSave < 1.0f)
               {
                   mySaveColors.BottomRight.W -= elapsedTime;
                   mySaveColors.BottomLeft.W -= elapsedTime;
                   mySaveColors.TopLeft.W -= elapsedTime;
                   mySaveColors.TopRight.W -= elapsedTime;
               }
           }
       }

       private void RenderInputName()
       {
           // Nothing is drawn until at least one character has been entered. No colour shader is
           // applied to this run, unlike the other text.
           if (!string.IsNullOrEmpty(InputName))
           {

               gl.Translatef(inputNamePos.X, inputNamePos.Y, 0f);

               GlyphRun message = new GlyphRun(myFont, InputName);

               message.Draw();
               gl.Translatef(-inputNamePos.X, -inputNamePos.Y, 0f);


           }

       }

       /// <summary>
       /// The help screen shows money, round and base life. RenderBeforePlaying adds the start
       /// countdown and RenderDurPlaying adds the score, and all three use the same positions, so
       /// values stay in place when the state changes.
       /// </summary>
       private void RenderHelp()
       {
           gl.Translatef(moneyPos.X, moneyPos.Y, 0f);

           GlyphRun moneyRun = new GlyphRun(myFont, "$: " + PlayerMoney);
           moneyRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos) 
               {
                   return myFontColors;
               }));

           moneyRun.Draw();
           gl.Translatef(-moneyPos.X, -moneyPos.Y, 0f);

           gl.Translatef(wavePos.X, wavePos.Y, 0f);

           GlyphRun waveRun = new GlyphRun(myFont, "Round: " + WaveIndex);
           waveRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           waveRun.Draw();
           gl.Translatef(-wavePos.X, -wavePos.Y, 0f);

           gl.Translatef(lifePos.X, lifePos.Y, 0f);

           GlyphRun life = new GlyphRun(myFont, "HP: " + BaseLife);
           life.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           life.Draw();
           gl.Translatef(-lifePos.X, -lifePos.Y, 0f);

       }

       /// <summary>
       /// Same money, round and life items as the help screen, plus the countdown from StartTime at
       /// timePos.
       /// </summary>
       private void RenderBeforePlaying()
       {
           gl.Translatef(moneyPos.X, moneyPos.Y, 0f);

           GlyphRun moneyRun = new GlyphRun(myFont, "$: " + PlayerMoney);
           moneyRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           moneyRun.Draw();
           gl.Translatef(-moneyPos.X, -moneyPos.Y, 0f);

           gl.Translatef(timePos.X, timePos.Y, 0f);

           GlyphRun timeRun = new GlyphRun(myFont, "Battle starts in : " + this.StartTime);
           timeRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           timeRun.Draw();
           gl.Translatef(-timePos.X, -timePos.Y, 0f);


           gl.Translatef(wavePos.X, wavePos.Y, 0f);

           GlyphRun waveRun = new GlyphRun(myFont, "Round: " + WaveIndex);
           waveRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           waveRun.Draw();
           gl.Translatef(-wavePos.X, -wavePos.Y, 0f);

           gl.Translatef(lifePos.X, lifePos.Y, 0f);

           GlyphRun life = new GlyphRun(myFont, "HP: " + BaseLife);
           life.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           life.Draw();
           gl.Translatef(-lifePos.X, -lifePos.Y, 0f);

       }


       /// <summary>
       /// Same items as the help screen, plus the running PlayerScore at scorePos.
       /// </summary>
       private void RenderDurPlaying()
       {
           gl.Translatef(moneyPos.X, moneyPos.Y, 0f);

           GlyphRun moneyRun = new GlyphRun(myFont, "$: " + PlayerMoney);
           moneyRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           moneyRun.Draw();
           gl.Translatef(-moneyPos.X, -moneyPos.Y, 0f);

           gl.Translatef(scorePos.X, scorePos.Y, 0f);

           GlyphRun scoreRun = new GlyphRun(myFont, "Score:" + PlayerScore);
           scoreRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           scoreRun.Draw();
           gl.Translatef(-scorePos.X, -scorePos.Y, 0f);

           gl.Translatef(wavePos.X, wavePos.Y, 0f);

           GlyphRun waveRun = new GlyphRun(myFont, "Round: " + WaveIndex);
           waveRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           waveRun.Draw();
           gl.Translatef(-wavePos.X, -wavePos.Y, 0f);

           gl.Translatef(lifePos.X, lifePos.Y, 0f);

           GlyphRun life = new GlyphRun(myFont, "HP: " + BaseLife);
           life.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           life.Draw();
           gl.Translatef(-lifePos.X, -lifePos.Y, 0f);
       }

       /// <summary>
       /// Draws four column headers on the TopScorePos row, then one loop per column over
       /// ScoreList. Each column uses its header's X offset: the name header is at +10 over name
       /// rows at +0, map at +130, difficulty at +220 and score at +320. Changing a column means
       /// changing both its header and its loop.
       /// </summary>
       private void RenderTopScore()
       {
           gl.Translatef(TopScorePos.X + 10, TopScorePos.Y, 0f);
           GlyphRun nameRun = new GlyphRun(myScoreFont, "Name");
           nameRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate (GlyphPosition glyphPos) 
               {
               return myFontColors;
               }));

           nameRun.Draw();
           gl.Translatef(-TopScorePos.X - 10, -TopScorePos.Y, 0f);

           gl.Translatef(TopScorePos.X + 130, TopScorePos.Y, 0f);
           GlyphRun mapRun = new GlyphRun(myScoreFont, "Map");
           mapRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           mapRun.Draw();
           gl.Translatef(-TopScorePos.X - 130, -TopScorePos.Y, 0f);


           gl.Translatef(TopScorePos.X + 220, TopScorePos.Y, 0f);
           GlyphRun levelRun = new GlyphRun(myScoreFont, "Difficulty");
           levelRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           levelRun.Draw();
           gl.Translatef(-TopScorePos.X - 220, -TopScorePos.Y, 0f);

           gl.Translatef(TopScorePos.X + 320, TopScorePos.Y, 0f);
           GlyphRun scoreRun = new GlyphRun(myScoreFont, "Score");
           scoreRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
           {
               return myFontColors;
           }));

           scoreRun.Draw();
           gl.Translatef(-TopScorePos.X - 320, -TopScorePos.Y, 0f);

           for (int i = 0; i < ScoreList.Count; ++i)
           {
               // Row i is moved down by scoreHeight * (i + 1), so rank 1 sits one row below the
               // headers.
               gl.Translatef(TopScorePos.X, TopScorePos.Y + scoreHeight * (i + 1), 0f);

               // The prefix is the 1-based rank; for example, index 0 with sName "X" gives "1.X".
               GlyphRun myRun = new GlyphRun(myScoreFont, (i + 1) + "." +ScoreList[i].sName);

               myRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
               {
                   // Highlights the row whose index equals CurScore. With CurScore at -1, every
                   // row uses the normal colours.
                   if (i == CurScore)
                       return myHighFontColors;
                   return myFontColors;
               }));
               myRun.Draw();

               // Undoes the exact translation, so the next row starts from the same origin.
               gl.Translatef(-TopScorePos.X, -TopScorePos.Y - scoreHeight * (i + 1), 0f);
           }

           for (int i = 0; i < ScoreList.Count; ++i)
           {
               gl.Translatef(TopScorePos.X + 130, TopScorePos.Y + scoreHeight * (i + 1), 0f);

               GlyphRun myRun = new GlyphRun(myScoreFont, ScoreList[i].sMap);

               myRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
               {
                   if (i == CurScore)
                       return myHighFontColors;
                   return myFontColors;
               }));
               myRun.Draw();

               gl.Translatef(-TopScorePos.X - 130, -TopScorePos.Y - scoreHeight * (i + 1), 0f);
           }


           for (int i = 0; i < ScoreList.Count; ++i)
           {
               gl.Translatef(TopScorePos.X + 220, TopScorePos.Y + scoreHeight * (i + 1), 0f);

               // nLevel must be 0 to 2, or this index throws.
               string strDifficulty = LevelName[ScoreList[i].nLevel];

               GlyphRun myRun = new GlyphRun(myScoreFont, strDifficulty);

               myRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
               {
                   if (i == CurScore)
                       return myHighFontColors;
                   return myFontColors;
               }));
               myRun.Draw();

               gl.Translatef(-TopScorePos.X - 220, -TopScorePos.Y - scoreHeight * (i + 1), 0f);
           }

           for (int i = 0; i < ScoreList.Count; ++i)
           {
               gl.Translatef(TopScorePos.X + 320, TopScorePos.Y + scoreHeight * (i + 1), 0f);

               GlyphRun myRun = new GlyphRun(myScoreFont, ScoreList[i].nScore.ToString());

               myRun.ApplyColorShader(new VertexShaderHandler<GlyphColors>(delegate(GlyphPosition glyphPos)
               {
                   if (i == CurScore)
                       return myHighFontColors;
                   return myFontColors;
               }));
               myRun.Draw();

               // Same translate-back as the other columns, which leaves the matrix as it was
               // before RenderTopScore.
               gl.Translatef(-TopScorePos.X - 320, -TopScorePos.Y - scoreHeight * (i + 1), 0f);
           }

       }
    }
}

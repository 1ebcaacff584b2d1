/*
 * Half-transparent preview of a tower being placed. It keeps one sprite for each tower type and
 * shows only the one for the current TowerType. The range ring from Tower is always shown. Its
 * FireRange follows the level 1 range of the selected type, and its red and green channels record
 * whether the spot is valid. LoadAllTex fills the arrays that the TowerType setter reads, so it
 * must run before that setter.
 */
using System;
using System.Collections.Generic;

using Cocos2d;
namespace TowerDefense
{
    class AddingTower : Tower
    {

        private TowerType curTowerType;
        private Sprite[] TowerSprites = new Sprite[(int)TowerType.Radio + 1];
        /// <summary>
        /// The order must match the TowerType values, from MiniGun through Radio.
        /// </summary>
        private readonly string[] sFile = new string[]
        {
            @"Resources\tower\minigun\minigunlevel1_0.png",
            @"Resources\tower\laser\laserlevel1_0.png",
            @"Resources\tower\rocket\rocketlevel1_0.png",
            @"Resources\tower\flame\firelevel1_0.png",
            @"Resources\tower\light\lightlevel1_0.png",
            @"Resources\tower\radio\wavelevel1_0.png"
        };
        private float[] Range;

        public AddingTower()
        {
            // Allocated before LoadAllTex, which writes into it; calling LoadAllTex first would
            // index a null array.
            Range = new float[(int)TowerType.Radio + 1];
            LoadAllTex();
            // curTowerType starts at the enum default; when that already equals MiniGun the setter
            // changes nothing, leaving that sprite hidden and FireRange unset, hence the direct
            // assignment below.
            TowerType = TowerType.MiniGun;
            // Starts green (r 0, g 1), which IsRightPos reads as a valid position.
            myTowerRange.r = myTowerRange.b = 0;
            myTowerRange.g = 1;
            ShowTowerRange = true;
            myTowerRange.FireRange = Range[(int)TowerType.MiniGun];
        }

        /// <summary>
        /// Can be called again: old sprites are detached from the node first, so repeated calls
        /// replace children instead of stacking them.
        /// </summary>
        public void LoadAllTex()
        {
            for (int i = 0; i <= (int)TowerType.Radio; ++i)
            {
                if (TowerSprites[i] != null)
                {
                    TowerSprites[i].Parent = null;
                    Children.Remove(TowerSprites[i]);
                }
                
                TowerSprites[i] = Sprite.SpriteWithFile(sFile[i]);
                AddChild(TowerSprites[i]);
                TowerSprites[i].Visible = false;
                TowerSprites[i].Opacity = 0.5f;
                // Range always comes from level 1 data, whatever level the placed tower later
                // reaches.
                Range[i] = GameSetting.Instance.GetTowerData((TowerType)i, 1).Range;
            }
        }

        /// <summary>
        /// Validity is read from the red channel alone; the setter flips red and green together, so
        /// the ring is green for valid and red for invalid.
        /// </summary>
        public bool IsRightPos
        {
            get
            {
                return myTowerRange.r == 0;
            }
            set
            {
                if (value)
                {
                    myTowerRange.r = 0;
                    myTowerRange.g = 1;
                }
                else
                {
                    myTowerRange.r = 1;
                    myTowerRange.g = 0;
                }
            }
        }

        /// <summary>
        /// Write-only, and it affects only the sprite of the current type.
        /// </summary>
        public bool IsShowTower
        {
            set
            {
                TowerSprites[(int)curTowerType].Visible = value;
            }
        }

        public TowerType TowerType
        {
            get
            {
                return curTowerType;
            }
            set
            {
                // Setting the same type again is a no-op; otherwise the old sprite is hidden, the
                // new one shown and the ring resized.
                if (curTowerType != value)
                {
                    TowerSprites[(int)curTowerType].Visible = false;
                    curTowerType = value;
                    TowerSprites[(int)curTowerType].Visible = true;
                    myTowerRange.FireRange = Range[(int)curTowerType];
                }
            }
        }
    }
}

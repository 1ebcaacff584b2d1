/*
 * Runs a laser tower's shot cycle as a small timer. BeginFire hides the head sprite, shows the
 * looping fire animation, turns toward the target and arms a 2 second reload. FireOnEnemy then
 * launches one laser ball and counts the reload down, ending the fire animation after half a
 * second and going back to searching once the reload drops below zero. ChangeOnLevel and
 * ResetTowerData rebuild the head sprite and fire animation for the current Level, and Pause and
 * UnPause stop and restart that animation.
 */
using System.Collections.Generic;
using Cocos2d;

namespace TowerDefense
{
    class LaserTower :Tower
    {
        public LaserTower()
        {
            // Six names, two frames per level: i = 0, 2, 4 puts laserlevel1 _0 and _1 at indexes 0
            // and 1, laserlevel2 at 2 and 3, and laserlevel3 at 4 and 5. Level must therefore be 0
            // to 2 for Level * 2 + 1 to stay in range.
            spriteName = new string[6];
            for(int i =0;i<5;i+=2)
            {
                spriteName[i] = @"Resources\tower\laser\laserlevel" + (i/2 + 1) + @"_0.png";
                spriteName[i + 1] = @"Resources\tower\laser\laserlevel" + (i / 2 + 1) + @"_1.png";
            }
            fireSprite = Sprite.SpriteWithFile(spriteName[Level*2]);
            fireSprite.Visible = false;
        }
        public bool IsLaserOut{get;set;}
        public float ReLoadTime { get; set; }
        public override TowerType GetTowerType()
        {
            return TowerType.Laser;
        }
        /// <summary>
        /// fireAni is built by ChangeOnLevel or ResetTowerData, and it is started here.
        /// </summary>
        public override void BeginFire()
        {
            headSprite.Visible = false;
            AddChild(fireSprite);
            fireSprite.RunAction(fireAni);
            fireSprite.Visible = true;
            float vx = Position.X - attackEnemy.Position.X;
            float vy = Position.Y - attackEnemy.Position.Y;
            Rotation = GetRotation(vx, vy);
            ReLoadTime = 2.0f;
            // Clearing IsLaserOut lets the next FireOnEnemy call launch exactly one ball for this
            // shot.
            IsLaserOut = false;
        }
        protected override void FireOnEnemy(float dt)
        {
            if (!IsLaserOut)
            {
                IsLaserOut = true;
                ObjectFactory.Instance.LaunchALaserBall(position, attackEnemy, Level);
                HSSManager.Instance.Play(SoundId.LaserShoot);
            }
            else
            {
                ReLoadTime -= dt;
                // ReLoadTime starts at 2.0, so the fire animation ends 0.5 s after launch and the
                // tower searches again after a further 1.5 s. The Visible check limits StopFire to
                // frames where the fire sprite still shows.
                if (fireSprite.Visible && ReLoadTime < 1.5f)
                {
                    StopFire();
                }
                if (ReLoadTime < 0.0f)
                {
                    TowerAttackState = eTowerAttackState.eSearchEnemy;
                }
            }
        }


        public override void Pause()
        {
            // Only a tower in the middle of a shot has a running fire animation to stop.
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
            {
                fireSprite.StopAllActions();
            }
        }
        /// <summary>
        /// Resumes the fire animation while the shot's fire still shows. If the sprite was hidden,
        /// for example by a level change during the pause, it is shown and added back.
        /// </summary>
        public override void UnPause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy && ReLoadTime >= 1.5f)
            {
                fireSprite.RunAction(fireAni);
                if (!fireSprite.Visible)
                {
                    fireSprite.Visible = true;
                    AddChild(fireSprite);
                }

            }

        }
        /// <summary>
        /// Fully detaches the old head and fire sprites, clearing Parent and removing them from
        /// Children, before building the new level's sprites. The fire sprite is added back only if
        /// the tower is mid-shot and the game is not paused; in the paused case UnPause can add it
        /// back later.
        /// </summary>
        public override void ChangeOnLevel()
        {

            if (headSprite != null)
            {
                headSprite.Parent = null;
                this.Children.Remove(headSprite);
            }
            fireSprite.Parent = null;
            fireSprite.StopAllActions();
            fireSprite.Visible = false;
            Children.Remove(fireSprite);
            headSprite = Sprite.SpriteWithFile(spriteName[Level * 2]);
            headSprite.Visible = true;
            AddChild(headSprite);

            Animation fireAnimation = new Animation("fire" + Level, 0.1f);
            for (int i = 0; i <= 1; ++i)
            {
                fireAnimation.AddFrameWithFileName(spriteName[Level * 2 + i]);
            }
            fireAni = new RepeatForever(new Animate(fireAnimation));

            if (TowerAttackState == eTowerAttackState.eFireOnEnemy&&!GameEngine.Instance.IsPauseGame)
            {
                fireSprite.Visible = true;
                fireSprite.RunAction(fireAni);
                AddChild(fireSprite);
            }

        }
        /// <summary>
        /// Builds the same head sprite and fire animation as ChangeOnLevel, but does not remove any
        /// existing children first.
        /// </summary>
        public override void ResetTowerData()
        {

            headSprite = Sprite.SpriteWithFile(spriteName[Level * 2]);
            headSprite.Visible = true;
            AddChild(headSprite);

            Animation fireAnimation = new Animation("fire" + Level, 0.1f);
            for (int i = 0; i <= 1; ++i)
            {
                fireAnimation.AddFrameWithFileName(spriteName[Level * 2 + i]);
            }
            fireAni = new RepeatForever(new Animate(fireAnimation));
        }
    }
}

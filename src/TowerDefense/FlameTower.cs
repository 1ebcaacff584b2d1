/*
 * A short-range tower that damages every moving enemy inside a cone in front of it. BeginFire
 * hides the head sprite, shows the looping flame animation, turns toward the target enemy and
 * starts a 1.2 second burn. FireOnEnemy counts that burn down, applies damage once partway
 * through, and at the end returns to searching and calls StopFire. ResetTowerData and
 * ChangeOnLevel build the head sprite and flame animation for the current Level from nine image
 * paths, three per level.
 */
using System;
using System.Collections.Generic;
using Cocos2d;

namespace TowerDefense
{
    class FlameTower : Tower
    {
        float myFireTime;
        bool bAttackDone;
        public FlameTower()
        {
            //load tower pic
            spriteName = new string[9];
            //init tower sprite
            for (int i = 0; i < 9; i += 3)
            {
                // The expression i / 3 + 1 names the level. For example, i = 3 gives firelevel2_0,
                // _1 and _2 at indexes 3 to 5, which is why Level * 3 selects a level's head and
                // Level * 3 + 1 and + 2 select its flame frames.
                spriteName[i] = "Resources\\tower\\flame\\firelevel" + (i / 3 + 1) + "_0.png";//head
                spriteName[i + 1] = "Resources\\tower\\flame\\firelevel" + (i / 3 + 1) + "_1.png";//fire1
                spriteName[i + 2] = "Resources\\tower\\flame\\firelevel" + (i / 3 + 1) + "_2.png";//fire2
            }
            // The flame sprite is created once from the current level's first flame image and then
            // reused; only its animation is rebuilt per level.
            fireSprite = Cocos2d.Sprite.SpriteWithFile(spriteName[Level * 3 + 1]);
            fireSprite.Visible = false;// for calculating the sprite content rect
            RotateSpeed = 4.0f;
            myFireTime = 1.0f;
        }

        public override TowerType GetTowerType()
        {
            return TowerType.Fire;
        }

        public override void BeginFire()
        {
            headSprite.Visible = false;
            AddChild(fireSprite);
            fireSprite.RunAction(fireAni);
            fireSprite.Visible = true;
            myFireTime = 1.2f;

            float deltaX = Position.X - attackEnemy.Position.X;
            float deltaY = Position.Y - attackEnemy.Position.Y;
            Rotation = GetRotation(deltaX, deltaY);//NOTE: this value should be changed only when we need its effect
    
            bAttackDone = false;
            HSSManager.Instance.Play(SoundId.FlameShoot);
        }

        public override void Pause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
            {
                //stop
                fireSprite.StopAllActions();
            }
        }

        /// <summary>
        /// fireSprite is re-added only when hidden. ChangeOnLevel during a pause removes and hides
        /// it without restoring it, so resuming puts it back.
        /// </summary>
        public override void UnPause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
            {
                fireSprite.RunAction(fireAni);
                if (!fireSprite.Visible)
                {
                    fireSprite.Visible = true;
                    AddChild(fireSprite);
                }
            }
        }

        protected override void FireOnEnemy(float dt)
        {
            if (myFireTime < 0)
            {
                TowerAttackState = eTowerAttackState.eSearchEnemy;
                StopFire();
            }
	        else
            {
		        myFireTime -= dt;
		        // Damage lands once, on the first tick where the remaining burn time drops below
		        // two thirds of ShootSpeed. With ShootSpeed 1.5 that threshold is 1.0, about 0.2
		        // seconds after BeginFire. bAttackDone stops it repeating.
		        if(myFireTime < ShootSpeed * 2/3 && !bAttackDone)
                {
			        bAttackDone = true;
			        DamageOnEnemies();
		        }
	        }
        }

        /// <summary>
        /// Hits moving enemies within FireRange, compared against the squared distance, and within
        /// 40 degrees of the tower's facing either way round. Enemies that are not moving are
        /// skipped.
        /// </summary>
        void DamageOnEnemies()
        {
            if (GameEngine.Instance.GameState != GameState.Playing)
            {
                return;
            }
            for (int i = 0; i < GameMap.Instance.EnemyList.Count; i++)
            {
                Enemy enemy = GameMap.Instance.EnemyList[i];
                if (enemy.EnemyMoveState != eEnemyMoveState.eMoveOnPath)
                {
                    continue;
                }
                float deltaX = Position.X - enemy.Position.X;
                float deltaY = Position.Y - enemy.Position.Y;
                double len = deltaX * deltaX + deltaY * deltaY;
                if (len < FireRange)
                {
                    float rot = GetRotation(deltaX, deltaY);
                    // The second test covers the wrap at 360. For example, rot 355 against
                    // Rotation 10 differs by 345, so it passes as 15 degrees apart.
                    if (Math.Abs(rot - Rotation) < 40 || Math.Abs(rot - Rotation) > 320)
                    {
                        enemy.Hurt(Damage);
                    }
                }
            }
        }

        /// <summary>
        /// Detaches the old head and flame sprites, loads the head for the new Level and rebuilds
        /// the flame loop with a 0.3 second frame delay. The flame restarts only if the tower is
        /// mid-burn and the game is not paused.
        /// </summary>
        public override void ChangeOnLevel()
        {
            if (headSprite != null)
            {
                headSprite.Parent = null;
                Children.Remove(headSprite);
            }
            //BodySprite
            fireSprite.Parent = null;
            Children.Remove(fireSprite);
            //headsprite
            headSprite = Cocos2d.Sprite.SpriteWithFile(spriteName[Level * 3]);
            headSprite.Visible = true;
            AddChild(headSprite);
            fireSprite.StopAllActions();
            fireSprite.Visible = false;
            Animation animation= new Animation("fire" + Level, 0.3f);
            for(int i=1;i<=2;i++)
            {
                animation.AddFrameWithFileName( spriteName[Level*3+i]);
            }
            fireAni = new RepeatForever(new Animate(animation));
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
            {
                if (!GameEngine.Instance.IsPauseGame)
                {
                    fireSprite.Visible = true;
                    fireSprite.RunAction(fireAni);
                    AddChild(fireSprite);
                }
            }
        }

        /// <summary>
        /// Unlike ChangeOnLevel, this adds a new head sprite without removing any previous one.
        /// </summary>
        public override void ResetTowerData()
        {
            //headsprite
            headSprite = Cocos2d.Sprite.SpriteWithFile(spriteName[Level * 3]);
            headSprite.Visible = true;
            AddChild(headSprite);

            ////fireSprite init
            Animation animation = new Animation("fire" + Level, 0.3f);
            for (int i = 1; i <= 2; i++)
            {
                animation.AddFrameWithFileName(spriteName[Level * 3 + i]);
            }
            fireAni = new RepeatForever(new Animate(animation));
        }
    }
}

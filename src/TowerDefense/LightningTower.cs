using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// Strikes the aimed enemy with one bolt, shows the flash for a moment and searches again
    /// ShootSpeed seconds after the strike. Each level uses three images: head at level*3 and two
    /// fire frames at +1 and +2.
    /// </summary>
    class LightningTower : Tower
    {
        const float FlashTime = 0.4f;

        bool bFlashing;
        bool bStrikeDone;
        float myFireTime;

        public LightningTower()
        {
            spriteName = new string[9];
            for (int i = 0; i < 9; i += 3)
            {
                spriteName[i] = "Resources\\tower\\light\\lightlevel" + (i / 3 + 1) + "_0.png";//head
                spriteName[i + 1] = "Resources\\tower\\light\\lightlevel" + (i / 3 + 1) + "_1.png";//fire1
                spriteName[i + 2] = "Resources\\tower\\light\\lightlevel" + (i / 3 + 1) + "_2.png";//fire2
            }
            fireSprite = Sprite.SpriteWithFile(spriteName[Level * 3 + 1]);
            fireSprite.Visible = false;

            RotateSpeed = 6.0f;
        }

        public override TowerType GetTowerType()
        {
            return TowerType.Lightning;
        }

        public override void BeginFire()
        {
            headSprite.Visible = false;
            AddChild(fireSprite);
            fireSprite.RunAction(fireAni);
            fireSprite.Visible = true;
            bFlashing = true;

            float deltaX = Position.X - attackEnemy.Position.X;
            float deltaY = Position.Y - attackEnemy.Position.Y;
            Rotation = GetRotation(deltaX, deltaY);

            myFireTime = ShootSpeed;
            bStrikeDone = false;

            HSSManager.Instance.Play(SoundId.LightingShoot);
        }

        public override void StopFire()
        {
            base.StopFire();
            bFlashing = false;
        }

        /// <summary>
        /// The first tick strikes; an enemy that died or got through meanwhile is not hurt. The
        /// flash ends after FlashTime, and the tower searches again once ShootSpeed has passed.
        /// </summary>
        protected override void FireOnEnemy(float dt)
        {
            if (!bStrikeDone)
            {
                bStrikeDone = true;
                if (attackEnemy.EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                {
                    ObjectFactory.Instance.LaunchAnExplosion(attackEnemy.Position, ExplosionType.eLightExp);
                    attackEnemy.Hurt(Damage);
                }
            }
            else
            {
                myFireTime -= dt;
                if (bFlashing && myFireTime < ShootSpeed - FlashTime)
                {
                    StopFire();
                }
                if (myFireTime < 0)
                {
                    if (bFlashing)
                    {
                        StopFire();
                    }
                    TowerAttackState = eTowerAttackState.eSearchEnemy;
                }
            }
        }

        public override void Pause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy && bFlashing)
            {
                fireSprite.StopAllActions();
            }
        }

        /// <summary>
        /// A level change during the pause leaves the fire sprite detached; it is added back here.
        /// </summary>
        public override void UnPause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy && bFlashing)
            {
                if (!fireSprite.Visible)
                {
                    headSprite.Visible = false;
                    fireSprite.Visible = true;
                    AddChild(fireSprite);
                }
                fireSprite.RunAction(fireAni);
            }
        }

        public override void ChangeOnLevel()
        {
            if (headSprite != null)
            {
                headSprite.Parent = null;
                Children.Remove(headSprite);
            }
            fireSprite.Parent = null;
            fireSprite.StopAllActions();
            fireSprite.Visible = false;
            Children.Remove(fireSprite);

            ResetTowerData();

            // While the game is paused the fire sprite stays hidden; UnPause adds it back.
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy && bFlashing
                && !GameEngine.Instance.IsPauseGame)
            {
                headSprite.Visible = false;
                fireSprite.Visible = true;
                fireSprite.RunAction(fireAni);
                AddChild(fireSprite);
            }
        }

        /// <summary>
        /// Builds the head sprite and the fire animation of the current level without removing
        /// anything, so it expects a tower that has no head yet.
        /// </summary>
        public override void ResetTowerData()
        {
            headSprite = Sprite.SpriteWithFile(spriteName[Level * 3]);
            headSprite.Visible = true;
            AddChild(headSprite);

            Animation animation = new Animation("fire" + Level, 0.1f);
            for (int i = 1; i <= 2; i++)
            {
                animation.AddFrameWithFileName(spriteName[Level * 3 + i]);
            }
            fireAni = new RepeatForever(new Animate(animation));
        }
    }
}

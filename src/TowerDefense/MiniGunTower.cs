using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// Fast single-target gun: one shot at the aimed enemy, with the fire frames shown until the
    /// next search ShootSpeed seconds later. Each level uses three images: head at level*3 and two
    /// fire frames at +1 and +2.
    /// </summary>
    class MiniGunTower : Tower
    {
        /// <summary>
        /// Miniguns that are showing their fire. Only a gun that starts firing while no other one
        /// fires plays the shot sound, so many guns do not pile up their sounds.
        /// </summary>
        static int nFiringGuns = 0;

        bool bFiring;
        bool bShotDone;
        float myFireTime;

        public MiniGunTower()
        {
            spriteName = new string[9];
            for (int i = 0; i < 9; i += 3)
            {
                spriteName[i] = "Resources\\tower\\minigun\\minigunlevel" + (i / 3 + 1) + "_0.png";//head
                spriteName[i + 1] = "Resources\\tower\\minigun\\minigunlevel" + (i / 3 + 1) + "_1.png";//fire1
                spriteName[i + 2] = "Resources\\tower\\minigun\\minigunlevel" + (i / 3 + 1) + "_2.png";//fire2
            }
            fireSprite = Sprite.SpriteWithFile(spriteName[Level * 3 + 1]);
            fireSprite.Visible = false;

            RotateSpeed = 8.0f;
        }

        /// <summary>
        /// Called when the map resets: the towers are dropped without stopping their fire, so no
        /// gun counts as firing any more.
        /// </summary>
        public static void ResetData()
        {
            nFiringGuns = 0;
        }

        public override TowerType GetTowerType()
        {
            return TowerType.MiniGun;
        }

        public override void BeginFire()
        {
            headSprite.Visible = false;
            AddChild(fireSprite);
            fireSprite.RunAction(fireAni);
            fireSprite.Visible = true;

            float deltaX = Position.X - attackEnemy.Position.X;
            float deltaY = Position.Y - attackEnemy.Position.Y;
            Rotation = GetRotation(deltaX, deltaY);

            myFireTime = ShootSpeed;
            bShotDone = false;

            if (nFiringGuns == 0)
            {
                HSSManager.Instance.Play(SoundId.MinigunShoot);
            }
            nFiringGuns++;
            bFiring = true;
        }

        public override void StopFire()
        {
            base.StopFire();
            if (bFiring)
            {
                bFiring = false;
                nFiringGuns--;
            }
        }

        /// <summary>
        /// The first tick shoots; an enemy that died or got through meanwhile is not hurt.
        /// </summary>
        protected override void FireOnEnemy(float dt)
        {
            if (!bShotDone)
            {
                bShotDone = true;
                if (attackEnemy.EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                {
                    attackEnemy.Hurt(Damage);
                }
            }
            else
            {
                myFireTime -= dt;
                if (myFireTime < 0)
                {
                    StopFire();
                    TowerAttackState = eTowerAttackState.eSearchEnemy;
                }
            }
        }

        public override void Pause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
            {
                fireSprite.StopAllActions();
            }
        }

        /// <summary>
        /// A level change during the pause leaves the fire sprite detached; it is added back here.
        /// </summary>
        public override void UnPause()
        {
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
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
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy && !GameEngine.Instance.IsPauseGame)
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

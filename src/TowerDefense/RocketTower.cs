/*
 * A tower that fires one rocket per attack and then waits out a reload. BeginFire shows the fire
 * animation, turns toward the target and sets ReLoadTime to ShootSpeed. The first FireOnEnemy tick
 * launches a rocket through ObjectFactory and plays its sound. Later ticks count the reload down,
 * ending the fire display and then returning to searching. Image paths come in pairs per level,
 * head then body.
 */
using System.Collections.Generic;
using Cocos2d;

namespace TowerDefense
{
    class RocketTower : Tower
    {
        Cocos2d.Animate myRocketAni;
        public RocketTower()
        {
            spriteName = new string[6];
            for (int i = 0; i < 6; i += 2)
            {
                spriteName[i] = "Resources\\tower\\rocket\\rocketlevel" + (i / 2 + 1) + "_0.png";//head
                spriteName[i + 1] = "Resources\\tower\\rocket\\rocketlevel" + (i / 2 + 1) + "_1.png";//body
            }
            // Built from the current level's head image and reused; its animation is rebuilt per
            // level.
            fireSprite = Cocos2d.Sprite.SpriteWithFile(spriteName[Level * 2]);
            fireSprite.Visible = false;// for calculating the sprite content rect

            RotateSpeed = 10.0f;
            IsOneRocketOut = false;
        }

        public bool IsOneRocketOut { get; set; }
        public float ReLoadTime { get; set; }

        public override TowerType GetTowerType()
        {
            return TowerType.Rocket;
        }

        public override void BeginFire()
        {
            headSprite.Visible = false;
            AddChild(fireSprite);
            fireSprite.RunAction(myRocketAni);
            fireSprite.Visible = true;

            float deltaX = Position.X - attackEnemy.Position.X;
            float deltaY = Position.Y - attackEnemy.Position.Y;
            Rotation = GetRotation(deltaX, deltaY);//NOTE: this value should be changed only when we need its effect

            ReLoadTime = ShootSpeed;
            IsOneRocketOut = false;
        }

        protected override void FireOnEnemy(float dt)
        {
            if (!IsOneRocketOut)
            {
                ObjectFactory.Instance.LaunchARocket(position, attackEnemy, Level, Damage);
                HSSManager.Instance.Play(SoundId.RocketShoot);
                IsOneRocketOut = true;
            }
            else
            {
                ReLoadTime -= dt;
                // With ShootSpeed 2, the fire display stops 1.5 seconds after launch and the tower
                // searches again at 2 seconds. The Visible check limits StopFire to the ticks
                // where the sprite still shows.
                if (fireSprite.Visible && ReLoadTime < 0.5f)
                {
                    StopFire();
                }
                if (ReLoadTime < 0)
                {
                    TowerAttackState = eTowerAttackState.eSearchEnemy;
                }
            }
        }

        /// <summary>
        /// Swaps the head and fire animation for the new Level. If the tower is mid-attack, the
        /// fire animation restarts at once, without checking for a paused game.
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
            fireSprite.StopAllActions();
            fireSprite.Visible = false;
            Children.Remove(fireSprite);
            //headsprite init when tower init
            headSprite = Cocos2d.Sprite.SpriteWithFile(spriteName[Level * 2]);
            headSprite.Visible = true;
            AddChild(headSprite);
            // Two frames, head then body, at 0.1 seconds each; the Animate is not wrapped in
            // RepeatForever.
            Animation animation = new Animation("fire" + Level, 0.1f);
            for(int i=0;i<=1;i++)
            {
                animation.AddFrameWithFileName(spriteName[Level*2+i]);
            }
            myRocketAni = new Animate(animation, false);
            if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
            {
                fireSprite.Visible = true;
                fireSprite.RunAction(myRocketAni);
                AddChild(fireSprite);
            }
        }

        public override void ResetTowerData()
        {
            //headsprite init when tower init
            headSprite = Cocos2d.Sprite.SpriteWithFile(spriteName[Level * 2]);
            headSprite.Visible = true;
            AddChild(headSprite);
            //BodySprite
            Animation animation = new Animation("fire" + Level, 0.1f);
            for (int i = 0; i <= 1; i++)
            {
                animation.AddFrameWithFileName(spriteName[Level * 2 + i]);
            }
            myRocketAni = new Animate(animation, false);

        }
    }
}

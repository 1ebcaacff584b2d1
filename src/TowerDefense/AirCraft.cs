/*
 * An enemy drawn with a looping two-frame animation built from the sTexName_0 and sTexName_1
 * images. The animation runs while the enemy moves and is stopped on pause or death. Die switches
 * to the dying state, removes the enemy from the map and launches an explosion at its position. It
 * reports a path without searching and does nothing on path changes.
 */
using System;
using Cocos2d;

namespace TowerDefense
{
    class AirCraft : Enemy
    {
        RepeatForever moveAnimation;

        public AirCraft(string sTexName)
        {
	        //init moveSprite
	        moveSprite = Sprite.SpriteWithFile("Resources\\Enemy\\AirCraft\\"+sTexName+"_0.png");
	        AddChild(moveSprite);

	        //init enemy move animation
            Animation animation = new Animation("move", 0.5f);
            for (int i = 0; i <= 1; i++)
            {
                animation.AddFrameWithFileName("Resources\\Enemy\\AirCraft\\" + sTexName+"_" + i + ".png");
            }
            // One RepeatForever instance is kept and reused by MoveAnimation and UnPause.
            moveAnimation = new RepeatForever(new Animate(animation));
        }

        
        public override void InitEnemyData()
        {
            base.InitEnemyData();
            moveSprite.Visible = true;
        }

        public override void MoveAnimation()
        {
            //enemy move animation
	        moveSprite.RunAction(moveAnimation); 
        }
        public override void DyingAnimation()
        {
            moveSprite.StopAllActions();
            moveSprite.Visible = false;
        }

        /// <summary>
        /// Stops or restarts the loop only while the enemy is in the eMoveOnPath state.
        /// </summary>
        public override void Pause()
        {
	        if(EnemyMoveState == eEnemyMoveState.eMoveOnPath)
            {
                moveSprite.StopAllActions();
	        }
        }
        public override void UnPause()
        {
	        if(EnemyMoveState == eEnemyMoveState.eMoveOnPath)
            {
                moveSprite.RunAction(moveAnimation);
	        }
        }
        public override void ChangePath()
        {
        }
        public override Boolean TryToFindAPath()
        {
	        return true;
        }

        protected override void Die()
        {
            base.Die();
            EnemyMoveState = eEnemyMoveState.eDying;
            GameMap.Instance.RemoveEnemy(this);
            ObjectFactory.Instance.LaunchAnExplosion(position, ExplosionType.eCarExp);
        }
    }
}

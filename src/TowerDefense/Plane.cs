/*
 * A flying enemy with a looping two-frame flight animation. The animation runs while it moves,
 * stops on pause or death, and restarts on resume. Die removes it from the map with an explosion.
 * Disappear instead waits out myDisappearTime, then fades the sprite until it is fully
 * transparent, hides it and removes it from the map.
 */
using Cocos2d;

namespace TowerDefense
{
    class Plane : Enemy
    {
        RepeatForever moveAnimation;

        public Plane()
        {
            //init moveSprite
            moveSprite = Sprite.SpriteWithFile("Resources\\Enemy\\Plane\\flight_0.png");
            AddChild(moveSprite);
            //init enemy move animation
            Animation animation = new Animation("move", 0.5f);
            for (int i = 0; i <= 1; i++)
            {
                animation.AddFrameWithFileName("Resources\\Enemy\\Plane\\flight_" + i + ".png");
            }
            moveAnimation = new RepeatForever(new Animate(animation));
        }

        public override void InitEnemyData()
        {
            base.InitEnemyData();
            moveSprite.Visible = true;
        }

        public override void MoveAnimation()
        {
            moveSprite.RunAction(moveAnimation);
        }
        public override void DyingAnimation()
        {
            moveSprite.StopAllActions();
            moveSprite.Visible = false;
        }

        public override void Pause()
        {
            if (EnemyMoveState == eEnemyMoveState.eMoveOnPath)
            {
                moveSprite.StopAllActions();
            }
        }
        public override void UnPause()
        {
            if (EnemyMoveState == eEnemyMoveState.eMoveOnPath)
            {
                moveSprite.RunAction(moveAnimation);
            }
        }
        public override void ChangePath()
        {
        }
        public override bool TryToFindAPath()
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
        protected override void Disappear(float fTime)
        {
	        myDisappearTime -= fTime;
	        if(myDisappearTime <= 0){
		        // Fades by half the elapsed time per call, so starting from opacity 1.0 the fade
		        // lasts about 2 seconds.
		        moveSprite.Opacity -=fTime/2;
		        if(moveSprite.Opacity <=0)
		        {
			        moveSprite.Visible = false;
			        moveSprite.StopAllActions();
			        Visible = false;
                    GameMap.Instance.RemoveEnemy(this);
		        }
	        }
        }
    }
}

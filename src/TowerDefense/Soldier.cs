/*
 * A two-frame walking and dying enemy whose sprites come from files named by the given prefix.
 * MoveAnimation and DyingAnimation switch which sprite animates. Pause and UnPause stop and
 * restart the walk only while the enemy is on the path. Death switches the base class into the
 * dying state, and then each Disappear tick waits briefly, fades the death sprite out and removes
 * the enemy from the map.
 */
using Cocos2d;

namespace TowerDefense
{
    class Soldier : Enemy
    {
        RepeatForever moveAnimation;
        Animate dieAnimation;

        public Soldier(string sTex)
        {
            moveSprite = Sprite.SpriteWithFile(
                "Resources\\Enemy\\Soldier\\" + sTex + "walk0.png");
            AddChild(moveSprite);

            dieSprite = Sprite.SpriteWithFile(
                "Resources\\Enemy\\Soldier\\" + sTex + "die0.png");
            AddChild(dieSprite);

            // Walking shows each frame for 0.3 s and loops forever; dying plays frames 0 and 1
            // once at 0.2 s each.
            Animation move = new Animation("move", 0.3f);
            Animation die = new Animation("die", 0.2f);
            for (int i = 0; i < 2; ++i)
            {
                move.AddFrameWithFileName("Resources\\Enemy\\Soldier\\" + sTex + "walk" + i + ".png");
                die.AddFrameWithFileName("Resources\\Enemy\\Soldier\\" + sTex + "die" + i + ".png");
            }

            moveAnimation = new RepeatForever(new Animate(move));
            dieAnimation = new Animate(die, false);//不停止最后一桢
        }

        public override void InitEnemyData()
        {
            base.InitEnemyData();
            dieSprite.Visible = false;
        }

        public override void MoveAnimation()
        {
            dieSprite.StopAllActions();
            moveSprite.RunAction(moveAnimation);
            moveSprite.Visible = true;
        }

        public override void DyingAnimation()
        {
            moveSprite.StopAllActions();           
            dieSprite.RunAction(dieAnimation);
            dieSprite.Visible = true;
            // Opacity is reset to full so Disappear's fade starts from 1.
            dieSprite.Opacity = 1f;
        }

        public override void Pause()
        {
            if (EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                moveSprite.StopAllActions();
        }

        public override void UnPause()
        {
            if (EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                moveSprite.RunAction(moveAnimation);
        }

        protected override void Die()
        {
            base.Die();

            moveSprite.Visible = false;
            EnemyMoveState = eEnemyMoveState.eDying;
            DyingAnimation();
			// Short delay before the fade begins.
			myDisappearTime = 0.5f;
        }

		protected override void Disappear(float fTime)
		{
			myDisappearTime -= fTime;
			if(myDisappearTime <= 0.0f)
			{
				// The fade drops by half the elapsed time, so going from 1 to 0 takes about 2 s
				// after the 0.5 s delay.
				dieSprite.Opacity -= fTime / 2f;
				if(dieSprite.Opacity <= 0)
				{
					dieSprite.Visible = false;
                    dieSprite.StopAllActions();
					Visible = false;
					GameMap.Instance.RemoveEnemy(this);
				}
			}
		}
    }
}

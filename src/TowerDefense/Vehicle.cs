/*
 * A ground enemy drawn as one still image named by sTex. Moving just shows the sprite and dying
 * hides it. Die launches an explosion, marks the enemy as dying and removes it from the map.
 */
using Cocos2d;

namespace TowerDefense
{
    class Vehicle : Enemy
    {
        public Vehicle(string sTex)
	    {
	        //init moveSprite
	        moveSprite = Cocos2d.Sprite.SpriteWithFile("Resources\\Enemy\\Vehicle\\"+sTex+".png");
	        AddChild(moveSprite);
	    }

        public override void InitEnemyData()
        {
            base.InitEnemyData();
        }

        public override void MoveAnimation()
        {
            moveSprite.Visible = true;
        }

        public override void DyingAnimation()
        {
            moveSprite.Visible = false;
        }

        protected override void Die()
        {
            base.Die();
            ObjectFactory.Instance.LaunchAnExplosion(position, ExplosionType.eCarExp);
            moveSprite.Visible = false;
            EnemyMoveState = eEnemyMoveState.eDying;
            GameMap.Instance.RemoveEnemy(this);
        }
    }
}

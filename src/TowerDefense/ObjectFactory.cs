/*
 * Makes towers and enemies from their type, and runs the rockets, laser balls and explosions that
 * live on the game map between launch and burst. Launch puts a missile sprite on the map and in a
 * list. Each Tick first ages the explosions and removes finished ones, then moves every missile. A
 * missile that reaches its goal leaves the map, starts an explosion through LaunchAnExplosion and
 * hurts its target if it still has one. RemoveAllObjects takes every such sprite off the map and
 * empties both lists.
 */
using System;
using System.Collections.Generic;
using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// Builds towers and enemies, and keeps the rockets, laser balls and explosions that fly and
    /// burst on the map. Those are sprites added to the map above the towers; Tick moves them.
    /// </summary>
    class ObjectFactory
    {
        /// <summary>
        /// A rocket or a laser ball on its way to an enemy.
        /// </summary>
        private class Missile
        {
            public Sprite mySprite;
            public Enemy myTarget;
            /// <summary>
            /// Last known position of the target; the missile keeps flying to it after the target
            /// is let go.
            /// </summary>
            public CGPoint myTargetPos;
            public float fSpeed;
            /// <summary>
            /// Fixed at launch; for a laser ball the random damage is drawn once, when it is fired.
            /// </summary>
            public int nDamage;
            public ExplosionType eExplosion;
        }

        /// <summary>
        /// An explosion, removed once its time is up.
        /// </summary>
        private class Explosion
        {
            public Sprite mySprite;
            /// <summary>
            /// Starts at the animation length, 0.15 * 2 = 0.3 seconds, so the sprite is removed as
            /// its last frame runs out.
            /// </summary>
            public float fTimeLeft;
        }

        // Above every tower (2 to 5) and the aircraft (6).
        private const int ObjectZOrder = 7;

        /// <summary>
        /// Map units per second; a Tick of dt = 0.05 moves a rocket 200 * 0.05 = 10 units.
        /// </summary>
        private const float RocketSpeed = 200.0f;
        private const float LaserBallSpeed = 260.0f;

        private const float ExplosionFrameDelay = 0.15f;
        private const int ExplosionFrameNum = 2;

        /// <summary>
        /// The single shared instance, created with the class and reached through Instance.
        /// </summary>
        private static ObjectFactory instance = new ObjectFactory();

        private List<Missile> myMissileList = new List<Missile>();
        private List<Explosion> myExplosionList = new List<Explosion>();
        /// <summary>
        /// Seeded from the tick count, so laser damage rolls differ between runs.
        /// </summary>
        private Random random = new Random(Environment.TickCount);

        private ObjectFactory()
        {
        }

        public static ObjectFactory Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// A type without a case throws ArgumentOutOfRangeException.
        /// </summary>
        public static Tower CreateTower(TowerType type)
        {
            switch (type)
            {
                case TowerType.MiniGun:
                    return new MiniGunTower();
                case TowerType.Laser:
                    return new LaserTower();
                case TowerType.Rocket:
                    return new RocketTower();
                case TowerType.Fire:
                    return new FlameTower();
                case TowerType.Lightning:
                    return new LightningTower();
                case TowerType.Radio:
                    return new RadioTower();
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        /// <summary>
        /// Each kind has its own images: soldiers and ground vehicles under Resources\Enemy\Soldier
        /// and Vehicle, drones, helicopters and bombers under AirCraft, and the plane under Plane.
        /// </summary>
        public static Enemy CreateEnemy(EnemyDef def)
        {
            switch (def)
            {
                case EnemyDef.Soldier:
                    return new Soldier("soldier");
                case EnemyDef.YellowSoldier:
                    return new Soldier("yellowsoldier");
                case EnemyDef.BlueSoldier:
                    return new Soldier("bluesoldier");

                case EnemyDef.Truck:
                    return new Vehicle("truck");
                case EnemyDef.Hummer:
                    return new Vehicle("hummer");
                case EnemyDef.Buggy:
                    return new Vehicle("buggy");
                case EnemyDef.Quad:
                    return new Vehicle("quad");
                case EnemyDef.SixWheel:
                    return new Vehicle("sixwheel");
                case EnemyDef.LightTank:
                    return new Vehicle("lighttank");
                case EnemyDef.HeavyTank:
                    return new Vehicle("heavytank");
                case EnemyDef.Goliath:
                    return new Vehicle("goliath");
                case EnemyDef.GreenTank:
                    return new Vehicle("greentank");

                case EnemyDef.Drone:
                    return new AirCraft("drone");
                case EnemyDef.Helicopter:
                    return new AirCraft("helicopter");
                case EnemyDef.BTwo:
                    return new AirCraft("btwo");
                case EnemyDef.B52:
                    return new AirCraft("b52");

                case EnemyDef.Plane:
                    return new Plane();
            }
            // Any def without a case gives null.
            return null;
        }

        public void Tick(float dt)
        {
            // Both loops run backward, so RemoveAt(i) shifts only entries already visited.
            for (int i = myExplosionList.Count - 1; i >= 0; --i)
            {
                Explosion explosion = myExplosionList[i];
                explosion.fTimeLeft -= dt;
                if (explosion.fTimeLeft <= 0)
                {
                    RemoveFromMap(explosion.mySprite);
                    myExplosionList.RemoveAt(i);
                }
            }

            // Missiles move after explosions age, so an explosion started by a missile bursting
            // here keeps its full 0.3 seconds until the next Tick.
            for (int i = myMissileList.Count - 1; i >= 0; --i)
            {
                if (MoveMissile(myMissileList[i], dt))
                {
                    myMissileList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Missiles in flight are dropped without bursting, so they hurt nothing.
        /// </summary>
        public void RemoveAllObjects()
        {
            foreach (Missile missile in myMissileList)
            {
                RemoveFromMap(missile.mySprite);
            }
            myMissileList.Clear();

            foreach (Explosion explosion in myExplosionList)
            {
                RemoveFromMap(explosion.mySprite);
            }
            myExplosionList.Clear();
        }

        /// <summary>
        /// Shows a short explosion at pos, in map space.
        /// </summary>
        public void LaunchAnExplosion(CGPoint pos, ExplosionType type)
        {
            // The base path; the frames are that path plus _0.png and _1.png.
            string name = GetExplosionName(type);

            Explosion explosion = new Explosion();
            explosion.mySprite = Sprite.SpriteWithFile(name + "_0.png");
            explosion.mySprite.Position = pos;
            explosion.fTimeLeft = ExplosionFrameDelay * ExplosionFrameNum;

            Animation animation = new Animation(name, ExplosionFrameDelay);
            for (int i = 0; i < ExplosionFrameNum; ++i)
            {
                animation.AddFrameWithFileName(name + "_" + i + ".png");
            }

            // The sprite is a child of the map, so pos must be in map coordinates.
            GameMap.Instance.AddChild(explosion.mySprite, ObjectZOrder);
            explosion.mySprite.RunAction(new Animate(animation, false));
            myExplosionList.Add(explosion);

            // Only car explosions play a sound here.
            if (type == ExplosionType.eCarExp)
            {
                HSSManager.Instance.Play(SoundId.CarExplore);
            }
        }

        /// <summary>
        /// Sends a rocket of the tower level (0..2) from pos; it hurts the enemy for damage.
        /// </summary>
        public void LaunchARocket(CGPoint pos, Enemy enemy, int level, int damage)
        {
            // The level is counted from 0 and the file names from 1, so level 1 uses
            // rocketlevel2.png.
            Launch("Resources\\bullet\\rocketlevel" + (level + 1) + ".png", pos, enemy,
                RocketSpeed, damage, ExplosionType.eRocketExp);
        }

        /// <summary>
        /// Sends a laser ball of the tower level (0..2) from pos; it hurts the enemy for the laser
        /// tower's damage at that level.
        /// </summary>
        public void LaunchALaserBall(CGPoint pos, Enemy enemy, int level)
        {
            // Tower data levels are also counted from 1, hence level + 1.
            TowerData data = GameSetting.Instance.GetTowerData(TowerType.Laser, level + 1);
            // Random.Next excludes its upper bound, so the damage runs from MinDamage up to
            // MaxDamage - 1.
            Launch("Resources\\bullet\\laserballlevel" + (level + 1) + ".png", pos, enemy,
                LaserBallSpeed, random.Next(data.MinDamage, data.MaxDamage), ExplosionType.eLaserExp);
        }

        private void Launch(string file, CGPoint pos, Enemy enemy, float speed, int damage, ExplosionType type)
        {
            Missile missile = new Missile();
            missile.mySprite = Sprite.SpriteWithFile(file);
            missile.mySprite.Position = pos;
            missile.myTarget = enemy;
            // Taken now, so the missile has a goal even if its target is dropped before the first
            // Tick.
            missile.myTargetPos = enemy.Position;
            missile.fSpeed = speed;
            missile.nDamage = damage;
            missile.eExplosion = type;
            // The vector from the target back to the launch point, the same argument order the
            // towers use when they aim.
            missile.mySprite.Rotation = Tower.GetRotation(pos.X - enemy.Position.X, pos.Y - enemy.Position.Y);

            GameMap.Instance.AddChild(missile.mySprite, ObjectZOrder);
            myMissileList.Add(missile);
        }

        /// <summary>
        /// Moves the missile toward its target and returns true once it has burst. A target that
        /// has died or left the map is let go: the missile flies on to where it was last seen and
        /// bursts there without hurting anyone.
        /// </summary>
        private bool MoveMissile(Missile missile, float dt)
        {
            if (missile.myTarget != null)
            {
                // The target is followed only while it moves on its path and is still in the map's
                // enemy list; otherwise it is set to null for good, and later ticks skip this
                // block.
                if (missile.myTarget.EnemyMoveState == eEnemyMoveState.eMoveOnPath
                    && GameMap.Instance.EnemyList.Contains(missile.myTarget))
                {
                    missile.myTargetPos = missile.myTarget.Position;
                }
                else
                {
                    missile.myTarget = null;
                }
            }

            CGPoint pos = missile.mySprite.Position;
            float dx = missile.myTargetPos.X - pos.X;
            float dy = missile.myTargetPos.Y - pos.Y;
            // Example: 30 units from the goal at speed 200 and dt 0.05, step is 10, so the missile
            // moves a third of the way; at 8 units it bursts this tick instead of overshooting.
            float distance = (float)Math.Sqrt(dx * dx + dy * dy);
            float step = missile.fSpeed * dt;

            if (distance > step)
            {
                // Moves exactly step units along the unit vector toward the goal.
                missile.mySprite.Position = new CGPoint(pos.X + dx / distance * step, pos.Y + dy / distance * step);
                // Negated like the vector at launch, so the sprite keeps the same facing rule
                // while it flies.
                missile.mySprite.Rotation = Tower.GetRotation(-dx, -dy);
                return false;
            }

            // The sprite is not moved on this last tick; the explosion shows at the goal, not at
            // the sprite's last position.
            RemoveFromMap(missile.mySprite);
            LaunchAnExplosion(missile.myTargetPos, missile.eExplosion);
            if (missile.myTarget != null)
            {
                missile.myTarget.Hurt(missile.nDamage);
            }
            // True tells Tick to drop the missile from its list.
            return true;
        }

        private static string GetExplosionName(ExplosionType type)
        {
            switch (type)
            {
                // Each case returns a base path that LaunchAnExplosion completes with the frame
                // number and .png.
                case ExplosionType.eRocketExp:
                    return "Resources\\explosion\\rocketexp";
                case ExplosionType.eLaserExp:
                    return "Resources\\explosion\\laserexp";
                case ExplosionType.eRadioExp:
                    return "Resources\\explosion\\radioexp";
                case ExplosionType.eCarExp:
                    return "Resources\\explosion\\carexp";
                // Any type without its own case, lightning included, uses the lightexp images.
                default:
                    return "Resources\\explosion\\lightexp";
            }
        }

        private static void RemoveFromMap(Sprite sprite)
        {
            // Stops the animation and detaches the sprite from the map; the caller still removes
            // the list entry itself.
            sprite.StopAllActions();
            sprite.Parent = null;
            GameMap.Instance.Children.Remove(sprite);
        }
    }
}

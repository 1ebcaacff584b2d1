/*
 * A map enemy that follows a queue of grid waypoints from the path manager toward the exit.
 * BeginToMove takes the first node as the current cell. After that, each Tick moves the sprite
 * toward the next cell's pixel centre, turns it smoothly when the direction changes, and pops the
 * next node on arrival. When the queue runs out, the enemy deducts Damage from the base and
 * removes itself from the map. Damage from Hurt can end in Die, and subclasses drive the dying and
 * disappearing animation through the virtual hooks.
 */
using System;
using System.Collections.Generic;

using Cocos2d;

namespace TowerDefense
{
	internal class Enemy : CocosNode
	{
        LifeBar myLifeBar;

		private float myLife = 100.0f;
		private float myTotalLife = 100.0f;

		protected Sprite moveSprite;
		protected Sprite dieSprite;

		/// <summary>
		/// Seconds the life bar stays visible after a hit; Tick counts it down only while on the
		/// path.
		/// </summary>
		float fShowBarTime = 1.0f;

        /// <summary>
        /// Signed degrees still left to rotate; the sign picks the turn direction and MoveInOneStep
        /// drives it to zero.
        /// </summary>
        protected float fTurnAngle;
        protected bool bTurning;
		/// <summary>
		/// Set when the sprite reaches its target cell, so the next MoveInMap fetches a new
		/// waypoint instead of moving.
		/// </summary>
		protected bool bMoveOneStep;

        /// <summary>
        /// Pixel target of the current step in map coordinates; the sprite's position is moved
        /// toward it.
        /// </summary>
        protected CGPoint myCurPos;
        /// <summary>
        /// The cell being walked into; myLastGrid is the cell just left and serves as the
        /// replanning origin.
        /// </summary>
        private CGPoint myCurGrid;
        private CGPoint myLastGrid;
		
		protected float myDisappearTime = 4.0f;

		bool bSlowDown;
		float fSlowTime;

        private List<PathNode> myMapPath = new List<PathNode>();
		private SearchNode mySearchNode = new SearchNode();

		public Enemy()
		{
			//实例化血条
			myLifeBar = new LifeBar();
			myLifeBar.Visible = false;
			myLifeBar.Rotation = -Rotation;
            AddChild(myLifeBar, 1);
		}

		public virtual void InitEnemyData() 
		{
            IsChangePath = false;
            EnemyMoveState = eEnemyMoveState.eMoveOnPath;        
		}

		//敌人必要属性
		public float Life 
		{
			set 
			{
				// Resets both current and maximum life, so a full bar matches the new total.
				myTotalLife = myLife = value;
				myLifeBar.Length = 1.0f;
			}

			get 
			{
				return myLife;
			}
		}

		public bool IsDead
		{
			get
			{
				return Life <= 0.0f;
			}
		}

		public float NormalSpeed
		{
			set;get;
		}

		public float Speed
		{
			set; get;
		}

		public int Income
		{
			set; get;
		}

        public int Damage
		{
			set; get;
		}

		public Direction MyDir
		{
			set; get;
		}

        public List<PathNode> MyPathList
        {
			get
			{
				return myMapPath;
			}

			set
			{
				myMapPath = value;
			}
        }

		public SearchNode PathHeadNode
		{
			set
			{
				mySearchNode = value;
			}

			get
			{
				return mySearchNode;
			}
		}

		public eEnemyMoveState EnemyMoveState
		{
			set;
			get;
		}

		public bool IsChangePath
		{
			set;
			get;
		}

		public int CurGridX
		{
			get
			{
				// While walking, the cell just left is reported. In every other state the map
				// start cell is reported, so path searches then begin at the start.
				if(EnemyMoveState == eEnemyMoveState.eMoveOnPath)
				{
                    return (int)myLastGrid.X;
				}
				else
					return (int)GameSetting.Instance.StartPosition.X;
			}
		}

		public int CurGridY
		{
			get
			{
				if(EnemyMoveState == eEnemyMoveState.eMoveOnPath)
				{
					return (int)myLastGrid.Y;
				}
				else
					return (int)GameSetting.Instance.StartPosition.Y;
			}
		}

		public virtual void UnPause()
		{
		}

		public virtual void Pause()
		{
		}

		public void SetSlowDown(float fTime)
		{
			if(!bSlowDown)
			{
				// Speed is halved only on the first hit; repeated slows just refresh the timer.
				// When it expires MoveInMap restores NormalSpeed, not the speed from before the
				// slow.
				Speed /= 2;
				bSlowDown = true;
				fSlowTime = fTime;
			}
			else
				fSlowTime = fTime;
		}

        public CGPoint CurGrid
        {
            get { return myCurGrid; }
        }

        public CGPoint LastGrid
        {
            get { return myLastGrid; }
        }

		//修正方法
        public virtual void ChangePath()
        {
			TryToFindAPath();
            PathManager.Instance.MakePath(MyPathList,PathHeadNode);

            // Only the first three entries are checked. If the current target cell is among them,
            // the earlier entries are dropped so the walk resumes from it. For a path [last, cur,
            // next], i = 1 matches and the list becomes [cur, next]. Otherwise the new path is
            // kept whole.
            for (int i = 0; i<MyPathList.Count; i++)
            {
                if (i > 2)
                {
                    return;
                }
                
                if (MyPathList[i].myXPos == myCurGrid.X && 
                    MyPathList[i].myYPos == myCurGrid.Y)
                {
                    //忘记当前目标点之前的路点
                    MyPathList.RemoveRange(0, i);
                    return;
                }
            } 
        }

		//查找现有点到出口点的路径，不查找 CurGrid 到出口点的路径
		public virtual bool TryToFindAPath()
		{
			// The search starts at CurGridX/CurGridY, the last cell, rather than the cell being
			// entered, and ends at the exit. The result lands in mySearchNode for MakePath.
			SearchNode src = new SearchNode();
			src.myXPos = CurGridX;
			src.myYPos = CurGridY;

			SearchNode tgt = new SearchNode();
			tgt.myXPos = (int)GameSetting.Instance.ExitPosition.X;
			tgt.myYPos = (int)GameSetting.Instance.ExitPosition.Y;

			PathManager.Instance.ResetPathFindData(src,tgt,GameMap.Instance.MapData);

			return PathManager.Instance.SearchPath(ref mySearchNode);
		}

        //受伤
		public virtual void Hurt(int damage)
		{
			myLife -= damage;
			// The bar shows the remaining fraction: 30 left of 100 gives length 0.3.
			myLifeBar.Length = myLife / myTotalLife;
			//显示血条
			if(!myLifeBar.Visible)
			{
				myLifeBar.Visible = true;
				fShowBarTime = 1.0f;
			}

			//敌人死亡
			if(IsDead)
			{
				// The bar is detached before Die so no dead enemy keeps drawing it.
				myLifeBar.Visible = false;
				myLifeBar.Parent = null;
				Children.Remove(myLifeBar);
				
				Die();
			}
		}

		public virtual void MoveAnimation()
		{
		}

		public virtual void DyingAnimation()
		{
		}

		public void BeginToMove()
		{
			// Callers must fill MyPathList and set MyDir first. ChangeDir snaps rotation to MyDir,
			// the head node becomes the current cell, and GetNextStep targets the following node.
			if(MyPathList.Count == 0)
			{
				throw new Exception("No Path for enemy");
			}

			ChangeDir();

			//实例化当前格
			myCurGrid = new CGPoint(MyPathList[0].myXPos, MyPathList[0].myYPos);
			MyPathList.RemoveAt(0);

			GetNextStep();
		}

		public virtual void Tick(float dt)
		{
            switch (EnemyMoveState)
            {
                case eEnemyMoveState.eMoveOnPath:
                    // The bar timer and movement run only on the path; other states (such as
                    // eBase) do nothing here.
                    if(myLifeBar.Visible)
				    {
					    fShowBarTime -= dt;
					    if(fShowBarTime <= 0.0f)
						    myLifeBar.Visible = false;
				    }
                    MoveInMap(dt);
                    break;
                case eEnemyMoveState.eDying:
                    Disappear(dt);
                    break;
            }
		}

		//行走
        protected virtual void MoveInMap(float fTime)
        {
                //被冰冻而造成移动速度减慢
				if(bSlowDown)
				{
					fSlowTime -= fTime;
					if(fSlowTime <= 0.0f)
					{
						bSlowDown = false;
						Speed = NormalSpeed;
					}
				}

				//修路
				if(IsChangePath)
				{
					IsChangePath = false;

					ChangePath();
					// Forcing a fetch makes the enemy retarget immediately along the rebuilt path.
					bMoveOneStep = true;
				}

                //走到格子中心
                if (bMoveOneStep)
                {
                    bMoveOneStep = false;

                    GetNextStep();
                }
                else
                {
                    MoveInOneStep(fTime);
                }        
		}

		protected void GetNextStep()
		{
			if(MyPathList.Count != 0)
			{
                // The cell being left becomes myLastGrid, which CurGridX/CurGridY report for
                // replanning.
                myLastGrid = new CGPoint(myCurGrid.X, myCurGrid.Y);

				// Grid cells are 40 pixels: cell (3, 5) gives (120, 200) before the map offset is
				// applied.
				myCurPos.X = MyPathList[0].myXPos * 40;
				myCurPos.Y = MyPathList[0].myYPos * 40;
                myCurGrid = new CGPoint(MyPathList[0].myXPos, MyPathList[0].myYPos);
				//转换为Map所在的坐标，由于Map在Scene层的(40,50)位置
				GameMap.Instance.ScreenPosToMapPos(ref myCurPos);

				RotateOnDir();

                MyPathList.RemoveAt(0);
			}
			else
			{
				// The path is exhausted, so the enemy has reached the base: Damage is taken from
				// the base's life and the enemy leaves the map.
				EnemyMoveState = eEnemyMoveState.eBase;

				GameEngine.Instance.BaseLife -= Damage;

				//移出窗口
				StopMove();
			}
		}

		protected virtual void MoveInOneStep(float fTime)
		{
			if(bTurning)
			{
				if(fTurnAngle > 0)
				{
					// Turning runs at 270 degrees per second, so a 90 degree turn takes 1/3 s.
					// Movement continues during the turn, and ChangeDir snaps to the exact angle
					// when it ends.
					Rotation += 270.0f * fTime;
					fTurnAngle -= 270.0f * fTime;

					if(fTurnAngle <= 0)
					{
						bTurning = false;
						ChangeDir();
					}
				}
				else
				{
					Rotation -= 270.0f * fTime;
					fTurnAngle += 270.0f * fTime;

					if(fTurnAngle >= 0)
					{
						bTurning = false;
						ChangeDir();
					}
				}
			}

			float fSpeed = fTime * Speed;

			switch(MyDir)
			{
				case Direction.eRight:
				{
					// If this frame's step would reach or pass the target, the sprite is placed
					// exactly on it and the next waypoint is requested, so it never overshoots a
					// cell.
					if(position.X + fSpeed >= myCurPos.X)
					{
						position.X = myCurPos.X;
						bMoveOneStep = true;
					}
					else
						position.X += fSpeed;
				}
					break;
				case Direction.eLeft:
				{
					if(position.X - fSpeed <= myCurPos.X)
					{
						position.X = myCurPos.X;
						bMoveOneStep = true;
					}
					else
						position.X -= fSpeed; 
				}
					break;
				case Direction.eDown:
				{
					if(position.Y-fSpeed <= myCurPos.Y )
					{
						position.Y = myCurPos.Y;
						bMoveOneStep = true;
					}
					else
						position.Y -= fSpeed;
				}
					break;
                case Direction.eUp:
				{
					if(position.Y+fSpeed >= myCurPos.Y)
					{
						position.Y = myCurPos.Y;
						bMoveOneStep = true;
					}
					else
						position.Y += fSpeed;
				}
					break;
			}
		}

		protected virtual void RotateOnDir() 
		{
			//rotate position
			float dx = myCurPos.X - position.X;
			float dy = myCurPos.Y - position.Y;
			// Vertical offset wins over horizontal; steps are assumed to be along one axis. The
			// sign of fTurnAngle comes from the old direction, for example Right to Up gives -90
			// and Left to Up gives +90.
			if(Math.Abs(dy) > 0)
			{
				if(dy > 0)
				{
					if(MyDir!=Direction.eUp)
					{
						bTurning = true;
						fTurnAngle = (MyDir==Direction.eRight)?-90:90;
					}

					MyDir = Direction.eUp;
				}
				else
				{
					if(MyDir!=Direction.eDown)
					{
						bTurning = true;
						fTurnAngle = (MyDir==Direction.eLeft)?-90:90;
					}

					MyDir = Direction.eDown;
				}
			}
			else if(Math.Abs(dx) > 0)
			{
				if(dx>0)
				{
					if(MyDir!=Direction.eRight)
					{
						bTurning = true;
						fTurnAngle = (MyDir==Direction.eUp)?90:-90;
					}

					MyDir = Direction.eRight;
				}
				else
				{
					if(MyDir!=Direction.eLeft)
					{
                        bTurning = true;
						fTurnAngle = (MyDir==Direction.eDown)?90:-90;
					}
					MyDir = Direction.eLeft;
				}
			}
		}

		void ChangeDir() 
		{
			// Fixed facing angles: down 0, up 180, left 90, right 270.
			switch(MyDir)
			{
                case Direction.eDown:
					Rotation = 0.0f;
					break;
				case Direction.eUp:
					Rotation = 180.0f;
					break;
				case Direction.eLeft:
					Rotation = 90.0f;
					break;
				case Direction.eRight:
					Rotation = 270.0f;
					break;
			}
		}

		public void StopMove()
		{
			Visible = false;
			// Relies on a subclass having created moveSprite.
			moveSprite.Visible = false;
			moveSprite.StopAllActions();
			GameMap.Instance.RemoveEnemy(this);
		}

		protected virtual void Die()
		{
			//获得金钱
			GameEngine.Instance.PlayerMoney += Income;
			GameEngine.Instance.GameScore += Income;
		}

		protected virtual void Disappear(float fTime)
		{
		}
	}
}

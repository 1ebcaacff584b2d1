/*
 * Defines towers as scene nodes that run a search, aim and fire cycle on each Tick. Tower picks
 * the nearest non-dying enemy in range and turns toward it at 360 degrees a second. Within 20
 * degrees it switches to firing. Its per-level stats are loaded from GameSetting whenever Level
 * changes. RadioTower shows a wave animation for a shot, fades it, then damages enemies in range
 * once, and it rebuilds its head sprite and animation in ChangeOnLevel.
 */
using System;
using Cocos2d;
namespace TowerDefense
{
	class Tower:CocosNode
	{
		/// <summary>
		/// Degrees per second used by TurningOnEnemy.
		/// </summary>
		float myRotateSpeed = 360;
		System.Random random = new Random(Environment.TickCount);

		/// <summary>
		/// Levels run from 0 to TotalLevel - 1, so LevelUp stops at level 2.
		/// </summary>
		const int TotalLevel = 3;

		protected Enemy attackEnemy;

		protected TowerRange myTowerRange;

		bool bSelecting;				//是否是被选中的Tower
		int myLevel;					//塔的等级

		protected Sprite headSprite;	//塔的头
		protected Sprite fireSprite;	//开火的动画
		protected String[] spriteName;	//每级塔，名字不同
		protected RepeatForever fireAni;	//开火动画

		/// <summary>
		/// Setting Level here loads level 1 stats through LoadTowerData. GetTowerType is virtual,
		/// so a subclass's type is used even though the subclass constructor has not run yet.
		/// </summary>
		public Tower()
		{
			myTowerRange = new TowerRange();
			this.AddChild(myTowerRange, 3);

			Level = 0;
			ShowTowerRange = false;
			TowerAttackState = eTowerAttackState.eSearchEnemy;
		}

		public int Level 
		{ 
			get { return this.myLevel;}
			set 
			{ 
				this.myLevel = value;
				LoadTowerData();
			} 
		}

        public int MinDamage { get; set; }
        public int MaxDamage { get; set; }

		/// <summary>
		/// Random.Next excludes its upper bound, so MinDamage 5 and MaxDamage 10 yield 5 to 9; it
		/// throws when MinDamage exceeds MaxDamage.
		/// </summary>
		public int Damage { get { return random.Next(MinDamage, MaxDamage); } }
        public int Price { get; set; }			//价格
        public int UpgradePrice { get; set; }	//升级价格
        public int SellPrice { get; set; }		//出售价格
        public float ShootSpeed { get; set; }

        public int GridX { get; set; }
        public int GridY { get; set; }

        public float RotateSpeed { get; set; }
        /// <summary>
        /// Set as a radius but read back squared, to compare against squared distances. Range 100
        /// reads as 10000, so an enemy at dx 60, dy 80 (10000) is just out of range.
        /// </summary>
        public float FireRange 
		{ 
			get{return myTowerRange.FireRange * myTowerRange.FireRange;}
			set{myTowerRange.FireRange = value;}
		}

		/// <summary>
		/// Requires headSprite to exist; fireSprite may be null.
		/// </summary>
		public bool IsSelecting 
		{ 
			get{return bSelecting;}
			set
			{
				bSelecting = value;
				//头上的东东透明化
				if (bSelecting)
				{
					headSprite.Opacity = 0.6f;
					if (fireSprite != null)
					{
						fireSprite.Opacity = 0.6f;
					}
				}
				else
				{
					headSprite.Opacity = 1.0f;
					if (fireSprite != null)
					{
						fireSprite.Opacity = 1.0f;
					}
				}
			}
		}

		public bool ShowTowerRange
		{
			get{ return myTowerRange.Visible;}
			set{ myTowerRange.Visible = value;}
		}

		public eTowerAttackState TowerAttackState { get; set; }

		public virtual TowerType GetTowerType()
		{
			return TowerType.MiniGun;
		}

		public virtual void BeginFire()
		{
		}

		/// <summary>
		/// Undoes what BeginFire set up by detaching the fire sprite and showing the head again;
		/// fireSprite must not be null.
		/// </summary>
		public virtual void StopFire() 
		{
			this.fireSprite.StopAllActions();

			fireSprite.Parent = null;
			Children.Remove(fireSprite);

			fireSprite.Visible = false;
			headSprite.Visible = true;
		}

		/// <summary>
		/// Falls back to searching once the target leaves the squared range or stops moving along
		/// the path; otherwise the tower keeps turning.
		/// </summary>
		protected virtual void TryToAimEnemy(float fTime)
		{
			float dx = Position.X - attackEnemy.Position.X;
			float dy = Position.Y - attackEnemy.Position.Y;

			if (attackEnemy.EnemyMoveState == eEnemyMoveState.eMoveOnPath)
			{
				var range = dx * dx + dy * dy;
				if (range < FireRange)
				{
					TurningOnEnemy(dx, dy, fTime);
				}
				else
				{
					TowerAttackState = eTowerAttackState.eSearchEnemy;
				}
			}
			else
			{
				TowerAttackState = eTowerAttackState.eSearchEnemy;
			}
		}

		protected virtual void FireOnEnemy(float dt)
		{
		}

		public virtual void UnPause()
		{
		}

		public virtual void Pause()
		{
		}

		public void Tick(float dt)
		{
			switch (TowerAttackState)
			{
				case eTowerAttackState.eSearchEnemy:
					SearchAnEnemy();
					break;

				case eTowerAttackState.eTryToAimEnemy:
					TryToAimEnemy(dt);
					break;

				case eTowerAttackState.eFireOnEnemy:
					FireOnEnemy(dt);
					break;
			}
		}

		/// <summary>
		/// Keeps the closest enemy that is not dying and lies within range, comparing squared
		/// distances. When none qualifies, attackEnemy is left as it was and the state does not
		/// change.
		/// </summary>
		protected void SearchAnEnemy()
		{
			if (GameEngine.Instance.GameState != GameState.Playing)
			{
				return;
			}

			double dMinRange = 0;
			for (int i = 0; i < GameMap.Instance.EnemyList.Count; ++i)
			{
				Enemy enemy = GameMap.Instance.EnemyList[i];
				//不是死掉的，判断距离
                if (enemy.EnemyMoveState != eEnemyMoveState.eDying)
				{
					float dx = Position.X - enemy.Position.X;
					float dy = Position.Y - enemy.Position.Y;
					double dRange = dx * dx + dy * dy;

					if (dRange < FireRange)
					{
						if (dMinRange == 0)
						{
							//第一个
							dMinRange = dRange;
							attackEnemy = enemy;
						}
						else
						{
							if (dRange < dMinRange)
							{
								dMinRange = dRange;
								attackEnemy = enemy;
							}
						}
					}
				}
			}

			if (dMinRange > 0)
			{
				//找到了，准备开火
				TowerAttackState = eTowerAttackState.eTryToAimEnemy;
			}			
		}

		/// <summary>
		/// The angle gap is wrapped to turn the shorter way. With Rotation 350 and a target of 30,
		/// dRot is -320, which wraps to 40, so the tower turns positive by 360 * fTime. Once the
		/// gap is 20 or less, firing begins.
		/// </summary>
		public virtual void TurningOnEnemy(float dx, float dy, float fTime)
		{
			float dRot = GetRotation(dx, dy);
			if (Rotation < 0)
			{
				Rotation += 360;
			}
			dRot = dRot - Rotation;
			if (Rotation < 180 && dRot > 180)
			{
				dRot = dRot - 360;
			}
			else if (Rotation > 180 && dRot < -180)
			{
				dRot = dRot + 360;
			}

			if (Math.Abs(dRot) > 20)
			{
				if (dRot > 0)
				{
					Rotation += myRotateSpeed * fTime;
				}
				else
				{
					Rotation -= myRotateSpeed * fTime;
				}
			}
			else
			{
				TowerAttackState = eTowerAttackState.eFireOnEnemy;
				BeginFire();
			}
		}

		/// <summary>
		/// dx and dy are tower minus enemy. Atan times 2/pi times 90 converts radians to degrees,
		/// and the result is folded into 0 to 360: dx 1, dy -1 gives -45, then 315. On the axes, dx
		/// 0 gives 180 for positive dy and 0 otherwise, and dy 0 gives 270 or 90.
		/// </summary>
		public static float GetRotation(float dx, float dy)
		{
			if (dx == 0)
			{
				if (dy > 0)
				{
					return 180;
				}
				else
				{
					return 0;
				}
			}

			if (dy == 0)
			{
				if (dx > 0)
				{
					return 270;
				}
				else
				{
					return 90;
				}
			}

			float r = (float)(Math.Atan(dx / dy) * 2 / Math.PI * 90);
			if (dy > 0)
			{
				r += 180;
			}

			if (r < 0)
			{
				r += 360;
			}

			return r;
		}

		/// <summary>
		/// Money is taken before Level rises, so the current level's UpgradePrice is charged; the
		/// Level setter then loads the next level's stats. Selection data is reset even at the top
		/// level.
		/// </summary>
		public virtual void LevelUp()
		{
			if (Level < TotalLevel - 1)
			{
				//升级
				GameEngine.Instance.PlayerMoney -= UpgradePrice;
				++Level;

                HSSManager.Instance.Play(SoundId.TowerInstall);

				ChangeOnLevel();
			}

			GameMap.Instance.ResetSelUnitData();
		}

		public virtual void ChangeOnLevel()
		{
			
		}

		public virtual void ResetTowerData()
		{
		}

		/// <summary>
		/// A shot in progress is stopped first, so its fire sprite is detached before the unit
		/// leaves the map.
		/// </summary>
		public void Sell()
		{
			//卖出
            HSSManager.Instance.Play(SoundId.TowerSell);

			if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
			{
				StopFire();
			}
			GameMap.Instance.DeleteUnit(this);
			GameEngine.Instance.PlayerMoney += SellPrice;
		}

		private void LoadTowerData()
		{
			// Tower data is keyed by a 1-based level, hence Level + 1; when no entry is found the
			// previous stats stay.
			TowerData towerData = GameSetting.Instance.GetTowerData(GetTowerType(), Level + 1);
			if(towerData != null)
			{
				ShootSpeed = towerData.ShootSpeed;
				Price = towerData.Price;
				UpgradePrice = towerData.UpgradePrice;
				SellPrice = towerData.SellPrice;
				MinDamage = towerData.MinDamage;		
				MaxDamage = towerData.MaxDamage;
				FireRange = towerData.Range;
			}
		}
	}

	class RadioTower : Tower
	{
		public RadioTower()
		{
			// Five names per level: index Level*5 is the head image and the next four are fire
			// frames, so level 1 uses indices 5 to 9.
			spriteName = new String[15];
			for (int i = 0; i < 15; i += 5)
			{
				spriteName[i] = "Resources\\tower\\radio\\wavelevel" + (i / 5 + 1) + "_0.png";
				spriteName[i + 1] = "Resources\\tower\\radio\\wavelevel" + (i / 5 + 1) + "_1.png";
				spriteName[i + 2] = "Resources\\tower\\radio\\wavelevel" + (i / 5 + 1) + "_2.png";
				spriteName[i + 3] = "Resources\\tower\\radio\\wavelevel" + (i / 5 + 1) + "_3.png";
				spriteName[i + 4] = "Resources\\tower\\radio\\wavelevel" + (i / 5 + 1) + "_4.png";
			}

			// Uses frame 1 of level 0 because Level is still 0 here. headSprite and myFireAni are
			// created only by ChangeOnLevel, which must run before the tower fires or is selected.
			fireSprite = Sprite.SpriteWithFile(spriteName[Level * 5 + 1]);
			fireSprite.Visible = false;

			RotateSpeed = 4;
			myFireTime = 1.0f;
		}

		public override TowerType GetTowerType()
		{
			return TowerType.Radio;
		}

		public override void BeginFire()
		{
			headSprite.Visible = false;
			this.AddChild(fireSprite);

			fireSprite.Opacity = 1.0f;
			fireSprite.RunAction(myFireAni);
			fireSprite.Visible = true;

			// myFireTime restarts at ShootSpeed and times this shot in FireOnEnemy.
			myFireTime = ShootSpeed;

			float dx = Position.X - attackEnemy.Position.X;
			float dy = Position.Y - attackEnemy.Position.Y;

			// Snaps to the exact bearing, covering the up to 20 degrees that turning left over.
			Rotation = GetRotation(dx, dy);

            HSSManager.Instance.Play(SoundId.RadioShoot);	//发射声音

			bAttackDone = false;	//没有打伤
		}
		
		public override void Pause()
		{
			if (TowerAttackState == eTowerAttackState.eFireOnEnemy)
			{
				this.fireSprite.StopAllActions();
			}
		}

		public override void UnPause()
		{
			// Once the wave has faded out and hit, its fire stays hidden.
			if (TowerAttackState == eTowerAttackState.eFireOnEnemy && !bAttackDone)
			{
				fireSprite.RunAction(myFireAni);

				if (!fireSprite.Visible)
				{
					fireSprite.Visible = true;
					this.AddChild(fireSprite);
				}
			}
		}

		public override void TurningOnEnemy(float dx, float dy, float ft)
		{
			base.TurningOnEnemy(dx, dy, ft);
			headSprite.Rotation = -Rotation;
		}

		/// <summary>
		/// Timeline with ShootSpeed 2: for the first second the wave stays at full opacity. After
		/// that the head shows and opacity drops by dt each tick, so it falls from 1.0 to 0.1 about
		/// 0.9 s later; then the sprite is removed and damage is dealt. Once myFireTime goes below
		/// 0 the tower searches again.
		/// </summary>
		protected override void FireOnEnemy(float dt)
		{
			if (myFireTime < 0)
			{
				//跳转到搜敌状态
				TowerAttackState = eTowerAttackState.eSearchEnemy;
			}
			else
			{
				myFireTime -= dt;
				if (myFireTime < ShootSpeed - 1)
				{
					if (!headSprite.Visible)
					{
						headSprite.Visible = true;
					}
					if (fireSprite.Opacity > 0.1)
					{
						fireSprite.Opacity -= dt;
					}
					else
					{
						StopFire();

						if(!bAttackDone)
						{
							bAttackDone = true;
							DamageOnEnemies();
						}
					}
				}
			}
		}

		/// <summary>
		/// Swaps the head for this level's image and rebuilds the four-frame fire animation at 0.25
		/// s per frame. A shot in progress is restarted on the new animation unless the game is
		/// paused.
		/// </summary>
		public override void ChangeOnLevel()
		{
			if (headSprite != null)
			{
				headSprite.Parent = null;
				Children.Remove(headSprite);
			}

			fireSprite.Parent = null;
			Children.Remove(fireSprite);

			headSprite = Sprite.SpriteWithFile(spriteName[Level * 5]);

			headSprite.Visible = true;
			this.AddChild(headSprite);

			fireSprite.StopAllActions();
			fireSprite.Visible = false;

			Animation fire = new Animation("fire" + Level, 0.25f);
			for (int i = 1; i <= 4; ++i)
			{
				fire.AddFrameWithFileName(spriteName[Level * 5 + i]);
			}
			myFireAni = new Animate(fire, false);

			if (TowerAttackState == eTowerAttackState.eFireOnEnemy 
				&& !GameEngine.Instance.IsPauseGame)
			{
				fireSprite.Visible = true;
				fireSprite.RunAction(myFireAni);
				this.AddChild(fireSprite);
			}
		}

		/// <summary>
		/// Hits every enemy within squared range that is moving along the path, not only the
		/// targeted one.
		/// </summary>
		private void DamageOnEnemies()
		{
			if (GameEngine.Instance.GameState != GameState.Playing)
			{
				return;
			}

			for (int i = 0; i < GameMap.Instance.EnemyList.Count; ++i)
			{
				Enemy enemy = GameMap.Instance.EnemyList[i];
				if (enemy.EnemyMoveState != eEnemyMoveState.eMoveOnPath)
				{
					continue;
				}

				float dx = Position.X - enemy.Position.X;
				float dy = Position.Y - enemy.Position.Y;
				double dRange = dx * dx + dy * dy;

				if (dRange < FireRange)
				{
					// At level 0 only enemies whose bearing differs from the tower rotation by
					// under 90 or over 150 degrees, the shorter way round, are hit. Higher levels
					// hit everything in range.
					if (Level == 0)
					{				
						float dRot = GetRotation(dx, dy);
						// With Rotation 0, a bearing of 120 stays 120 and misses, while 200 folds
						// to 160 and is hit.
						dRot = Math.Abs(dRot - Rotation);
						if (dRot > 180)
							dRot = 360 - dRot;
						if (dRot < 90 || dRot > 150)
						{
							enemy.Hurt(Damage);
							ObjectFactory.Instance.LaunchAnExplosion(enemy.Position, ExplosionType.eRadioExp);
						}
					}
					else
					{
						enemy.Hurt(Damage);
						ObjectFactory.Instance.LaunchAnExplosion(enemy.Position, ExplosionType.eRadioExp);
					}
				}
			}
		}
		float myFireTime;	//开火时间
		/// <summary>
		/// Limits each shot to one round of damage, because the fade branch keeps running on later
		/// ticks until myFireTime drops below 0.
		/// </summary>
		bool bAttackDone;	//攻击完成
		
		Animate myFireAni;
	}
}

/*
 * Singleton that runs one game. Its constructor schedules Tick, which, while the game is Playing
 * and neither paused nor in help or zoom, spawns the current wave's enemies in GameLoadData and
 * then ticks enemies, towers and the object factory in GameRun. Money, base life and score setters
 * push each change into MessageRender. At the start of each wave after the first, SaveToMemory
 * snapshots the game into a memory stream. SaveGame writes that snapshot to a file, and ResumeGame
 * reads it back through LoadGame. Top scores go to a separate file as a sorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2d;
using System.IO;

namespace TowerDefense
{
    class GameEngine
    {
        #region 成员定义

        public const string GameSaveFile = @"\Application Data\SynoMex\TowerDefense\Game.dat";
        const string GameScoreFile = @"\Application Data\SynoMex\TowerDefense\TopScore.dat";

        /// <summary>
        /// Wave index that endless mode jumps back to when it loops; GetEndLessModifier also counts
        /// its three-wave cycle from here.
        /// </summary>
        private const int LoopRound = 85;

        /// <summary>
        /// Built once, when the type is initialised, so directory creation and timer scheduling
        /// happen then.
        /// </summary>
        private static GameEngine instance = new GameEngine();

        private CocosTimer tickTimer;
        private GameState gameState;

        private int myMoney = 0;
        private int myBaseLife = 0;
        private int myScore = 0;

        private bool bPauseGame = false;

        /// <summary>
        /// Holds the level 1 price of each tower type, indexed by its TowerType value up to Radio.
        /// </summary>
        private int[] TowerMoney = new int[(int)TowerType.Radio + 1];
        /// <summary>
        /// Top-score table; AddTopScore drops the last entry before adding once it holds ten or
        /// more.
        /// </summary>
        private List<ScoreAndName> myScoreList = new List<ScoreAndName>();

        /// <summary>
        /// Group within the current wave's Enemies list that is spawning now.
        /// </summary>
        private int waveEnemyIndex = 0;
        /// <summary>
        /// How many enemies of the current group have already spawned; 0 together with
        /// waveEnemyIndex 0 means a new wave is about to begin.
        /// </summary>
        private int waveEnemyCountIndex = 0;
        /// <summary>
        /// Countdown before the first wave, set only by StartGame.
        /// </summary>
        private float waveStartTime = 0;
        /// <summary>
        /// Time since the last spawn, compared with the group's StartDelay for its first enemy and
        /// with its Interval after that.
        /// </summary>
        private float waveEnemyElapsed = 0;

        /// <summary>
        /// Snapshot taken at the start of the latest wave; null means there is nothing to write to
        /// the save file.
        /// </summary>
        private MemoryStream saveStream = null;
        /// <summary>
        /// Growth factor for each endless group modifier, applied each time endless mode loops.
        /// </summary>
        private float[] ModifierAdd = new float[5] { 1.15f, 1.14f, 1.13f, 1.12f, 1.11f };
        /// <summary>
        /// Endless-mode health multipliers, reset to EnemyModifier by StartGame and chosen by
        /// GetEndLessModifier.
        /// </summary>
        private float[] EnemyGroupModifier = new float[5];

        Random random = new Random(Environment.TickCount);
        #endregion
        private GameEngine()
        {
            CreateDirectory();

            // Tick is scheduled here for the engine's whole lifetime; Tick itself decides whether
            // any game logic runs.
            tickTimer = new CocosTimer(this, Tick);
            Scheduler.Instance.ScheduleTimer(tickTimer);

            gameState = GameState.Init;
            for (int i = 0; i <= (int)TowerType.Radio; i++)
            {
                // Level 1 prices, which UpdateUIOnMoney compares with the player's money.
                TowerMoney[i] = GameSetting.Instance.GetTowerData((TowerType)i, 1).Price;
            }

            FastTime = 1.0f;
            // Assigned to the field, not IsPauseGame, so no UnPauseGame pass over the map's lists
            // runs during construction.
            bPauseGame = false;
        }

        public static GameEngine Instance
        {
            get { return instance; }
        }

        #region 公共属性
        /// <summary>
        /// Index used both for GameSetting.LoadMap and for MapSettingFile when a top score is
        /// recorded.
        /// </summary>
        public int MapIndex { get; set; }

        /// <summary>
        /// A value of 1 gives spawned enemies their HardResource income instead of Resource.
        /// </summary>
        public int GameLevel { get; set; }

        public bool PlayerWin { get; set; }

        public GameState GameState
        {
            get { return gameState; }
            set { gameState = value; }
        }
        public int PlayerMoney
        {
            get { return myMoney; }
            set
            {
                myMoney = value;
                MessageRender.Instance.PlayerMoney = myMoney;
                // The tower bar is refreshed only while Playing, so StartGame and ResumeGame call
                // UpdateUIOnMoney themselves.
                if (GameState == GameState.Playing)
                {
                    UpdateUIOnMoney();
                }
            }
        }

        public int BaseLife
        {
            get { return myBaseLife; }
            set
            {
                myBaseLife = value;
                MessageRender.Instance.BaseLife = value;
                // Any change that leaves life at zero or below ends the game at once.
                if (myBaseLife <= 0)
                {
                    GameOver();
                }
            }
        }

        public List<ScoreAndName> ScoreList { get { return myScoreList; } }

        public eShowHideUI UIState { get; set; }

        #endregion

        public bool IsPauseGame
        {
            get { return bPauseGame; }
            set
            {
                bPauseGame = value;
                // Calls PauseGame or UnPauseGame on every assignment, even when the value does not
                // change.
                if (bPauseGame)
                {
                    PauseGame();
                }
                else
                {
                    UnPauseGame();
                }
            }
        }

        /// <summary>
        /// Multiplier on dt in Tick; for example, 2 turns a 0.016 s frame into 0.032 s of game
        /// time.
        /// </summary>
        public float FastTime { get; set; }


        public int GameScore
        {
            get { return myScore; }
            set
            {
                myScore = value;
                MessageRender.Instance.PlayerScore = myScore;
            }
        }

        /// <summary>
        /// Index into GameSetting.Instance.WaveList of the wave being spawned; endless mode sends
        /// it back to LoopRound, while MessageRender.Instance.WaveIndex keeps counting up.
        /// </summary>
        public int WaveIndex { get; set; }

        public bool EndLessGame { get; set; }

        /// <summary>
        /// Health multiplier for normal mode, taken from the map by StartGame or restored from the
        /// save.
        /// </summary>
        public float EnemyModifier { get; set; }

        #region 成员方法
        /// <summary>
        /// 开始新的一局
        /// </summary>
        public void StartGame()
        {
            // No snapshot of an earlier game may be saved for this one.
            saveStream = null;
            // The map must load first: the modifier, start money, base life and wave list read
            // below all come from it.
            GameSetting.Instance.LoadMap(MapIndex, GameLevel);
            EnemyModifier = GameSetting.Instance.EnemyModifier;
            for (int i = 0; i < 5; i++)
                EnemyGroupModifier[i] = EnemyModifier;

            GameScore = 0;

            // Resumes whatever enemies and towers are still in the map lists before they are reset
            // below.
            IsPauseGame = false;

            FastTime = 1.0f;

            PlayerMoney = GameSetting.Instance.StartMoney;
            BaseLife = GameSetting.Instance.BaseLife;

            WaveIndex = 0;
            waveEnemyIndex = 0;
            waveEnemyCountIndex = 0;
            waveEnemyElapsed = 0;
            // GameLoadData counts this delay down before the first enemy group starts.
            waveStartTime = GameSetting.Instance.WaveList[0].StartDelay;

            MessageRender.Instance.WaveIndex = 0;

            GameMap.Instance.ResetMapAndPath();
            GameLayer.Instance.ResetLayerData();

            GameLayer.Instance.ReLoadTex(true);

            // With this touch state Tick returns early, so no enemies spawn until the help screen
            // is done.
            GameLayer.Instance.TouchState = eTouchState.eBeforeShowHelp;
            MessageRender.Instance.RenderState = eRenderState.eGameHelp;

            WaveIndex = 0;
            UpdateUIOnMoney();

            HSSManager.Instance.StopAllSounds();
            HSSManager.Instance.Play(MusicId.Background);
            // Set last, so Tick's Playing branch runs only once everything above is ready.
            GameState = GameState.Playing;
        }

        /// <summary>
        /// 继续上次一局
        /// </summary>
        public void ResumeGame()
        {
            // Cleared before LoadGame, which adds the saved towers back onto the map.
            GameMap.Instance.ResetMapData();
            LoadGame();
            // Loads the map named by the MapIndex and GameLevel just read from the file.
            GameSetting.Instance.LoadMap(MapIndex, GameLevel);
            // Endless saves keep only the group modifiers; the base one comes from the map.
            if (EndLessGame)
                EnemyModifier = GameSetting.Instance.EnemyModifier;

            FastTime = 1.0f;
            // The snapshot was taken at the start of a wave, so that wave restarts from its first
            // group.
            waveEnemyIndex = 0;
            waveEnemyElapsed = 0;
            waveEnemyCountIndex = 0;

            GameLayer.Instance.ResetLayerData();
            GameLayer.Instance.ReLoadTex(false);

            GameLayer.Instance.EnablePlayingInput(true);
            GameLayer.Instance.TouchState = eTouchState.eMoveMapOrSelectUnit;
            MessageRender.Instance.RenderState = eRenderState.eGameRunning;

            UpdateUIOnMoney();

            GameMap.Instance.ResetPath();

            HSSManager.Instance.StopAllSounds();
            HSSManager.Instance.Play(MusicId.Background);
            GameState = GameState.Playing;

            // Restored games start paused, and the menu is switched to match, so the player
            // chooses when to continue.
            IsPauseGame = true;
            GameLayer.Instance.MainMenu.SetPauseState(true);
        }

        /// <summary>
        /// 游戏结束
        /// </summary>
        public void GameOver()
        {
            // Pausing first stops enemies and towers; the Over state then keeps Tick's switch from
            // running game logic.
            IsPauseGame = true;
            GameState = GameState.Over;
            GameLayer.Instance.GameOver();

            // Removes the file so a finished game cannot be resumed; PlayerWin is not changed
            // here.
            DeleteSaveData();
        }

        /// <summary>
        /// 判断游戏分数是否记录到排行榜中
        /// </summary>
        /// <returns>是否记录</returns>
        public bool IsInTopScore()
        {
            // Treats the entry at index 9 as the bar to beat; for example, with ten entries and a
            // tenth score of 500, a score of 500 does not qualify.
            return ScoreList.Count < 10 || GameScore > ScoreList[9].nScore;
        }

        /// <summary>
        /// 把玩家游戏分数记录到排行榜
        /// </summary>
        /// <param name="name">玩家输入的名字</param>
        /// <returns>排行榜中的位置</returns>
        public int AddTopScore(string name)
        {
            // The last entry is dropped without comparing scores; IsInTopScore holds that
            // comparison.
            if (ScoreList.Count >= 10)
                ScoreList.RemoveAt(ScoreList.Count - 1);

            ScoreAndName score = new ScoreAndName(name, GameSetting.Instance.MapSettingFile[MapIndex], GameScore, GameLevel);
            ScoreList.Add(score);
            ScoreList.Sort();

            // The position after sorting, which is where the new entry ended up.
            return ScoreList.IndexOf(score);
        }

        /// <summary>
        /// 每帧调用此方法
        /// </summary>
        /// <param name="dt">从上一调用到此次调用的时间间隔</param>
        /// <remarks>
        /// 每次更新敌人、塔的状态都会调用此方法
        /// </remarks>
        private void Tick(float dt)
        {
            // The layer ticks on every frame, even while paused or showing help.
            GameLayer.Instance.Tick(dt);

            if (GameLayer.Instance.TouchState == eTouchState.eBeforeShowHelp ||
                GameLayer.Instance.TouchState == eTouchState.eShowHelp ||
                GameLayer.Instance.TouchState == eTouchState.eZoomIningAndMove)
            {
                return;
            }

            if (IsPauseGame)
                return;

            // Scaling happens after the pause check, so FastTime changes only game time.
            dt *= FastTime;

            switch (gameState)
            {
                case GameState.Playing:
                    // Spawning runs before the update, so an enemy created this frame is ticked in
                    // the same frame.
                    GameLoadData(dt);
                    GameRun(dt);
                    break;
            }
        }

        /// <summary>
        /// 游戏进行时每帧更新
        /// </summary>
        /// <param name="dt">从上一调用到此次调用的时间间隔</param>
        /// <remarks>
        /// 更新敌人状态以及塔的射击状态
        /// </remarks>
        private void GameRun(float dt)
        {
            // Indexed, with Count re-read on each pass rather than foreach, so a change to the
            // list's length during an enemy's Tick does not throw as a List enumerator would.
            for (int i = 0; i < GameMap.Instance.EnemyList.Count; ++i)
            {
                var e = GameMap.Instance.EnemyList[i];
                e.Tick(dt);
            }

            // foreach here means TowerList must not change length while towers tick.
            foreach (var t in GameMap.Instance.TowerList)
            {
                t.Tick(dt);
            }

            ObjectFactory.Instance.Tick(dt);
        }

        /// <summary>
        /// 游戏暂停
        /// </summary>
        private void PauseGame()
        {
            // Only enemies and towers are paused; factory objects simply stop being ticked because
            // Tick returns early.
            foreach (var e in GameMap.Instance.EnemyList)
                e.Pause();
            foreach (var t in GameMap.Instance.TowerList)
                t.Pause();
        }

        /// <summary>
        /// 游戏继续
        /// </summary>
        private void UnPauseGame()
        {
            foreach (var e in GameMap.Instance.EnemyList)
                e.UnPause();
            foreach (var t in GameMap.Instance.TowerList)
                t.UnPause();
        }

        /// <summary>
        /// 游戏读取数据
        /// </summary>
        /// <param name="dt">从上一调用到此次调用的时间间隔</param>
        /// <remarks>
        /// 读取敌人数据，判断波之间加载时间
        /// </remarks>
        private void GameLoadData(float dt)
        {
            // Once the waves are used up in normal mode, nothing more is spawned here.
            if (JudgeGameOverOrLoop())
            {
                return;
            }

            if (waveStartTime > 0)
            {
                waveStartTime -= dt;
                // Shows whole seconds rounded up; for example, 2.3 s left displays 3.
                MessageRender.Instance.StartTime = (int)waveStartTime + 1;
                return;
            }

            if (MessageRender.Instance.RenderState != eRenderState.eGameRunning)
            {
                MessageRender.Instance.RenderState = eRenderState.eGameRunning;
            }

            TWave waveData = GameSetting.Instance.WaveList[WaveIndex];

            // A new wave begins only after the field has been cleared of the previous one.
            if(waveEnemyIndex == 0 && waveEnemyCountIndex == 0 && GameMap.Instance.EnemyList.Count > 0)
                return;

            if (waveEnemyIndex == 0 && waveEnemyCountIndex == 0)
            {
                // Snapshot taken before any enemy of the new wave exists; SaveToMemory skips wave
                // 0.
                SaveToMemory();
            }

            waveEnemyElapsed += dt;
            // A group's first enemy waits StartDelay and each later one waits Interval; for
            // example, StartDelay 2, Interval 0.5 and Count 3 spawn just after 2, 2.5 and 3 s.
            if ((waveEnemyCountIndex == 0 && waveEnemyElapsed > waveData.Enemies[waveEnemyIndex].StartDelay) ||
                (waveEnemyCountIndex > 0 && waveEnemyElapsed > waveData.Enemies[waveEnemyIndex].Interval))
            {
                WaveEnemy enemyInfo = waveData.Enemies[waveEnemyIndex];

                EnemyDef def = enemyInfo.Start;
                if (enemyInfo.Random)
                    def = (EnemyDef)random.Next((int)enemyInfo.Start, (int)enemyInfo.End);

                EnemyData data = GameSetting.Instance.GetEnemyData(def);

                Enemy e = ObjectFactory.CreateEnemy(def);
                if (e != null)
                {
                    if (this.EndLessGame)
                    {
                        // Health is the product of three factors; for example, 1.5 × 100 × 1.2
                        // gives 180.
                        e.Life = enemyInfo.HealthModifier * data.Life * GetEndLessModifier();
                    }
                    else
                    {
                        e.Life = enemyInfo.HealthModifier * data.Life * this.EnemyModifier;
                    }
                    e.NormalSpeed = e.Speed = data.Speed;
                    if (GameLevel == 1)
                        e.Income = data.HardResource;
                    else
                        e.Income = data.Resource;

                        // Runs for every enemy, whichever income branch was taken.
                        e.Damage = def == EnemyDef.B52 ? 21 : 1;
                    if (enemyInfo.Speed > 0)
                        e.NormalSpeed = e.Speed = enemyInfo.Speed;

                    GameMap.Instance.AddEnemy(e);
                    e.MoveAnimation();
                    e.BeginToMove();
                }
                // Counters advance even when CreateEnemy returns null, so that spawn slot is used
                // up.
                waveEnemyElapsed = 0;
                waveEnemyCountIndex++;
                if (waveEnemyCountIndex >= enemyInfo.Count)
                {
                    waveEnemyCountIndex = 0;
                    waveEnemyIndex++;

                    // After a wave's last group the cursor moves on to the next wave and the
                    // displayed wave number goes up.
                    if (waveEnemyIndex >= waveData.Enemies.Count)
                    {
                        waveEnemyIndex = 0;
                        WaveIndex++;
                        MessageRender.Instance.WaveIndex++;
                    }
                }
            }
        }

        private float GetEndLessModifier()
        {
            // The displayed index passes WaveIndex only after endless mode has looped at least
            // once. The group is (WaveIndex − 85 + 1) mod 3: wave 85 gives 1, 86 gives 2 and 87
            // gives 0, so only the first three modifiers are picked here.
            if (WaveIndex >= LoopRound && MessageRender.Instance.WaveIndex > WaveIndex)
            {
                int ie = (WaveIndex - LoopRound + 1) % 3;
                return EnemyGroupModifier[ie];
            }
            else
                return this.EnemyModifier;
        }

        private bool JudgeGameOverOrLoop()
        {
            // In normal mode the player wins once the last wave has passed and the field is empty;
            // until then no further wave is read.
            if (EndLessGame == false)
            {
                if (WaveIndex >= GameSetting.Instance.WaveList.Count)
                {
                    if (GameMap.Instance.EnemyList.Count == 0)
                    {
                        PlayerWin = true;
                        GameOver();
                        return true;
                    }
                    else
                        return true;
                }
            }
            else
            {
                // In endless mode, reaching index Count − 1 with an empty field sends WaveIndex
                // back to LoopRound before that entry spawns, so each loop replays waves LoopRound
                // to Count − 2.
                if (WaveIndex >= GameSetting.Instance.WaveList.Count - 1)
                {
                    if (GameMap.Instance.EnemyList.Count == 0)
                    {
                        WaveIndex = LoopRound;
                        for (int i = 0; i < 5; i++)
                        {
                            // Compounds on each loop; for example, group 0 goes from 1.0 to 1.15,
                            // then to 1.3225.
                            EnemyGroupModifier[i] *= ModifierAdd[i];
                        }
                    }
                }
            }
            return false;
        }

        private void UpdateUIOnMoney()
        {
            // Tower types are assumed to be ordered by price. The index of the first type the
            // player cannot afford tells the UI how many are available, and Radio+1 means all of
            // them.
            for (int i = 0; i <= (int)TowerType.Radio; i++)
            {
                if (PlayerMoney < TowerMoney[i])
                {
                    // For example, with prices 100 and 150 for the first two types and 120 money,
                    // this passes 1.
                    GameLayer.Instance.UpdateUI(i);
                    return;
                }
            }

            GameLayer.Instance.UpdateUI((int)TowerType.Radio + 1);
        }
        #endregion

        #region 游戏文件操作

        /// <summary>
        /// Creates each level of the folder that holds both data files; folders that already exist
        /// are left as they are.
        /// </summary>
        private void CreateDirectory()
        {

            string path = @"\Application Data";
            string filename = @"\Application Data\SynoMex";
            string defaultPath = @"\Application Data\SynoMex\TowerDefense";

            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            if (!Directory.Exists(filename))
            {
                Directory.CreateDirectory(filename);
            }
            if (!Directory.Exists(defaultPath))
            {
                Directory.CreateDirectory(defaultPath);
            }
        }

        public void SaveToMemory()
        {
            // Skipped once the base is dead and before wave index 1, so a snapshot exists only
            // from the second wave on.
            if (BaseLife <= 0 || WaveIndex < 1)
                return;

            if (saveStream != null)
                saveStream.Close();
            saveStream = new MemoryStream();

            BinaryWriter br = new BinaryWriter(saveStream);

            // Field order and types must match LoadGame exactly.
            br.Write(MapIndex);
            br.Write(GameLevel);
            br.Write(GameScore);
            br.Write(PlayerMoney);
            br.Write(BaseLife);
            br.Write(WaveIndex);
            br.Write(MessageRender.Instance.WaveIndex);
            br.Write(EndLessGame);
            // Endless mode stores the five group modifiers, and normal mode stores the single
            // modifier.
            if (EndLessGame)
            {
                for(int i = 0; i < 5; i++)
                    br.Write(EnemyGroupModifier[i]);
            }
            else
            {
                br.Write(EnemyModifier);
            }

            // A count is written, then type, level and grid X and Y for each tower.
            br.Write(GameMap.Instance.TowerList.Count);
            foreach (Tower t in GameMap.Instance.TowerList)
            {
                br.Write((int)t.GetTowerType());
                br.Write(t.Level);
                br.Write(t.GridX);
                br.Write(t.GridY);
            }

            // The writer is flushed but not disposed, because disposing it would close saveStream,
            // which SaveGame still needs for WriteTo.
            br.Flush();
        }

        public void SaveGame()
        { 
            // Nothing is written until SaveToMemory has taken a snapshot.
            if (saveStream == null) return;

            bool exist = File.Exists(GameSaveFile);
            try
            {
                // IO errors are ignored, and the game goes on without a file save.
                using (FileStream fs = new FileStream(GameSaveFile, exist ? FileMode.Open : FileMode.Create))
                {
                    saveStream.WriteTo(fs);
                }
            }
            catch (IOException)
            {
            }
        }

        private void LoadGame()
        {
            try
            {
                using (FileStream fs = new FileStream(GameSaveFile, FileMode.Open))
                {
                    BinaryReader br = new BinaryReader(fs);

                    // These setters have effects: the money, life and score values reach
                    // MessageRender, and a life of zero or below ends the game.
                    MapIndex = br.ReadInt32();
                    GameLevel = br.ReadInt32();
                    GameScore = br.ReadInt32();
                    PlayerMoney = br.ReadInt32();
                    BaseLife = br.ReadInt32();
                    WaveIndex = br.ReadInt32();

                    MessageRender.Instance.WaveIndex = br.ReadInt32();
                    EndLessGame = br.ReadBoolean();
                    if (EndLessGame)
                    {
                        for (int i = 0; i < 5; i++)
                            EnemyGroupModifier[i] = br.ReadSingle();
                    }
                    else
                    {
                        EnemyModifier = br.ReadSingle();
                    }

                    int towerSize = br.ReadInt32();
                    for (int i = 0; i < towerSize; i++)
                    {
                        TowerType type = (TowerType)br.ReadInt32();
                        int level = br.ReadInt32();
                        int GridX = br.ReadInt32();
                        int GridY = br.ReadInt32();
                        // Saved towers are rebuilt through the factory, then placed by the level
                        // and grid cell stored for each one.
                        Tower t = ObjectFactory.CreateTower(type);
                        t.Level = level;
                        t.GridX = GridX;
                        t.GridY = GridY;

                        GameMap.Instance.AddTower(t);
                    }
                    br.Close();
                }
            }
            catch (IOException)
            {
            }
        }

        public void DeleteSaveData()
        {
            if(File.Exists(GameSaveFile))
            {
                try
                {
                    // IO errors are ignored.
                    File.Delete(GameSaveFile);
                }
                catch (IOException)
                {

                }
            }
        }

        public void SaveTopScore()
        {
            bool exist = File.Exists(GameScoreFile);
            try
            {
                using (FileStream fs = new FileStream(GameScoreFile, exist ? FileMode.Open : FileMode.Create))
                {
                    BinaryWriter br = new BinaryWriter(fs);

                    // A count is written, then for each entry name, map, score and level, in the
                    // order LoadTopScore reads them.
                    br.Write(myScoreList.Count);
                    foreach (ScoreAndName sn in myScoreList)
                    {
                        br.Write(sn.sName);
                        br.Write(sn.sMap);
                        br.Write(sn.nScore);
                        br.Write(sn.nLevel);
                    }

                    br.Flush();
                    br.Close();
                }
            }
            catch (IOException)
            {
            }
        }

        public void LoadTopScore()
        {
            // With no file the current list is kept as it is, not cleared.
            if (!File.Exists(GameScoreFile))
                return;

            ScoreList.Clear();
            try
            {
                using (FileStream fs = new FileStream(GameScoreFile, FileMode.Open))
                {
                    BinaryReader br = new BinaryReader(fs);

                    int scoreSize = br.ReadInt32();
                    for (int i = 0; i < scoreSize; i++)
                    {
                        string name = br.ReadString();
                        string map = br.ReadString();
                        int score = br.ReadInt32();
                        int nLevel = br.ReadInt32();
                        ScoreAndName sn = new ScoreAndName();
                        sn.nScore = score;
                        sn.sMap = map;
                        sn.sName = name;
                        sn.nLevel = nLevel;

                        ScoreList.Add(sn);
                    }
                    br.Close();
                }
            }
            catch (IOException)
            {
            }

            // Sorting runs even after a failed read, on whatever entries were loaded.
            ScoreList.Sort();
        }
        #endregion
    }
}

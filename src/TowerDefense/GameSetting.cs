using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using Cocos2d;

namespace TowerDefense
{
    /// <summary>
    /// Stats of one tower type at one level. Damage is rolled in [MinDamage, MaxDamage), ShootSpeed
    /// is in seconds and Range in pixels.
    /// </summary>
    class TowerData
    {
        public int Price { get; set; }
        public int UpgradePrice { get; set; }
        public int SellPrice { get; set; }
        public float ShootSpeed { get; set; }
        public int MinDamage { get; set; }
        public int MaxDamage { get; set; }
        public float Range { get; set; }
    }

    /// <summary>
    /// Stats of one enemy kind. Speed is in pixels per second; Resource is the income paid on a
    /// kill, HardResource the income on the hard level.
    /// </summary>
    class EnemyData
    {
        public int Life { get; set; }
        public float Speed { get; set; }
        public int Resource { get; set; }
        public int HardResource { get; set; }
    }

    /// <summary>
    /// One wave: groups of enemies spawned one after the other.
    /// </summary>
    class TWave
    {
        public TWave()
        {
            Enemies = new List<WaveEnemy>();
        }

        public float StartDelay { get; set; }
        public List<WaveEnemy> Enemies { get; private set; }
    }

    /// <summary>
    /// Singleton holding the game's numbers, read from the XML files under Resources\Data. Tower,
    /// enemy and map names are read when the instance is built; LoadMap fills the values of one
    /// map and level.
    /// </summary>
    class GameSetting
    {
        private const string TowerFile = "Resources\\Data\\Tower.xml";
        private const string EnemyFile = "Resources\\Data\\Enemy.xml";
        private const string MapFile = "Resources\\Data\\Map.xml";
        private const string WaveFile = "Resources\\Data\\Wave.xml";

        private const int TowerLevelNum = 3;

        private static GameSetting instance = new GameSetting();

        // Indexed [TowerType, level - 1].
        private TowerData[,] myTowerData;
        private EnemyData[] myEnemyData;

        private GameSetting()
        {
            int towerTypeNum = Enum.GetValues(typeof(TowerType)).Length;
            myTowerData = new TowerData[towerTypeNum, TowerLevelNum];
            myEnemyData = new EnemyData[Enum.GetValues(typeof(EnemyDef)).Length];

            LoadTowers();
            LoadEnemies();
            LoadMapNames();
        }

        public static GameSetting Instance
        {
            get { return instance; }
        }

        #region Map values
        public string[] MapSettingFile { get; private set; }

        /// <summary>
        /// Rotation given to every tower when placed; the same on every map.
        /// </summary>
        public float ObjectRotation { get; private set; }

        public string MapImageFile { get; private set; }

        public CGPoint StartPosition { get; private set; }

        public CGPoint ExitPosition { get; private set; }

        public List<CGPoint> Blocks { get; private set; }

        public List<PathNode> FlyPath { get; private set; }

        public Direction EnemyDir { get; private set; }

        public int StartMoney { get; private set; }

        public int BaseLife { get; private set; }

        public float EnemyModifier { get; private set; }

        public List<TWave> WaveList { get; private set; }
        #endregion

        /// <summary>
        /// Level runs 1..3. Returns null for a level outside that range.
        /// </summary>
        public TowerData GetTowerData(TowerType type, int level)
        {
            if (level < 1 || level > TowerLevelNum)
            {
                return null;
            }
            return myTowerData[(int)type, level - 1];
        }

        public EnemyData GetEnemyData(EnemyDef def)
        {
            return myEnemyData[(int)def];
        }

        /// <summary>
        /// Fills the map values for the given map and level (0 easy, 1 hard, 2 endless). Each call
        /// builds new lists, so lists handed out before stay as they were.
        /// </summary>
        public void LoadMap(int mapIndex, int gameLevel)
        {
            XmlElement map = (XmlElement)LoadXml(MapFile).DocumentElement.SelectNodes("Map")[mapIndex];

            MapImageFile = map.GetAttribute("Image");
            StartPosition = new CGPoint(GetInt(map, "StartX"), GetInt(map, "StartY"));
            ExitPosition = new CGPoint(GetInt(map, "ExitX"), GetInt(map, "ExitY"));
            EnemyDir = (Direction)Enum.Parse(typeof(Direction), map.GetAttribute("EnemyDir"));

            Blocks = new List<CGPoint>();
            foreach (XmlElement block in map.SelectNodes("Block"))
            {
                Blocks.Add(new CGPoint(GetInt(block, "X"), GetInt(block, "Y")));
            }

            // The file names the corners of the fly path; the cells between two corners are
            // filled in, since an enemy moves along one axis to each next node.
            FlyPath = new List<PathNode>();
            PathNode last = null;
            foreach (XmlElement corner in map.SelectNodes("Fly"))
            {
                int x = GetInt(corner, "X");
                int y = GetInt(corner, "Y");
                if (last == null)
                {
                    last = new PathNode(x, y);
                    FlyPath.Add(last);
                    continue;
                }
                while (last.myXPos != x || last.myYPos != y)
                {
                    last = new PathNode(last.myXPos + Math.Sign(x - last.myXPos), last.myYPos + Math.Sign(y - last.myYPos));
                    FlyPath.Add(last);
                }
            }

            XmlElement level = (XmlElement)map.SelectNodes("Level")[gameLevel];
            StartMoney = GetInt(level, "StartMoney");
            BaseLife = GetInt(level, "BaseLife");
            EnemyModifier = GetFloat(level, "EnemyModifier");
            WaveList = LoadWaveList(level.GetAttribute("WaveList"));
        }

        #region Loading
        private void LoadTowers()
        {
            foreach (XmlElement tower in LoadXml(TowerFile).DocumentElement.SelectNodes("Tower"))
            {
                TowerType type = (TowerType)Enum.Parse(typeof(TowerType), tower.GetAttribute("Type"));
                XmlNodeList levels = tower.SelectNodes("Level");
                for (int i = 0; i < TowerLevelNum; i++)
                {
                    XmlElement level = (XmlElement)levels[i];
                    TowerData data = new TowerData();
                    data.Price = GetInt(level, "Price");
                    data.UpgradePrice = GetInt(level, "UpgradePrice");
                    data.SellPrice = GetInt(level, "SellPrice");
                    data.ShootSpeed = GetFloat(level, "ShootSpeed");
                    data.MinDamage = GetInt(level, "MinDamage");
                    data.MaxDamage = GetInt(level, "MaxDamage");
                    data.Range = GetFloat(level, "Range");
                    myTowerData[(int)type, i] = data;
                }
            }
        }

        private void LoadEnemies()
        {
            foreach (XmlElement enemy in LoadXml(EnemyFile).DocumentElement.SelectNodes("Enemy"))
            {
                EnemyDef def = (EnemyDef)Enum.Parse(typeof(EnemyDef), enemy.GetAttribute("Type"));
                EnemyData data = new EnemyData();
                data.Life = GetInt(enemy, "Life");
                data.Speed = GetFloat(enemy, "Speed");
                data.Resource = GetInt(enemy, "Resource");
                data.HardResource = GetInt(enemy, "HardResource");
                myEnemyData[(int)def] = data;
            }
        }

        private void LoadMapNames()
        {
            XmlElement root = LoadXml(MapFile).DocumentElement;
            ObjectRotation = GetFloat(root, "ObjectRotation");

            XmlNodeList maps = root.SelectNodes("Map");
            MapSettingFile = new string[maps.Count];
            for (int i = 0; i < maps.Count; i++)
            {
                MapSettingFile[i] = ((XmlElement)maps[i]).GetAttribute("Name");
            }
        }

        /// <summary>
        /// A wave with a Repeat attribute stands for that many copies of itself in a row.
        /// </summary>
        private List<TWave> LoadWaveList(string id)
        {
            List<TWave> list = new List<TWave>();
            XmlElement waveList = (XmlElement)LoadXml(WaveFile).DocumentElement.SelectSingleNode("WaveList[@Id='" + id + "']");

            foreach (XmlElement waveNode in waveList.SelectNodes("Wave"))
            {
                int repeat = waveNode.HasAttribute("Repeat") ? GetInt(waveNode, "Repeat") : 1;
                for (int n = 0; n < repeat; n++)
                {
                    TWave wave = new TWave();
                    wave.StartDelay = GetFloat(waveNode, "StartDelay", 0);
                    foreach (XmlElement group in waveNode.SelectNodes("Enemy"))
                    {
                        WaveEnemy enemy = new WaveEnemy();
                        enemy.Start = (EnemyDef)Enum.Parse(typeof(EnemyDef), group.GetAttribute("Start"));
                        // A random group picks a kind in [Start, End); End itself is never chosen.
                        enemy.Random = group.HasAttribute("End");
                        enemy.End = enemy.Random ? (EnemyDef)Enum.Parse(typeof(EnemyDef), group.GetAttribute("End")) : enemy.Start;
                        enemy.HealthModifier = GetFloat(group, "HealthModifier", 1);
                        enemy.Count = GetInt(group, "Count");
                        enemy.Interval = GetFloat(group, "Interval", 1);
                        enemy.Speed = GetFloat(group, "Speed", 0);
                        enemy.StartDelay = GetFloat(group, "StartDelay", 0);
                        wave.Enemies.Add(enemy);
                    }
                    list.Add(wave);
                }
            }
            return list;
        }

        private static XmlDocument LoadXml(string file)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(TextureManager.Instance.BasePath + file.Replace('\\', Path.DirectorySeparatorChar));
            return doc;
        }

        private static int GetInt(XmlElement e, string name)
        {
            return int.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);
        }

        private static float GetFloat(XmlElement e, string name)
        {
            return float.Parse(e.GetAttribute(name), CultureInfo.InvariantCulture);
        }

        private static float GetFloat(XmlElement e, string name, float defaultValue)
        {
            return e.HasAttribute(name) ? GetFloat(e, name) : defaultValue;
        }
        #endregion
    }
}

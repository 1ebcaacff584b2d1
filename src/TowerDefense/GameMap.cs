/*
 * Holds the single tower-defense board: a 9 by 15 grid of cell states, the towers and enemies
 * placed on it, the ground route enemies follow, and the map's zoom and drag position. Touch
 * positions arrive through CurSelectPos and are snapped to a cell. DoWithCurSelPos then marks that
 * cell as a test block to check whether a tower there would still leave a route. TryAddNewTower
 * turns the test block into a real block, refreshes routes and builds the tower. mapUnitData,
 * curSelX and curSelY are shared by the placement, selection and route methods, and
 * IsSelectionAvailable rewrites curSelX and curSelY as a side effect, so call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cocos2d;

namespace TowerDefense
{
    class GameMap : Cocos2d.CocosNode
    {
        //私有构造函数。禁止外部实例化此类。
        private GameMap()
        {
            IsDrawPathInfo = false;
            bHasAPath = false;

            // The placement preview is created once and parked at (-260, -360). TryAddNewTowerOnXY
            // parks it at the same point on every attempt.
            addingUnit = new AddingTower();
            AddChild(addingUnit, 1);
            addingUnit.Position = new CGPoint(-260, -360);
            addingUnit.Visible = false;

            addingUnit.Rotation = GameSetting.Instance.ObjectRotation;

            selltowerItem = Cocos2d.MenuItemImage.InitWithImages("Resources\\tower\\UI\\sell_normal.png",
                "Resources\\tower\\UI\\sell_select.png", "", null, null);

            levelUpItem = Cocos2d.MenuItemImage.InitWithImages("Resources\\tower\\UI\\levelup0_normal.png",
                                                                "Resources\\tower\\UI\\levelup0_select.png",
                                                                "Resources\\tower\\UI\\levelup0_disable.png", null, null);
       
            // Both items share one vertical pop-up; their handlers are bound to the chosen tower
            // in ShowTowerUI.
            towerMenu = ScreenMenu.InitWithItems(selltowerItem, levelUpItem);
            AddChild(towerMenu, 1);
            towerMenu.Alignment = MenuAlignment.Vertical;
            towerMenu.Visible = false;
            // Scaled about its own origin, so the pop-up stays at the tower at any zoom.
            towerMenu.AnchorPoint = new CGPoint(0, 0);

            // -1 marks that no cell has been previewed, so the range checks in DoWithCurSelPos and
            // TryAddNewTowerOnXY skip their restore step.
            curSelX = curSelY = -1;
        }

        public void ResetMapAndPath()
        {
            // The order is required. ResetMapData sets every cell to eNone and ResetPath then
            // writes the configured blocks, so the reverse order would wipe them.
            ResetMapData();
            ResetPath();
        }

        public void ResetMapData()
        {

            // Towers and enemies are detached from this node and their lists emptied, and the grid
            // and the preview are reset. The map sprite and the routes are left for ResetPath.
            ObjectFactory.Instance.RemoveAllObjects();

            foreach (Tower tower in TowerList)
            {
                Children.Remove(tower);
            }
            TowerList.Clear();
            foreach (Enemy en in EnemyList)
            {
                Children.Remove(en);
            }
            EnemyList.Clear();

            for (int i = 0; i < ColNum; i++)
            {
                for (int j = 0; j < RowNum; j++)
                {
                    mapUnitData[i, j] = PathInfo.eNone;
                }
            }

            MiniGunTower.ResetData();

            addingUnit.LoadAllTex();
            addingUnit.Visible = false;
        }

        public void ResetPath()
        {
            // The old map sprite is detached before a new one is loaded from the current settings
            // at z -1, below the menu, preview, towers and aircraft that this class adds at
            // positive z.
            if (mapTexture != null)
            {
                mapTexture.Parent = null;
                Children.Remove(mapTexture);
            }
            mapTexture = Sprite.SpriteWithFile(GameSetting.Instance.MapImageFile);
            AddChild(mapTexture, -1);

            List<CGPoint> mapBlocks = GameSetting.Instance.Blocks;
            foreach (CGPoint point in mapBlocks)
            {
                mapUnitData[(int)point.X, (int)point.Y] = PathInfo.eBlock;
            }

            mySourceNode = new SearchNode();
            mySourceNode.myXPos = (int)GameSetting.Instance.StartPosition.X;
            mySourceNode.myYPos = (int)GameSetting.Instance.StartPosition.Y;
            myTargetNode = new SearchNode();
            myTargetNode.myXPos = (int)GameSetting.Instance.ExitPosition.X;
            myTargetNode.myYPos = (int)GameSetting.Instance.ExitPosition.Y;

            // This is the centre of the start cell in map coordinates. Cell centres are x * 40 -
            // 160 + 20 = (x - 3.5) * 40 and y * 40 - 260 + 20 = (y - 6) * 40, so a start of (4, 0)
            // gives (20, -240).
            enemySourcePos = new CGPoint((mySourceNode.myXPos - 3.5f) * GridSize,
                (mySourceNode.myYPos - 6) * GridSize);

            mapPathList.Clear();
            FindAPath();
            // MakePath turns the search result left in nodeToMakePath into the node list held in
            // MapPath.
            PathManager.Instance.MakePath(MapPath, NodeToMakePath);

            // Aircraft follow this fixed route from the settings instead of the searched one.
            mapStaticPathList = GameSetting.Instance.FlyPath;
        }

        #region 属性
        public static GameMap Instance
        {
            get
            {
                return instance;
            }
        }

        public CGPoint MapOffset { get; set; }

        public PathInfo[,] MapData
        {
            get
            {
                return mapUnitData;
            }
            set
            {
                mapUnitData = value;
            }
        }

        public CGPoint CurSelectPos
        {
            get
            {
                return curSelPos;
            }
            set
            {
                // Each set snaps the position to the grid and re-runs the placement preview, so
                // every drag step tests a cell again.
                curSelPos = value;

                //把位置转换成相应的格子坐标
                ScreenPosToGridPos(ref curSelPos);

                DoWithCurSelPos();
            }
        }

        public TowerType eTowerType { get; set; }

        public ScreenMenu TowerMenu
        {
            get
            {
                return towerMenu;
            }
        }

        public bool IsDrawPathInfo { get; set; }

        public Tower CurSelectUnit
        {
            get
            {
                return curSelectUnit;
            }
            set
            {
                curSelectUnit = value;
            }
        }

        public List<Tower> TowerList
        {
            get
            {
                return towerList;
            }
            set
            {
                towerList = value;
            }
        }

        public List<Enemy> EnemyList
        {
            get
            {
                return enemyList;
            }
        }
        public List<PathNode> MapPath
        {
            get
            {
                return mapPathList;
            }

            set
            {
                mapPathList = value;
            }
        }
        public SearchNode NodeToMakePath
        {
            get
            {
                return nodeToMakePath;
            }
            set
            {
                nodeToMakePath = value;
            }
        }
        #endregion

        #region 方法
        public void ResetMapScaleAndPos()
        {
            Scale = 1;
            // centerPos is the unscaled map center. centerRealPos is kept equal to centerPos times
            // Scale by RecalculateMapPos.
            centerRealPos = centerPos = new CGPoint(ContentSize.Width / 2, ContentSize.Height / 2);
            // The map starts centred, and MapOffset becomes the negated centre, so
            // ScreenPosToGridPos measures positions from the map centre.
            Position = centerRealPos;
            SetMapOffset(centerRealPos);
            RecalculateMapPos(false);
        }

        public void RecalculateMapPos(bool bZoomOut)
        {
            // Keeps the scaled centre and the scaled map size in step with Scale; at Scale 2 the
            // 480 by 800 map counts as 960 by 1600. When zooming out, the current position is
            // clamped again because a smaller map allows less drag room.
            centerRealPos.X = centerPos.X * Scale;
            centerRealPos.Y = centerPos.Y * Scale;

            //计算当前实际大小
            mapRealWidth = mapWidth * Scale;
            mapRealHeight = mapHeight * Scale;

            if (bZoomOut == true)
            {
                MoveScreen(Position.X, Position.Y);
            }
        }

        /// <summary>
        /// Turns a window position into unscaled map coordinates. The map's drag distance from its
        /// scaled centre is taken out first, with opposite signs for X and Y because the two Y axes
        /// run in opposite directions. The Director conversion follows, and the result is divided
        /// by Scale. The offsets are truncated to whole pixels.
        /// </summary>
        public CGPoint InputPosToMapPos(int x, int y)
        {
            float xOffset, yOffset;
            CGPoint point;

            xOffset = Position.X - centerRealPos.X;
            yOffset = Position.Y - centerRealPos.Y;

            x -= (int)xOffset;
            y += (int)yOffset;

            point = Director.Instance.ConvertCoordinate(x, y);
            point.X /= Scale;
            point.Y /= Scale;
            return point;
        }

        public CGPoint MapPosToScreenPos(float x, float y)
        {
            // Reverse direction: the value is scaled first, converted, and then the drag offset is
            // added back with Y negated.
            x *= Scale;
            y *= Scale;

            CGPoint point = Director.Instance.ConvertCoordinate(x, y);
            float xOffset, yOffset;
            xOffset = Position.X - centerRealPos.X;
            yOffset = Position.Y - centerRealPos.Y;
            point.Offset(xOffset, -yOffset);

            return point;
        }


        /// <summary>
        /// Rewrites pos in place, measured from the map centre by adding MapOffset. Turning the
        /// snapped value into a cell index is left to IsSelectionAvailable.
        /// </summary>
        public void ScreenPosToGridPos(ref CGPoint pos)
        {
            // Cast to int truncates toward zero, so a negative X is first pushed one cell further
            // negative before flooring to the 40 px grid. Y is shifted 20 away from zero, which
            // rounds it to the nearest multiple of 40.
            pos.Offset(MapOffset.X, MapOffset.Y);
            //把位置转换成相应的格子坐标
            if (pos.X < 0)
            {
                pos.X -= GridSize;
            }
            if (pos.Y < 0)
            {
                pos.Y -= 20;
            }
            else if (pos.Y > 0)
            {
                pos.Y += 20;
            }
            pos.X = (int)(pos.X / GridSize) * GridSize;
            // For example, X = -10 becomes -50, which gives -40. X = -50 becomes -90, which gives
            // -80. Then +20 moves X to a cell center.
            pos.Y = (int)(pos.Y / GridSize) * GridSize;
            pos.Offset(20, 0);
        }

        public void ScreenPosToMapPos(ref CGPoint pos)
        {
            // With xyStart at (80, 140) this adds -140 to X and -240 to Y, which equal MapEdgeX +
            // 20 and MapEdgeY + 20. So (0, 0) becomes the centre of cell (0, 0), and each further
            // 40 units moves one cell.
            pos.X += this.xyStart.X + 20 - 240;
            pos.Y += this.xyStart.Y + 20 - 400;
        }
        //移动画面，限制在地图范围内
        public void MoveScreen(float newX, float newY)
        {
            // Clamps the position so the scaled map keeps covering the view. With a content width
            // of 480 at Scale 2, X must stay between 480 - 480 = 0 and 480. At Scale 1 both bounds
            // are 240, so the map cannot move. The lower bound is tested first and wins if the
            // bounds cross.
            if (newX <= ContentSize.Width - mapRealWidth / 2)
            {
                newX = ContentSize.Width - mapRealWidth / 2;
            }
            else if (newX >= mapRealWidth / 2)
            {
                newX = mapRealWidth / 2;
            }

            if (newY <= ContentSize.Height - mapRealHeight / 2)
            {
                newY = ContentSize.Height - mapRealHeight / 2;
            }
            else if (newY >= mapRealHeight / 2)
            {
                newY = mapRealHeight / 2;
            }

            this.Position = new CGPoint(newX, newY);
        }

        public void SetMapOffset(CGPoint point)
        {
            // Stored negated, so adding MapOffset to a position measures it from the point passed
            // in.
            point.X *= -1;
            point.Y *= -1;

            MapOffset = point;
        }

        public void OnDragMove(CGPoint touchPos)
        {
            CurSelectPos = touchPos;
        }

        public void OnQuickAddUnit(CGPoint touchPos)
        {
            // Runs the preview for the touched cell and then places at once, so the same checks
            // apply as for a drag followed by a release.
            CurSelectPos = touchPos;
            TryAddNewTower();
        }

        public void DrawLineOn()
        {
            IsDrawPathInfo = true;
        }

        public void DrawLineOff()
        {
            IsDrawPathInfo = false;
        }

        public override void Draw()
        {
            if (IsDrawPathInfo == true)
            {
                DrawPathInfo();
            }
        }

        //根据新的点击位置的情况，判断是否应该加游戏单位
        private void DoWithCurSelPos()
        {
            // Only the tower-placing touch state previews anything. The cell previewed last time,
            // still held in curSelX and curSelY, loses its test block first, so a moving preview
            // leaves no test block behind.
            if (GameLayer.Instance.TouchState == eTouchState.eAddTower)
            {
                if (curSelX >= 0 && curSelX < ColNum && curSelY >= 0 && curSelY < RowNum
                    && mapUnitData[curSelX, curSelY] == PathInfo.eTestBlock)
                {
                    mapUnitData[curSelX, curSelY] = PathInfo.eNone;
                }

                // This call also recomputes curSelX and curSelY for the new position. When it
                // returns false, the preview keeps its previous state.
                if (IsSelectionAvailable(curSelPos))
                {
                    addingUnit.IsRightPos = true;
                    addingUnit.IsShowTower = true;
                    addingUnit.Visible = true;
                    addingUnit.Position = curSelPos;

                    // A cell that is already a block shows the preview as wrong and stops before
                    // any path search.
                    if (mapUnitData[curSelX, curSelY] == PathInfo.eBlock)
                    {
                        addingUnit.IsRightPos = false;
                        return;
                    }

                    addingUnit.TowerType = this.eTowerType;

                    addingUnit.IsShowTower = true;
                    // The test block lets FindAPath see the grid as if the tower stood here. Only
                    // a cell on the current main route triggers a new search, because a cell off
                    // that route leaves the route intact.
                    mapUnitData[curSelX, curSelY] = PathInfo.eTestBlock;

                    if (PathManager.Instance.IsGridOnPath(curSelX, curSelY, MapPath) == true)
                    {
                        FindAPath();
                        addingUnit.IsRightPos = bHasAPath;

                        if (bHasAPath == false)
                        {
                            // With no route left, the cell is given back and the preview stays
                            // invalid.
                            mapUnitData[curSelX, curSelY] = PathInfo.eNone;
                        }
                    }

                    if (addingUnit.IsRightPos == true)
                    {
                        // Even with a main route, every walking ground enemy near the cell or
                        // routed through it must still find its own way.
                        addingUnit.IsRightPos = CheckAllEnemyPath();
                    }
                }
            }
        }

        public void TryAddNewTower()
        {
            TryAddNewTowerOnXY(curSelX, curSelY);
            // Clearing the selection leaves the next DoWithCurSelPos no previous cell to restore.
            curSelX = curSelY = -1;
        }
        public void TryAddNewTowerOnXY(int nGridX, int nGridY)
        {
            // The preview is parked off the grid whether or not a tower gets built.
            addingUnit.Position = new CGPoint(-260, -360);

            // A rejected preview only hides and parks the preview unit, and gives back the cell's
            // test block. Money stays unchanged.
            if (addingUnit.IsRightPos == false)
            {
                if (nGridX >= 0 && nGridX < ColNum && nGridY >= 0 && nGridY < RowNum
                    && mapUnitData[nGridX, nGridY] == PathInfo.eTestBlock)
                {
                    mapUnitData[nGridX, nGridY] = PathInfo.eNone;
                }
                addingUnit.IsRightPos = false;
                addingUnit.IsShowTower = false;
                addingUnit.Visible = false;
                return;
            }
            addingUnit.IsRightPos = false;
            addingUnit.IsShowTower = false;
            addingUnit.Visible = false;

            // An out-of-range cell ends the attempt only after the preview is hidden.
            if (nGridX < 0 || nGridX >= ColNum || nGridY < 0 || nGridY >= RowNum)
            {
                return;
            }

            ///////////////////////播放音效
            HSSManager.Instance.Play(SoundId.TowerInstall);
            ///////////////////////播放音效

            mapUnitData[nGridX, nGridY] = PathInfo.eBlock;

            // The cell is already a permanent block here. If it lies on the main route, the route
            // is searched again, and when a route is found MapPath is rebuilt from it.
            bool bNeedRePath = false;
            //该有方块放的时候就看看有没有更好的一条路线。
            if (PathManager.Instance.IsGridOnPath(nGridX, nGridY, MapPath) == true)
            {
                bNeedRePath = true;
                FindAPath();

                if (bHasAPath == true)
                {
                    PathManager.Instance.MakePath(MapPath, NodeToMakePath);
                }
                else
                {
                    return;
                }
            }
            //怪物都要重寻路径
            RenewAllEnemyPath(bNeedRePath);

            // The tower is centred in its cell: grid (2, 3) sits at (2 * 40 - 160 + 20, 3 * 40 -
            // 260 + 20) = (-60, -120). Its Price is taken from the player's money after it is
            // added.
            Tower newUnit = ObjectFactory.CreateTower(eTowerType);
            newUnit.GridX = nGridX;
            newUnit.GridY = nGridY;
            newUnit.ChangeOnLevel();
            newUnit.Position = new CGPoint(nGridX * GridSize + MapEdgeX + 20, nGridY * GridSize + MapEdgeY + 20);
            towerList.Add(newUnit);
            AddTowerToEachLayer(newUnit);

            newUnit.Rotation = GameSetting.Instance.ObjectRotation;

            GameEngine.Instance.PlayerMoney -= newUnit.Price;
        }

        public void AddTower(Tower newUnit)
        {
            // Places a tower whose GridX and GridY are already set, using the (grid + 0.5) * 40
            // form for the same cell centre as TryAddNewTowerOnXY. It marks the cell blocked but
            // charges no money and runs no route search. The grid values must lie inside 9 by 15,
            // or the array write throws.
            int nGridX = newUnit.GridX;
            int nGridY = newUnit.GridY;
            
            mapUnitData[nGridX, nGridY] = PathInfo.eBlock;
            newUnit.Position = new CGPoint((newUnit.GridX + 0.5f) * GridSize + MapEdgeX,
                                                (newUnit.GridY + 0.5f) * GridSize + MapEdgeY);
            towerList.Add(newUnit);
            newUnit.ResetTowerData();

            newUnit.ChangeOnLevel();

            AddTowerToEachLayer(newUnit);

            newUnit.Rotation = GameSetting.Instance.ObjectRotation;
        }

        private void AddTowerToEachLayer(Tower tower)
        {
            // Draw order by type: MiniGun and Fire at z 3, Lightning at 4, Radio at 5, and any
            // other type at 2. The menu and preview use z 1 and aircraft use z 6.
            TowerType type = tower.GetTowerType();
            switch (type)
            {
                case TowerType.MiniGun:
                case TowerType.Fire:
                    AddChild(tower, 3);
                    break;
                case TowerType.Lightning:
                    AddChild(tower, 4);
                    break;
                case TowerType.Radio:
                    AddChild(tower, 5);
                    break;

                default:
                    AddChild(tower, 2);
                    break;
            }
        }   
        //从map中删除一个
        public void DeleteUnit(Tower unit)
        {
            // The freed cell and the removed child come from curSelX, curSelY and curSelectUnit
            // rather than from unit, so unit is expected to be the tower chosen by
            // TrySelectOneUnit. The removal from towerList inside its own foreach is followed at
            // once by break, so the enumeration never resumes.
            foreach (Tower unitObj in towerList)
            {
                if (unitObj == unit)
                {
                    towerList.Remove(unitObj);
                    foreach (CocosNode child in Children)
                    {
                        if (child.Equals(curSelectUnit))
                        {
                            mapUnitData[curSelX, curSelY] = PathInfo.eNone;
                            Children.Remove(child);

                            // With the block gone, a fresh search and MakePath rebuild the main
                            // route.
                            FindAPath();
                            PathManager.Instance.MakePath(MapPath, NodeToMakePath);

                            // Removing a block can only open shorter routes, so every walking
                            // ground enemy is told to find its route again.
                            for (int i = 0; i < EnemyList.Count; i++)
                            {
                                Enemy en = EnemyList[i];
                                if (en as AirCraft == null && en.EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                                {
                                    en.IsChangePath = true;
                                }
                            }
                            break;
                        }
                    }

                    break;
                }
            }

            // The selection and the tower menu are cleared whether or not the tower was found.
            ResetSelUnitData();
        }

        public void AddEnemy(Enemy en)
        {
            enemyList.Add(en);
            en.Position = enemySourcePos;

            // Aircraft copy the fixed fly route and ground enemies copy the searched MapPath. A
            // new PathNode is made for every node, so changes to one enemy's list leave MapPath
            // and the other enemies untouched.
            bool bIsAirCraft = false;
            if (en as AirCraft != null)
            {
                bIsAirCraft = true;
                foreach (PathNode nodeFromStatic in mapStaticPathList)
                {
                    en.MyPathList.Add(new PathNode(nodeFromStatic.myXPos, nodeFromStatic.myYPos));
                }
            }
            else
            {
                foreach (PathNode nodeFromStatic in mapPathList)
                {
                    en.MyPathList.Add(new PathNode(nodeFromStatic.myXPos, nodeFromStatic.myYPos));
                }
            }

            if (bIsAirCraft == true)
            {
                AddChild(en, 6);
            }
            else
            {
                AddChild(en);
            }
            // Direction and enemy data are set only after the route has been copied in.
            en.MyDir = GameSetting.Instance.EnemyDir;
            en.InitEnemyData();
        }

        public void RemoveEnemy(Enemy en)
        {
            if (en == null)
            {
                // The single string argument is taken as the parameter name of
                // ArgumentNullException.
                throw new ArgumentNullException("enemy is null!!");
            }

            enemyList.Remove(en);

            // Parent is cleared before the node is taken out of Children, in the same way
            // ResetPath detaches the map sprite.
            en.Parent = null;
            Children.Remove(en);
        }

        /// <summary>
        /// Tests the previewed cell curSelX, curSelY against each walking ground enemy. An enemy is
        /// asked to search only if the cell lies on its own route or inside the 3 by 3 block around
        /// its current cell. For an enemy at (4, 5), cell (5, 6) gives differences of 1 and 1 and
        /// is checked, while (6, 5) gives 2 and is checked only if it is on the route. Returns true
        /// when no enemy fails, including when there are no enemies.
        /// </summary>
        public bool CheckAllEnemyPath()
        {
            for (int i = 0; i < EnemyList.Count; i++)
            {
                Enemy en = EnemyList[i];
                if (en as AirCraft == null && en.EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                {
                    int x = System.Math.Abs(curSelX - (int)en.CurGrid.X);
                    int y = System.Math.Abs(curSelY - (int)en.CurGrid.Y);
                    if (PathManager.Instance.IsGridOnPath(curSelX, curSelY, en.MyPathList) == true
                        || (x < 2 && y < 2))
                    {
                        //只要有怪物需要绕路并且绕不了路了，就返回false
                        if (en.TryToFindAPath() == false)
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        //怪物更新各自的路线
        public void RenewAllEnemyPath(bool bMainPathChange)
        {
            // Flags each walking ground enemy to find a new route if its route holds cell curSelX,
            // curSelY or it stands on that cell. Aircraft and enemies in other move states are
            // left alone. The cell comes from curSelX and curSelY, not from an argument.
            for (int i = 0; i < EnemyList.Count; i++)
            {
                Enemy en = EnemyList[i];
                if (en as AirCraft == null && en.EnemyMoveState == eEnemyMoveState.eMoveOnPath)
                {
                    if (PathManager.Instance.IsGridOnPath(curSelX, curSelY, en.MyPathList) == false)
                    {
                        if (curSelX == (int)en.CurGrid.X && curSelY == (int)en.CurGrid.Y)
                        {
                            //路径中不包含point点也没关系，point点恰好是该怪物所在地，可以重新算路线
                        }
                        else
                        {
                            continue;
                        }
                    }
                    en.IsChangePath = true;
                }
            }
        }

        public void TrySelectOneUnit(CGPoint touchPos)
        {
            // Any earlier selection is cleared first. After snapping, IsSelectionAvailable fills
            // curSelX and curSelY, which DeleteUnit later relies on. A touch on an empty cell
            // leaves nothing selected.
            ResetSelUnitData();
            //转换成相应的像素点位置
            ScreenPosToGridPos(ref touchPos);
            if (IsSelectionAvailable(touchPos) == false)
            {
                return;
            }
            foreach (Tower unit in towerList)
            {
                if (unit.GridX == curSelX && unit.GridY == curSelY)
                {
                    if (CurSelectUnit == unit)
                    {
                        return;
                    }

                    CurSelectUnit = unit;
                    CurSelectUnit.IsSelecting = true;
                    GameLayer.Instance.ShowLevelUpAndSellUI();
                    return;
                }
            }
        }

        public void ShowTowerUI()
        {
            if (CurSelectUnit != null)
            {
                // The range flag also guards the menu, so repeated calls rebind nothing until
                // ResetSelUnitData clears it.
                if (CurSelectUnit.ShowTowerRange == true)
                {
                    return;
                }

                CurSelectUnit.ShowTowerRange = true;

                towerMenu.Visible = true;
                // The menu is drawn at the inverse of the map zoom, so it keeps one on-screen
                // size: at Scale 2 it gets scale 0.5 and padding 20.
                towerMenu.Scale = 1 / Scale;
                towerMenu.Position = new CGPoint(CurSelectUnit.Position.X, CurSelectUnit.Position.Y);
                towerMenu.Padding = GridSize / Scale;

                // Handlers are rebound each time, so the shared items always act on the current
                // tower. Level-up is enabled only below level 2 and when money covers
                // UpgradePrice; at level 1 with 50 money and a price of 60, it is disabled.
                levelUpItem.SelectHandler = CurSelectUnit.LevelUp;
                levelUpItem.IsEnabled = !(CurSelectUnit.Level >= 2
                    || GameEngine.Instance.PlayerMoney < CurSelectUnit.UpgradePrice);

                selltowerItem.SelectHandler = CurSelectUnit.Sell;

                towerMenu.Visible = true;
            }
        }
        //触摸位置是否在选择范围内。参数为实际的触摸位置
        private bool IsSelectionAvailable(CGPoint point)
        {
            // Turns a snapped position into a cell index measured from the grid corner at (-160,
            // -260). Negative distances are rejected before the division, because int casts
            // truncate toward zero and -10 / 40 would otherwise become cell 0. curSelX and curSelY
            // are written even when the index falls past the far edges. For example, (-140, -240)
            // gives (0, 0), while an X of 200 gives column 9 and fails.
            float xFromEdge = point.X - MapEdgeX;
            float yFromEdge = point.Y - MapEdgeY;

            if (yFromEdge < 0 || xFromEdge < 0)
            {
                return false;
            }
            curSelX = (int)(xFromEdge / GridSize);
            curSelY = (int)(yFromEdge / GridSize);

            if (curSelX < 0 || curSelX >= ColNum
                || curSelY < 0 || curSelY >= RowNum)
            {
                return false;
            }
            return true;
        }
        //触摸位置是否在选择范围内。专门为无线电设置运算。
        private bool IsSelectionAvailableOnRadio(CGPoint point)
        {
            // Works like IsSelectionAvailable but also rejects the last column and the last row,
            // so the cells at curSelX + 1 and curSelY + 1 are inside the grid too.
            float xFromEdge = point.X - MapEdgeX;
            float yFromEdge = point.Y - MapEdgeY;

            if (yFromEdge < 0 || xFromEdge < 0)
            {
                return false;
            }
            curSelX = (int)(xFromEdge / GridSize);
            curSelY = (int)(yFromEdge / GridSize);

            if (curSelX < 0 || curSelX >= ColNum - 1
                || curSelY < 0 || curSelY >= RowNum - 1)
            {
                return false;
            }
            return true;
        }

        public void ResetSelUnitData()
        {
            // Hides the tower menu that GameLayer exposes, and the selected tower loses its range
            // display and its selection flag.
            GameLayer.Instance.TowerMenu.Visible = false;

            if (CurSelectUnit != null)
            {
                CurSelectUnit.ShowTowerRange = false;
                CurSelectUnit.IsSelecting = false;

                CurSelectUnit = null;
            }
        }

        public void DrawPathInfo()
        {
            // Draws the first enemy's route as yellow points one cell wide at each cell centre.
            // Nothing is drawn when there are no enemies.
            if (enemyList.Count < 1)
            {
                return;
            }
            gl.Color4f(1, 1, 0, 1);
            gl.PointSize(GridSize);
            foreach (PathNode node in EnemyList[0].MyPathList)
            {
                CGPoint point = new CGPoint(node.myXPos * GridSize, node.myYPos * GridSize);
                point.X = MapEdgeX + point.X;
                point.Y = MapEdgeY + point.Y;
                point.Offset(20, 20);
                DrawingPrimitive.DrawPoint(point);
            }
        }

        private void DrawGridLines()
        {
            // Draws ColNum + 1 vertical and RowNum + 1 horizontal white lines around the grid,
            // then marks blocked cells green and test blocks blue at their centres.
            gl.Disable(gl.Cap.LINE_SMOOTH);
            gl.Color4f(1F, 1F, 1F, 1F);

            //地图分为9*15的格子，每格为40*40
            CGPoint startPoint = new CGPoint(MapEdgeX, MapEdgeY);
            CGPoint endPoint = new CGPoint(MapEdgeX, MapEdgeY + RowNum * GridSize);

            for (int i = 0; i <= ColNum; i++)
            {
                DrawingPrimitive.DrawLine(startPoint, endPoint);
                startPoint.X += GridSize;
                endPoint.X += GridSize;
            }

            startPoint = new CGPoint(MapEdgeX, MapEdgeY);
            endPoint = new CGPoint(MapEdgeX + ColNum * GridSize, MapEdgeY);
            for (int i = 0; i <= RowNum; i++)
            {
                DrawingPrimitive.DrawLine(startPoint, endPoint);
                startPoint.Y += GridSize;
                endPoint.Y += GridSize;
            }

            for (int i = 0; i < ColNum; i++)
            {
                for (int j = 0; j < RowNum; j++)
                {
                    if (mapUnitData[i, j] == PathInfo.eBlock)
                    {
                        gl.Color4f(0, 1, 0, 1);
                        CGPoint point = new CGPoint(i * GridSize, j * GridSize);
                        point.X = MapEdgeX + point.X;
                        point.Y = MapEdgeY + point.Y;
                        point.Offset(20, 20);

                        DrawingPrimitive.DrawPoint(point);
                    }

                    if (mapUnitData[i, j] == PathInfo.eTestBlock)
                    {
                        gl.Color4f(0, 0, 1, 1);
                        CGPoint point1 = new CGPoint(i * GridSize, j * GridSize);
                        point1.X = MapEdgeX + point1.X;
                        point1.Y = MapEdgeY + point1.Y;
                        point1.Offset(20, 20);

                        DrawingPrimitive.DrawPoint(point1);
                    }

                }
            }

        }

        public void FindAPath()
        {
            // The search reads the current grid, including any test block, and leaves its end node
            // in nodeToMakePath. bHasAPath records whether a route exists. MapPath is not rebuilt
            // here; MakePath does that.
            PathManager.Instance.ResetPathFindData(mySourceNode, myTargetNode, mapUnitData);
            bHasAPath = PathManager.Instance.SearchPath(ref nodeToMakePath);
        }

        public void DrawTowerCircle()
        {
            foreach (Tower unit in towerList)
            {
                unit.ShowTowerRange = true;
            }
        }

        public void HideTowerCircle()
        {
            foreach (Tower unit in towerList)
            {
                unit.ShowTowerRange = false;
            }
        }
        #endregion

        #region 变量

        /// <summary>
        /// Built during static initialisation through the private constructor, and Instance returns
        /// this one object.
        /// </summary>
        private static GameMap instance = new GameMap();

        private Sprite mapTexture;

        /// <summary>
        /// Unscaled map size. mapRealWidth and mapRealHeight hold it multiplied by Scale.
        /// </summary>
        public const int mapWidth = 480;
        public const int mapHeight = 800;
        public float mapRealWidth = mapWidth;
        public float mapRealHeight = mapHeight;

        public const float GridSize = 40;
        /// <summary>
        /// Corner of cell (0, 0) relative to the map centre. The 9 by 15 grid of 40-unit cells
        /// spans x from -160 to 200 and y from -260 to 340.
        /// </summary>
        private const int MapEdgeX = -160;
        private const int MapEdgeY = -260;

        public const int ColNum = 9;
        public const int RowNum = 15;

        /// <summary>
        /// Read only by ScreenPosToMapPos.
        /// </summary>
        private CGPoint xyStart = new CGPoint(80, 140);
        public CGPoint centerPos, centerRealPos;
        private List<Tower> towerList = new List<Tower>();
        private List<Enemy> enemyList = new List<Enemy>();

        private CGPoint curSelPos;
        /// <summary>
        /// Cell of the latest preview or selection, or -1 when there is none; IsSelectionAvailable
        /// writes it.
        /// </summary>
        private int curSelX, curSelY;
        private Tower curSelectUnit;
        private List<PathNode> mapPathList = new List<PathNode>();
        private SearchNode nodeToMakePath = new SearchNode();
        private ScreenMenu towerMenu;
        private MenuItemImage selltowerItem;
        private MenuItemImage levelUpItem;

        /// <summary>
        /// Indexed as [column, row], that is [0..8, 0..14].
        /// </summary>
        private PathInfo[,] mapUnitData = new PathInfo[ColNum, RowNum];
        /// <summary>
        /// Centre of the start cell, set by ResetPath; new enemies appear here.
        /// </summary>
        public CGPoint enemySourcePos;
        List<PathNode> mapStaticPathList;
        private AddingTower addingUnit;

        private SearchNode mySourceNode, myTargetNode;
        /// <summary>
        /// Result of the last FindAPath call.
        /// </summary>
        private bool bHasAPath;
        #endregion
    }
}

/*
 * Tests that drive the game through the shared GameWindow W and check its rules. Each test starts
 * a game, moves it forward with ticks or simulated mouse input, and reads the GameEngine, GameMap,
 * GameSetting, PathManager and MessageRender singletons to check the result. Game state is read
 * and changed inside W.Run, and waits go through Until and WaitFor, which fail the test when a
 * time limit passes. Helpers turn map cells into window pixels and map-space centres, place towers
 * the way the side-bar drag does, kill enemies, and turn enemy positions into cell lists that can
 * be compared with path lists. All tests share one window and its singletons, so Dispose calls
 * Leave after each test to return to the start screen and delete any save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cocos2d;
using TowerDefense;
using Xunit;

namespace TowerDefense.Tests
{
    /// <summary>
    /// The game's rules as the program joins them: waves, routes, towers, money, winning and saving.
    /// Map cells are (x 0..8, y 0..14); Field runs straight down column 4 from (4,14) to (4,0).
    /// </summary>
    public class RulesTests : IDisposable
    {
        /// <summary>
        /// One window instance serves every test, so a game left running would carry into the next
        /// test unless Leave resets it.
        /// </summary>
        static readonly GameWindow W = GameWindow.Instance;

        // Window pixels of a map cell's centre (map not zoomed), and of a side-bar tower slot.
        static int WinX(int cx) { return 100 + 40 * cx; }
        /// <summary>
        /// Window y grows downward while map rows grow upward, so row 0 sits at pixel 640 and row
        /// 14 at 640 - 560 = 80. WinX likewise puts column 4 at 100 + 160 = 260.
        /// </summary>
        static int WinY(int cy) { return 640 - 40 * cy; }
        /// <summary>
        /// Side-bar slots are 66 pixels tall and the first tower slot comes three slots below pixel
        /// 100; adding 33 picks the slot's middle. For example, an enum value of 1 gives 100 + 264
        /// + 33 = 397.
        /// </summary>
        static int SlotY(TowerType t) { return 100 + 66 * (3 + (int)t) + 33; }

        /// <summary>
        /// Map-space centre of a cell: cell (4,14) is at (20, 320) and cell (0,0) at (-140, -240).
        /// Cells(IEnumerable&lt;CGPoint&gt;) applies the inverse of this.
        /// </summary>
        static CGPoint Centre(int cx, int cy) { return new CGPoint(40 * cx - 140, 40 * cy - 240); }

        static bool Near(CGPoint a, CGPoint b, float d = 0.01f)
        {
            // Both axes must fall within d. The default of 0.01 lets positions match when they
            // should be equal apart from float rounding.
            return Math.Abs(a.X - b.X) < d && Math.Abs(a.Y - b.Y) < d;
        }

        static bool InCell(CGPoint p, int cx, int cy)
        {
            CGPoint c = Centre(cx, cy);
            // True when the point lies inside the 40-by-40 square of the cell, that is, within
            // half a cell (20) of its centre on each axis.
            return Math.Abs(p.X - c.X) < 20 && Math.Abs(p.Y - c.Y) < 20;
        }

        static bool OnPath(IEnumerable<PathNode> path, int x, int y)
        {
            // IsGridOnPath takes a List, so the sequence is copied into one first.
            return PathManager.Instance.IsGridOnPath(x, y, path.ToList());
        }

        static Tower TowerAt(int cx, int cy)
        {
            // Gives null when no tower stands on that cell; the first match in TowerList is
            // returned.
            return GameMap.Instance.TowerList.FirstOrDefault(t => t.GridX == cx && t.GridY == cy);
        }

        /// <summary>
        /// What the side-bar drag does once it is over the map: preview the cell, then drop there.
        /// </summary>
        static void Place(TowerType type, int cx, int cy)
        {
            // The tower type must be set before the drop, because OnQuickAddUnit builds the chosen
            // type. The eAddTower touch state makes the map treat input as placement.
            GameMap.Instance.eTowerType = type;
            GameLayer.Instance.TouchState = eTouchState.eAddTower;
            // The window pixel of the cell centre goes through the map's own conversion, so the
            // result follows whatever zoom or scroll the map applies.
            CGPoint p = GameMap.Instance.InputPosToMapPos(WinX(cx), WinY(cy));
            // The drag move previews the cell before the drop, as a real drag does on its way to
            // the mouse-up.
            GameMap.Instance.OnDragMove(p);
            GameMap.Instance.OnQuickAddUnit(p);
            // The touch state is put back so that later clicks select units or move the map
            // instead of adding another tower.
            GameLayer.Instance.TouchState = eTouchState.eMoveMapOrSelectUnit;
        }

        static void Until(Func<bool> condition, float seconds, string what, float dt = 0.05f)
        {
            // The condition, time limit and step go to W.TickUntil. A false result fails the test
            // with the given text.
            Assert.True(W.TickUntil(condition, seconds, dt), "timed out waiting: " + what);
        }

        static Enemy WaitFor(Func<Enemy, bool> match, float seconds, float dt = 0.05f)
        {
            Enemy found = null;
            // The condition assigns found as a side effect, so the enemy that satisfied it is the
            // one returned: the first match in EnemyList order.
            Until(() => (found = GameMap.Instance.EnemyList.FirstOrDefault(match)) != null, seconds, "an enemy", dt);
            return found;
        }

        static void Kill(Enemy e)
        {
            // Life is rounded up so that a fractional remainder cannot keep the enemy alive; a
            // life of 12.3 takes 13 damage.
            e.Hurt((int)Math.Ceiling(e.Life));
        }

        static void KillAllMoving(Func<Enemy, bool> spare = null)
        {
            // The list is copied before the loop because a kill can remove an enemy from EnemyList
            // at once; the vehicle and aircraft kills below check exactly that.
            foreach (Enemy e in GameMap.Instance.EnemyList.ToList())
            {
                // Only enemies still walking the path are hurt. Dying ones are skipped, and spare
                // lets a test keep the enemies it is watching.
                if (e.EnemyMoveState == eEnemyMoveState.eMoveOnPath && (spare == null || !spare(e)))
                {
                    Kill(e);
                }
            }
        }

        /// <summary>
        /// The kind of a spawned enemy of a wave group, told by its speed and easy income.
        /// </summary>
        static EnemyDef Kind(Enemy e, WaveEnemy group)
        {
            // A random group spans kinds Start up to but not including End, while a fixed group
            // has only Start. For example, Start 3 with End 6 gives kinds 3, 4 and 5.
            int count = group.Random ? group.End - group.Start : 1;
            // Each candidate kind is kept only if its configured Speed matches the enemy's
            // NormalSpeed and its easy Resource matches the enemy's Income.
            List<EnemyDef> kinds = Enumerable.Range((int)group.Start, count).Select(i => (EnemyDef)i)
                .Where(d => GameSetting.Instance.GetEnemyData(d).Speed == e.NormalSpeed
                    && GameSetting.Instance.GetEnemyData(d).Resource == e.Income).ToList();
            // Fails when no kind matches, or when two kinds in the range share the same speed and
            // income and so cannot be told apart.
            Assert.Single(kinds);
            return kinds[0];
        }

        /// <summary>
        /// The cells whose centres an enemy stood on, in order.
        /// </summary>
        static List<string> Cells(IEnumerable<CGPoint> trail)
        {
            List<string> cells = new List<string>();
            foreach (CGPoint p in trail)
            {
                // This inverts Centre. The point (20, 320) gives x = 160 / 40 = 4 and y = 560 / 40
                // = 14.
                float x = (p.X + 140) / 40, y = (p.Y + 240) / 40;
                // Only samples that land exactly on a cell centre, within 0.001 of a whole cell,
                // are kept; positions between centres are dropped.
                if (Math.Abs(x - Math.Round(x)) < 0.001 && Math.Abs(y - Math.Round(y)) < 0.001)
                {
                    string cell = Math.Round(x) + "," + Math.Round(y);
                    // An enemy sampled several times on the same centre is recorded once, so the
                    // list holds each cell once per visit.
                    if (cells.Count == 0 || cells[cells.Count - 1] != cell)
                    {
                        cells.Add(cell);
                    }
                }
            }
            return cells;
        }

        static List<string> Cells(IEnumerable<PathNode> path)
        {
            // Path nodes become the same "x,y" strings as the trail, so a route and a walk can be
            // compared directly.
            return path.Select(n => n.myXPos + "," + n.myYPos).ToList();
        }

        /// <summary>
        /// Back at the start screen as after quitting, past any name screen, with no saved game: the
        /// game stops, and nothing is left to take the next test's clicks or draw over its screens.
        /// </summary>
        static void Leave()
        {
            W.Run(() =>
            {
                // A name-entry screen is passed first by moving on to the score screen, so the
                // quit below starts from the running game's layers.
                if (MessageRender.Instance.RenderState == eRenderState.eInputName)
                {
                    GameLayer.Instance.ShowScoreLay();
                }
                GameLayer.Instance.QuitToStartLayer();
                // The touch state and the Init game state put input and the engine back where the
                // start screen expects them for the next test.
                GameLayer.Instance.TouchState = eTouchState.eBeforeShowHelp;
                GameEngine.Instance.GameState = GameState.Init;
            });
            // Any save is removed outside the game thread, so the next test's Continue finds none.
            GameWindow.DeleteSave();
        }

        public void Dispose()
        {
            // xUnit creates a new instance for each test and disposes it afterwards, so every test
            // ends through Leave.
            Leave();
        }

        // ---- Jobs ----

        [Fact]
        public void NewGameSendsWavesFromTheStartAlongTheirPathsAndLeakedEnemiesCostBaseLife()
        {
            // As the saved state in the quit test shows, StartGame(1, 2) gives MapIndex 1,
            // GameLevel 2 and an endless game.
            W.StartGame(1, 2);
            // Base life is read before any enemy can leak.
            int life = W.Run(() => GameEngine.Instance.BaseLife);
            List<string> route = null;
            Enemy soldier = null;
            // The first wave spawns at the start cell after the countdown.
            W.Run(() => Assert.Empty(GameMap.Instance.EnemyList));
            // The limit of 6.1 seconds covers the start countdown before the first spawn.
            soldier = WaitFor(e => true, 6.1f);
            W.Run(() =>
            {
                Assert.IsType<Soldier>(soldier);
                // The spawn must lie within 5 units of the centre of cell (1,14), which is (-100,
                // 320).
                Assert.True(Near(soldier.Position, Centre(1, 14), 5), "spawned at " + soldier.Position.X + "," + soldier.Position.Y);
                // The ground route is recorded while the soldier is on the field, for comparison
                // with its walk.
                route = Cells(GameMap.Instance.MapPath);
            });

            // It walks the ground route to the exit and costs one life there.
            List<CGPoint> trail = new List<CGPoint>();
            int lifeBefore = 0;
            Until(() =>
            {
                // The position is sampled on every tick while the soldier exists. lifeBefore holds
                // the life from the last tick it was still present, so the drop below can only
                // come from its leaving.
                if (!GameMap.Instance.EnemyList.Contains(soldier)) return true;
                trail.Add(soldier.Position);
                lifeBefore = GameEngine.Instance.BaseLife;
                return false;
            }, 60, "the soldier to get through", 0.1f);
            // The walk must match the route cell by cell in order, apart from the start cell, and
            // the route must end at the exit (7,0).
            Assert.Equal(route.Skip(1), Cells(trail));
            Assert.Equal("7,0", route.Last());
            Assert.Equal(life, lifeBefore);
            Assert.Equal(life - 1, W.Run(() => GameEngine.Instance.BaseLife));

            // At the next wave boundary, jump to the bombers' wave: they follow the fly path, over
            // cells no ground enemy can cross, and the B52 costs 21, which ends the game.
            Until(() => GameEngine.Instance.WaveIndex == 1 && GameMap.Instance.EnemyList.Count == 0, 80, "wave 0 to clear", 0.1f);
            // This picks the first wave with a group starting at B52 where no group is random and
            // no group starts below Drone in the enum.
            W.Run(() => GameEngine.Instance.WaveIndex = GameSetting.Instance.WaveList.FindIndex(w =>
                w.Enemies.Any(g => g.Start == EnemyDef.B52) && w.Enemies.All(g => !g.Random && g.Start >= EnemyDef.Drone)));
            Enemy b52 = WaitFor(e => true, 5);
            List<string> fly = W.Run(() => Cells(GameSetting.Instance.FlyPath));
            Assert.IsType<AirCraft>(b52);
            // Cell (1,10) is on the fly path but not on the ground route, so the bomber crosses
            // ground that walkers cannot.
            Assert.Contains("1,10", fly); // a rock of the map
            Assert.DoesNotContain("1,10", route);
            trail.Clear();
            Until(() =>
            {
                if (!GameMap.Instance.EnemyList.Contains(b52)) return true;
                trail.Add(b52.Position);
                lifeBefore = GameEngine.Instance.BaseLife;
                // The game must keep running for as long as the B52 is still on the field.
                Assert.Equal(GameState.Playing, GameEngine.Instance.GameState);
                return false;
            }, 60, "the B52 to get through", 0.1f);
            Assert.Equal(fly.Skip(1), Cells(trail));
            W.Run(() =>
            {
                // Leaking the B52 costs 21 life at once, which here takes life to zero or below
                // and ends the game as a loss.
                Assert.Equal(lifeBefore - 21, GameEngine.Instance.BaseLife);
                Assert.Equal(GameState.Over, GameEngine.Instance.GameState);
                Assert.False(GameEngine.Instance.PlayerWin);
            });
        }

        [Fact]
        public void TowersOnTheRouteMakeEnemiesGoAroundTheLastRouteCannotBeClosedAndSellingReopensIt()
        {
            W.StartGame(0, 0);
            W.Run(() => GameEngine.Instance.WaveIndex = 8); // six-wheelers: tough enough to walk past miniguns

            // The player drags a minigun from the side bar onto the route.
            W.MouseDown(33, SlotY(TowerType.MiniGun));
            // The drag starts at the minigun's side-bar slot, at x 33, and ends on cell (4,9) of
            // the straight route.
            W.MouseMove(WinX(4), WinY(9));
            W.MouseUp(WinX(4), WinY(9));
            W.Run(() =>
            {
                Assert.NotNull(TowerAt(4, 9));
                // Money drops from the starting 80 by the minigun's price of 10.
                Assert.Equal(80 - 10, GameEngine.Instance.PlayerMoney);
                Assert.False(OnPath(GameMap.Instance.MapPath, 4, 9));
                // A single block on the straight 15-cell route forces a sidestep, which adds two
                // cells and gives 17, the same as the path-search test.
                Assert.Equal(17, GameMap.Instance.MapPath.Count);
            });

            // A new enemy takes the new route; one already walking turns off toward a cell blocked ahead.
            Enemy first = WaitFor(e => true, 9);
            // An enemy spawned after the tower went down gets its own route around (4,9).
            W.Run(() => Assert.False(OnPath(first.MyPathList, 4, 9)));
            // Waiting until the enemy reaches row 12 or below means that its route already exists
            // before the next tower goes in ahead of it.
            Until(() => first.LastGrid.Y <= 12, 5, "the enemy to walk");
            int aheadX = W.Run(() =>
            {
                // The cell is the one the enemy's own route uses in row 9, so blocking it forces
                // an enemy that is already walking to find a new route.
                int x = first.MyPathList.First(n => n.myYPos == 9).myXPos;
                Place(TowerType.MiniGun, x, 9);
                Assert.NotNull(TowerAt(x, 9));
                return x;
            });
            // One second of play lets the walking enemy replan its route around the new tower.
            W.Tick(1, 0.05f);
            W.Run(() => Assert.False(OnPath(first.MyPathList, aheadX, 9)));

            // Two towers beside the exit stand; the third would close the last route and is refused.
            W.Run(() =>
            {
                // Towers at (3,0) and (5,0) leave (4,1) as the only way into the exit (4,0). A
                // tower there would cut the exit off, so it is refused: the cell stays open, no
                // money is taken and the count stays at four (4,9), (aheadX,9), (3,0) and (5,0).
                Place(TowerType.MiniGun, 3, 0);
                Place(TowerType.MiniGun, 5, 0);
                int money = GameEngine.Instance.PlayerMoney;
                Place(TowerType.MiniGun, 4, 1);
                Assert.Null(TowerAt(4, 1));
                Assert.Equal(PathInfo.eNone, GameMap.Instance.MapData[4, 1]);
                Assert.Equal(money, GameEngine.Instance.PlayerMoney);
                Assert.Equal(4, GameMap.Instance.TowerList.Count);
            });

            // Selling one (selected with a click, as its pop-up sells it) opens the route again.
            W.Click(WinX(3), WinY(0));
            W.Run(() =>
            {
                int money = GameEngine.Instance.PlayerMoney;
                Tower t = GameMap.Instance.CurSelectUnit;
                Assert.Same(TowerAt(3, 0), t);
                t.Sell();
                // Selling pays SellPrice back into the player's money.
                Assert.Equal(money + t.SellPrice, GameEngine.Instance.PlayerMoney);
                Assert.Null(TowerAt(3, 0));
                // With (3,0) free again, (4,1) can be filled, and the route then runs through
                // (3,0).
                Place(TowerType.MiniGun, 4, 1);
                Assert.NotNull(TowerAt(4, 1));
                Assert.True(OnPath(GameMap.Instance.MapPath, 3, 0));
            });

            // The walking enemy never steps into a tower's cell on its way past them.
            List<CGPoint> trail = new List<CGPoint>();
            Until(() =>
            {
                // Sampling continues until the enemy dies or passes row 7. The assertion after the
                // loop rejects a death, so the trail covers the whole stretch past the towers.
                trail.Add(first.Position);
                return !GameMap.Instance.EnemyList.Contains(first) || first.LastGrid.Y <= 7;
            }, 20, "the enemy to pass the towers", 0.1f);
            Assert.True(first.LastGrid.Y <= 7, "the enemy died before passing the towers");
            Assert.DoesNotContain(trail, p => InCell(p, 4, 9) || InCell(p, aheadX, 9));
        }

        [Theory]
        [InlineData(TowerType.MiniGun)]
        [InlineData(TowerType.Laser)]
        [InlineData(TowerType.Rocket)]
        [InlineData(TowerType.Fire)]
        [InlineData(TowerType.Lightning)]
        [InlineData(TowerType.Radio)]
        public void EachTowerTurnsToAnEnemyInRangeFiresAndHurtsIt(TowerType type)
        {
            W.StartGame(0, 0);
            Tower tower = null;
            W.Run(() =>
            {
                // Starting money of 1000 covers any tower type. Cell (5,13) is beside the start of
                // the straight route down column 4.
                GameEngine.Instance.WaveIndex = 8; // six-wheelers, which no first-level shot kills
                GameEngine.Instance.PlayerMoney = 1000;
                Place(type, 5, 13);
                tower = TowerAt(5, 13);
                Assert.Equal(type, tower.GetTowerType());
            });
            Enemy target = WaitFor(e => true, 9);
            float full = target.Life;
            float aim = -1, bearing = 0;
            bool barBefore = true;
            Until(() =>
            {
                // At the first tick when the tower is in its firing state, this records the
                // tower's rotation, the bearing from the target to the tower, and whether the
                // target's life bar was visible.
                if (aim < 0 && tower.TowerAttackState == eTowerAttackState.eFireOnEnemy)
                {
                    aim = tower.Rotation;
                    bearing = Tower.GetRotation(tower.Position.X - target.Position.X, tower.Position.Y - target.Position.Y);
                    barBefore = target.Children.OfType<LifeBar>().Single().Visible;
                }
                return target.Life < full;
            }, 5, "the tower to hurt the enemy");
            W.Run(() =>
            {
                Assert.True(aim >= 0, "hurt before firing");
                // The difference is folded into the range -180 to 180 so that headings near 0 and
                // 360 compare correctly. For example, an aim of 359.5 with a bearing of 0.2 gives
                // (359.3 + 540) % 360 - 180 = -0.7, which passes.
                Assert.True(Math.Abs(((aim - bearing) % 360 + 540) % 360 - 180) < 1, "aimed at " + aim + ", enemy at " + bearing);
                // The life bar stays hidden at full life and appears once the enemy has been hurt.
                Assert.False(barBefore);
                Assert.True(target.Children.OfType<LifeBar>().Single().Visible);
                TowerData data = GameSetting.Instance.GetTowerData(type, 1);
                float damage = full - target.Life;
                // One hit at level 1 does between MinDamage and MaxDamage - 1 damage.
                Assert.InRange(damage, data.MinDamage, data.MaxDamage - 1);
            });
        }

        [Fact]
        public void KilledEnemiesPayHardIncomeSoldiersFadeOutVehiclesAndAircraftExplode()
        {
            W.StartGame(0, 1);
            W.Run(() => GameEngine.Instance.WaveIndex = 2); // quads, then yellow soldiers; then drones

            // Kills e, checks that it paid its hard income, and tells whether it exploded.
            Func<Enemy, EnemyDef, bool> killPays = (e, def) =>
            {
                // killPays counts the map's sprites at the death point before and after the kill;
                // exactly one more afterwards means an explosion was added there.
                int money = GameEngine.Instance.PlayerMoney, score = GameEngine.Instance.GameScore;
                CGPoint at = e.Position;
                int blasts = GameMap.Instance.Children.OfType<Sprite>().Count(s => Near(s.Position, at));
                Kill(e);
                int income = GameSetting.Instance.GetEnemyData(def).HardResource;
                // HardResource must differ from Resource, so the money check shows which of the
                // two was paid.
                Assert.NotEqual(GameSetting.Instance.GetEnemyData(def).Resource, income);
                Assert.Equal(money + income, GameEngine.Instance.PlayerMoney);
                // The score rises by the same amount as the money.
                Assert.Equal(score + income, GameEngine.Instance.GameScore);
                return GameMap.Instance.Children.OfType<Sprite>().Count(s => Near(s.Position, at)) == blasts + 1;
            };

            Enemy quad = WaitFor(e => true, 9);
            W.Run(() =>
            {
                Assert.IsType<Vehicle>(quad);
                Assert.True(killPays(quad, EnemyDef.Quad), "no explosion where the vehicle died");
                Assert.DoesNotContain(quad, GameMap.Instance.EnemyList);
            });

            Enemy soldier = WaitFor(e => e is Soldier, 20);
            W.Run(() =>
            {
                // Every other walking enemy is killed first, sparing the soldier, so the soldier's
                // kill is checked on its own.
                KillAllMoving(e => e == soldier);
                Assert.False(killPays(soldier, EnemyDef.YellowSoldier), "a soldier does not explode");
                // A killed soldier enters the dying state instead of leaving the list at once.
                Assert.Equal(eEnemyMoveState.eDying, soldier.EnemyMoveState);
            });
            // The soldier is still listed after half a second and must then leave within four more
            // seconds as it fades out.
            W.Tick(10, 0.05f);
            W.Run(() => Assert.Contains(soldier, GameMap.Instance.EnemyList));
            Until(() => !GameMap.Instance.EnemyList.Contains(soldier), 4, "the soldier to fade out");

            Enemy drone = null;
            Until(() =>
            {
                // Each tick kills every walking non-aircraft so that the waves keep advancing
                // until an aircraft appears.
                KillAllMoving(e => e is AirCraft);
                return (drone = GameMap.Instance.EnemyList.FirstOrDefault(e => e is AirCraft)) != null;
            }, 30, "the drones' wave");
            W.Run(() =>
            {
                Assert.True(killPays(drone, EnemyDef.Drone), "no explosion where the aircraft died");
                Assert.DoesNotContain(drone, GameMap.Instance.EnemyList);
            });
        }

        [Fact]
        public void ClearingTheLastHardWaveWinsOnceTheFieldIsEmpty()
        {
            W.StartGame(0, 1);
            // The assignment returns the value it sets, so last holds the index of the final wave.
            int last = W.Run(() => GameEngine.Instance.WaveIndex = GameSetting.Instance.WaveList.Count - 1);
            Enemy keep = WaitFor(e => true, 9);
            // Every other enemy is shot down as it comes; the first one is left on the field.
            Until(() =>
            {
                // Every other enemy is killed as it walks; the loop ends once WaveIndex moves past
                // the last wave.
                KillAllMoving(e => e == keep);
                return GameEngine.Instance.WaveIndex == last + 1;
            }, 40, "the last wave to spawn");
            // Half a second on, the game has to be still running and not yet won, since the kept
            // enemy is alive.
            W.Tick(10, 0.05f);
            W.Run(() =>
            {
                Assert.Equal(GameState.Playing, GameEngine.Instance.GameState);
                Assert.False(GameEngine.Instance.PlayerWin);
                Kill(keep);
            });
            // Killing the last enemy on the field ends the game as a win within three seconds.
            Until(() => GameEngine.Instance.GameState == GameState.Over, 3, "the win");
            W.Run(() => Assert.True(GameEngine.Instance.PlayerWin));
        }

        [Fact]
        public void EndlessLoopsBackToWave85WithStrongerEnemies()
        {
            W.StartGame(0, 2);
            List<TWave> waves = null;
            W.Run(() =>
            {
                waves = GameSetting.Instance.WaveList;
                // Both the engine and the renderer are set to the second-to-last wave so that the
                // displayed wave number stays in step.
                GameEngine.Instance.WaveIndex = waves.Count - 2;
                MessageRender.Instance.WaveIndex = waves.Count - 2;
            });
            Enemy b52 = WaitFor(e => true, 9);
            // Life is the group's HealthModifier times the B52's base life times EnemyModifier,
            // compared to two decimal places.
            W.Run(() => Assert.Equal(waves[waves.Count - 2].Enemies[0].HealthModifier
                * GameSetting.Instance.GetEnemyData(EnemyDef.B52).Life * GameEngine.Instance.EnemyModifier, b52.Life, 2));
            Until(() =>
            {
                KillAllMoving();
                // After the final wave, the index loops back to 85.
                return GameEngine.Instance.WaveIndex == 85;
            }, 40, "the loop");
            Enemy e85 = WaitFor(e => true, 5);
            W.Run(() =>
            {
                WaveEnemy group = waves[85].Enemies[0];
                float normal = group.HealthModifier * GameSetting.Instance.GetEnemyData(Kind(e85, group)).Life * GameEngine.Instance.EnemyModifier;
                // After the loop, an enemy of wave 85 must have more than 5% above the life the
                // same formula gives before the loop.
                Assert.True(e85.Life > normal * 1.05f, "life " + e85.Life + " after the loop, " + normal + " before");
                // The renderer's wave number stays at the count of waves minus one after the loop.
                Assert.Equal(waves.Count - 1, MessageRender.Instance.WaveIndex);
            });
        }

        [Fact]
        public void QuittingAndContinuingRestoresTheGameFromTheLastWaveStart()
        {
            W.StartGame(1, 2);
            // A minigun goes to (2,13) and a laser to (0,13) by dragging from their side-bar
            // slots.
            W.MouseDown(33, SlotY(TowerType.MiniGun));
            W.MouseMove(WinX(2), WinY(13));
            W.MouseUp(WinX(2), WinY(13));
            W.MouseDown(33, SlotY(TowerType.Laser));
            W.MouseMove(WinX(0), WinY(13));
            W.MouseUp(WinX(0), WinY(13));
            // Levels count from 0, so one LevelUp shows as MiniGun/1 while the laser shows
            // Laser/0.
            W.Run(() => TowerAt(2, 13).LevelUp());

            // The state string joins map, level, endless flag, money, life, score, wave index, and
            // each tower's type, level and cell.
            Func<string> state = () =>
            {
                GameEngine g = GameEngine.Instance;
                return string.Join(";", g.MapIndex, g.GameLevel, g.EndLessGame, g.PlayerMoney, g.BaseLife, g.GameScore, g.WaveIndex,
                    string.Join(" ", GameMap.Instance.TowerList.Select(t => t.GetTowerType() + "/" + t.Level + "@" + t.GridX + "," + t.GridY)));
            };
            // The snapshot is the state as the second wave's first enemy comes on.
            string saved = null;
            Until(() =>
            {
                // A snapshot is taken on every tick where wave 1 is due and the field is empty,
                // and the last one is kept. The wait ends once an enemy of that wave has appeared.
                if (GameEngine.Instance.WaveIndex == 1 && GameMap.Instance.EnemyList.Count == 0) saved = state();
                return saved != null && GameMap.Instance.EnemyList.Count > 0;
            }, 90, "the second wave", 0.1f);
            // The first eight characters are the map index, the level and the endless flag.
            Assert.Equal("1;2;True", saved.Substring(0, 8));
            Assert.Contains("MiniGun/1@2,13 Laser/0@0,13", saved);
            W.Run(() => { Place(TowerType.MiniGun, 6, 3); Assert.NotNull(TowerAt(6, 3)); }); // after the snapshot: not saved

            // Tap to bring back the faded side bar; quit with it, confirm, open and leave the level
            // select (which resets map and level), then Continue.
            W.Click(300, 60);
            // Two seconds let the side bar come back before its quit button is clicked.
            W.Tick(2, 0.05f);
            W.Click(33, 133);
            W.Click(160, 623);
            // Confirming the quit puts the engine back in Init.
            Assert.Equal(GameState.Init, W.Run(() => GameEngine.Instance.GameState));
            W.Click(340, 400);
            W.Click(428, 685);
            // Leaving the level select has reset the map index to 0. Continue must still restore
            // map 1 from the save.
            W.Run(() => Assert.Equal(0, GameEngine.Instance.MapIndex));
            W.Click(250, 400);

            W.Run(() =>
            {
                // The restored game matches the snapshot exactly and waits paused. The tower at
                // (2,13) blocks its cell again, and the cell of the tower placed after the
                // snapshot, (6,3), is open.
                Assert.Equal(saved, state());
                Assert.Equal(GameState.Playing, GameEngine.Instance.GameState);
                Assert.True(GameEngine.Instance.IsPauseGame);
                Assert.Equal(PathInfo.eBlock, GameMap.Instance.MapData[2, 13]);
                Assert.Equal(PathInfo.eNone, GameMap.Instance.MapData[6, 3]);
            });
        }

        // ---- Rules ----

        static List<PathNode> Search(PathInfo[,] grid, int sx, int sy, int tx, int ty)
        {
            // The search is reset with start, target and grid; a failed search must leave node
            // null.
            PathManager.Instance.ResetPathFindData(new SearchNode { myXPos = sx, myYPos = sy },
                new SearchNode { myXPos = tx, myYPos = ty }, grid);
            SearchNode node = null;
            if (!PathManager.Instance.SearchPath(ref node))
            {
                Assert.Null(node);
                return null;
            }
            List<PathNode> route = new List<PathNode>();
            // MakePath fills the route from the node that was found.
            PathManager.Instance.MakePath(route, node);
            for (int i = 1; i < route.Count; i++)
            {
                // Consecutive cells differ by exactly one step, either across or down, never
                // diagonally.
                Assert.Equal(1, Math.Abs(route[i].myXPos - route[i - 1].myXPos) + Math.Abs(route[i].myYPos - route[i - 1].myYPos));
                // Cells after the first must be open; the start is exempt, which allows an enemy
                // to stand on a cell that has just been closed.
                Assert.Equal(PathInfo.eNone, grid[route[i].myXPos, route[i].myYPos]);
            }
            return route;
        }

        [Fact]
        public void PathSearchFindsTheShortestOpenRouteOrNone()
        {
            W.Run(() =>
            {
                // A fresh grid holds the default value in every cell, and the straight 15-cell
                // column shows that those cells count as open.
                PathInfo[,] grid = new PathInfo[9, 15];
                List<PathNode> route = Search(grid, 4, 14, 4, 0);
                Assert.Equal(Enumerable.Range(0, 15).Select(i => "4," + (14 - i)), Cells(route));

                // Blocking (4,7) forces a sidestep of one column out and back, which gives 17
                // cells; (4,8) stays on the route.
                grid[4, 7] = PathInfo.eBlock;
                route = Search(grid, 4, 14, 4, 0);
                Assert.Equal(17, route.Count);
                Assert.False(PathManager.Instance.IsGridOnPath(4, 7, route));
                Assert.True(PathManager.Instance.IsGridOnPath(4, 8, route));

                // An enemy may stand on a cell that has just been closed.
                grid[4, 14] = PathInfo.eTestBlock;
                // A start cell marked eTestBlock still yields the same 17-cell route.
                Assert.Equal(17, Search(grid, 4, 14, 4, 0).Count);

                for (int x = 0; x < 9; x++)
                {
                    // Row 3 alternates between eBlock and eTestBlock, so both kinds of mark close
                    // the whole row and no route remains.
                    grid[x, 3] = x % 2 == 0 ? PathInfo.eBlock : PathInfo.eTestBlock;
                }
                Assert.Null(Search(grid, 4, 14, 4, 0));
            });
        }

        [Fact]
        public void PlacementIsRefusedOnBlockedCellsAndWhereItWouldTrapAWalkingEnemy()
        {
            W.StartGame(0, 0);
            Enemy first = WaitFor(e => true, 6);
            // The enemy stands at (4,9). Towers at (3,9), (5,9) and (4,10) then close three sides
            // of it, leaving (4,8) as its only way out.
            Until(() => first.LastGrid == new CGPoint(4, 9), 10, "the enemy at (4,9)");
            W.Run(() =>
            {
                Place(TowerType.MiniGun, 3, 6); // a rock of the map
                Assert.Null(TowerAt(3, 6));
                Place(TowerType.MiniGun, 3, 9);
                Place(TowerType.MiniGun, 5, 9);
                Place(TowerType.MiniGun, 4, 10);
                // A second drop on a cell that already holds a tower is refused, so there are
                // three towers and 80 - 30 money.
                Place(TowerType.MiniGun, 4, 10); // taken
                Assert.Equal(3, GameMap.Instance.TowerList.Count);
                Assert.Equal(80 - 30, GameEngine.Instance.PlayerMoney);

                // The main route still goes round, but the enemy between the towers would be shut in.
                Place(TowerType.MiniGun, 4, 8);
                Assert.Null(TowerAt(4, 8));
                Assert.Equal(80 - 30, GameEngine.Instance.PlayerMoney);
                // A refused placement must put the cell back to eNone, not leave it marked in a
                // way that closes it to every route.
                Assert.True(GameMap.Instance.MapData[4, 8] == PathInfo.eNone,
                    "the refused cell is left " + GameMap.Instance.MapData[4, 8] + ", closed to every route");
            });
        }

        [Fact]
        public void WavesSpawnGroupByGroupAtTheirDelaysAndTheNextWaveWaitsForAnEmptyField()
        {
            W.StartGame(0, 0);
            W.Run(() => GameEngine.Instance.WaveIndex = 7); // four helicopters 2 s apart, then ten random soldiers 0.8 s apart
            float t = 0;
            List<Enemy> seen = new List<Enemy>();
            List<float> times = new List<float>();
            // watch records when each enemy first appears. t advances 0.05 per call, the same as
            // Until's default step, so it tracks game time.
            Func<bool> watch = () =>
            {
                foreach (Enemy e in GameMap.Instance.EnemyList.Where(e => !seen.Contains(e)).ToList())
                {
                    seen.Add(e);
                    times.Add(t);
                }
                t += 0.05f;
                return false;
            };
            Until(() => { watch(); return seen.Count == 14; }, 30, "the wave");
            W.Run(() =>
            {
                Assert.Equal(8, GameEngine.Instance.WaveIndex);
                Assert.Equal(1, MessageRender.Instance.WaveIndex);
            });
            // The first enemy comes 8 to 8.2 seconds in: the 5 of the start countdown plus 3 of
            // the group's delay, with one tick of slack.
            Assert.InRange(times[0], 5 + 3, 5 + 3 + 0.2f);
            // Three gaps of 2 seconds between helicopters, 1 second before the soldier group, then
            // nine gaps of 0.8 seconds.
            float[] gaps = { 2, 2, 2, 1, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f, 0.8f };
            for (int i = 0; i < gaps.Length; i++)
            {
                // The tolerance of -0.01 to +0.11 allows for gaps rounded to the 0.05-second tick.
                Assert.InRange(times[i + 1] - times[i], gaps[i] - 0.01f, gaps[i] + 0.11f);
            }
            Assert.All(seen.Take(4), e => Assert.IsType<AirCraft>(e));
            Assert.All(seen.Skip(4), e => Assert.IsType<Soldier>(e)); // never the group's End kind, the truck

            // Nothing new comes while the fading soldiers are still on the field; the next wave's
            // first group then waits its own delay.
            W.Run(() => KillAllMoving());
            // The field counts as empty only after the fading soldiers are gone. No new enemy may
            // appear in the meantime, so the count stays at 14.
            Until(() => { watch(); return GameMap.Instance.EnemyList.Count == 0; }, 5, "the field to clear");
            Assert.Equal(14, seen.Count);
            float clear = t;
            Until(() => { watch(); return seen.Count == 15; }, 5, "the next wave");
            // The next wave's first enemy arrives 3 to 3.2 seconds after the field has cleared.
            Assert.InRange(times[14] - clear, 3, 3.2f);
        }

        [Fact]
        public void TopTenKeepsTheBestTenInOrderAndReadsBackFromItsFile()
        {
            // The score file's bytes and the in-memory list are kept, and the finally block puts
            // both back.
            const string file = @"\Application Data\SynoMex\TowerDefense\TopScore.dat";
            byte[] oldFile = File.Exists(file) ? File.ReadAllBytes(file) : null;
            List<ScoreAndName> oldList = null;
            try
            {
                W.Run(() =>
                {
                    GameEngine g = GameEngine.Instance;
                    oldList = g.ScoreList.ToList();
                    g.ScoreList.Clear();
                    g.MapIndex = 1;
                    g.GameLevel = 1;
                    // Nine scores in mixed order; each one qualifies while the list holds fewer
                    // than ten.
                    foreach (int score in new[] { 30, 90, 10, 70, 50, 20, 80, 40, 60 })
                    {
                        g.GameScore = score;
                        Assert.True(g.IsInTopScore());
                        g.AddTopScore("P" + score);
                    }
                    g.GameScore = 5; // fewer than ten: any score makes it
                    Assert.True(g.IsInTopScore());
                    // The lowest score goes in last, at index 9, which fills the list.
                    Assert.Equal(9, g.AddTopScore("P5"));
                    // With ten entries, a score equal to the last one does not qualify, while 6
                    // does.
                    Assert.False(g.IsInTopScore()); // ten now, and no better than the last
                    g.GameScore = 6;
                    Assert.True(g.IsInTopScore());
                    g.GameScore = 55;
                    // Score 55 goes in at index 4, and the list keeps ten entries, so 5 drops off
                    // the end.
                    Assert.Equal(4, g.AddTopScore("P55"));
                    int[] expected = { 90, 80, 70, 60, 55, 50, 40, 30, 20, 10 };
                    Assert.Equal(expected, g.ScoreList.Select(s => s.nScore));
                    // Each entry stores the name, the map's name for MapIndex 1, and the level.
                    Assert.Equal("P55/Valley/1", g.ScoreList[4].sName + "/" + g.ScoreList[4].sMap + "/" + g.ScoreList[4].nLevel);

                    string table = string.Join(";", g.ScoreList.Select(s => s.sName + "/" + s.sMap + "/" + s.nScore + "/" + s.nLevel));
                    // Save, clear and load must round-trip every field of every entry.
                    g.SaveTopScore();
                    g.ScoreList.Clear();
                    g.LoadTopScore();
                    Assert.Equal(table, string.Join(";", g.ScoreList.Select(s => s.sName + "/" + s.sMap + "/" + s.nScore + "/" + s.nLevel)));
                });
            }
            finally
            {
                // The old file is written back, or the file is deleted if there was none before.
                if (oldFile != null) File.WriteAllBytes(file, oldFile); else File.Delete(file);
                W.Run(() =>
                {
                    GameEngine.Instance.ScoreList.Clear();
                    GameEngine.Instance.ScoreList.AddRange(oldList ?? new List<ScoreAndName>());
                });
            }
        }

        [Fact]
        public void TowersAimAtTheNearestLivingEnemyAndFlameBurnsOnlyWhereItFaces()
        {
            W.StartGame(0, 0);
            // The test waits until three soldiers are on the field and keeps them in list order.
            Until(() => GameMap.Instance.EnemyList.Count == 3, 10, "three soldiers");
            Enemy[] s = W.Run(() => GameMap.Instance.EnemyList.ToArray());
            W.Run(() =>
            {
                // Seen from (5,13) the second soldier is nearest but dying, then the third; the
                // first is in range but behind the flame once it faces the third.
                Kill(s[1]);
                // The flame tower goes down after the kill, so its first choice of target sees the
                // second soldier already dying.
                Place(TowerType.Fire, 5, 13);
            });
            // The first soldier's full life, to compare with after the flame has fired.
            float full = s[0].Life;
            // Before the third soldier walks past the corpse.
            Until(() => s[0].Life < full || s[2].Life < full, 1, "a burn");
            Assert.Equal(full, s[0].Life);
            Assert.True(s[2].Life < full);
        }

        [Fact]
        public void AnEndlessGameContinuedInAFreshProgramKeepsItsEnemyStrength()
        {
            W.StartGame(0, 2);
            W.Run(() => GameEngine.Instance.WaveIndex = 1);
            // The test waits until wave 1 is running, after the countdown.
            Until(() => GameEngine.Instance.WaveIndex == 1 && MessageRender.Instance.RenderState == eRenderState.eGameRunning, 6, "the first wave");
            W.Run(() =>
            {
                // The modifier is 1 before saving. Zeroing it after the save means the resumed
                // game can only get its strength back from the save.
                float modifier = GameEngine.Instance.EnemyModifier;
                GameEngine.Instance.SaveGame();
                GameEngine.Instance.EnemyModifier = 0; // as in a program started afresh
                GameEngine.Instance.ResumeGame();
                // The resumed game waits paused, so it is unpaused to let the next enemy spawn.
                GameEngine.Instance.IsPauseGame = false;
                Assert.Equal(1f, modifier);
            });
            Enemy e = WaitFor(x => true, 5);
            W.Run(() =>
            {
                WaveEnemy group = GameSetting.Instance.WaveList[1].Enemies[0];
                // The life equals HealthModifier times base life, which shows the modifier came
                // back as 1, not 0.
                Assert.Equal(group.HealthModifier * GameSetting.Instance.GetEnemyData(Kind(e, group)).Life, e.Life, 2);
            });
        }

        [Fact]
        public void QuittingANewGameBeforeItsFirstWaveIsOverSavesNoEarlierGame()
        {
            W.StartGame(0, 0);
            W.Run(() => GameEngine.Instance.WaveIndex = 1); // a wave boundary, snapshotted, as the countdown ends
            Until(() => MessageRender.Instance.RenderState == eRenderState.eGameRunning, 6, "the countdown");
            W.Run(() => GameEngine.Instance.BaseLife = 0); // that game is lost, and its save deleted
            Leave();

            // A different game is started and quit through the side bar and its confirmation; no
            // save file may exist afterwards.
            W.StartGame(1, 0);
            W.Click(33, 133);
            W.Click(160, 623);
            Assert.Equal(GameState.Init, W.Run(() => GameEngine.Instance.GameState));
            Assert.False(File.Exists(GameEngine.GameSaveFile), "quitting the new game saved the lost one");
        }
    }
}

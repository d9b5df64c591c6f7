/*
 * Drives the shop, inventory, explosives, scanner, boxes and map through the same entry points a
 * player uses: dialog buttons clicked at their on-screen centre with Play.Click, game keys sent to
 * World.KeyDown, and taps through World's mouse handlers. Each test starts from Play.NewMine with
 * a fixed seed, then rewrites cells with Play.Dirt and Play.Cell so the blast areas, paths and map
 * pixels it checks are known. Private dialogs and buttons are reached by field name through
 * reflection, so renaming those fields breaks these tests. Shared Texter state that a test changes
 * is put back in a finally block.
 */
using System;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Xunit;
using static RoboMiner2.Tests.Play;

namespace RoboMiner2.Tests
{
    /// <summary>Shop, inventory, dynamite, scanner, boxes and the map, through the GUI and keys.</summary>
    [Collection("game")]
    public class ItemTests
    {
        /// <summary>
        /// Taking the fixture only makes xunit start the shared game before these tests run; the
        /// tests then reach it through World.Current.
        /// </summary>
        public ItemTests(GameFixture fixture) { }
        const int SPENT = Robo.Statistics.STAT_SPENT;

        static RoboGUI Gui => World.Current.gui;

        static DialogShop OpenShop()
        {
            // ShowShop is private, so it is invoked by reflection with one null argument;
            // resetting ContentOffset puts the shop on its first page whatever page was left open
            // before.
            typeof(RoboGUI).GetMethod("ShowShop", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Gui, new object[1]);
            var shop = Field<DialogShop>(Gui, "dlg_shop");
            shop.ContentOffset = 0;
            return shop;
        }

        [Fact]
        public void ShopSellsEachUpgradeAndItemAtItsPrice()
        {
            var r = Play.NewMine(21).robo;
            r.stat_money = 100000;
            var shop = OpenShop();
            // Eight pages in order: the first five are upgrades priced from upgrade_costs, the
            // last three items priced from item_costs starting at index 1, e.g. page 5 uses
            // item_costs[1] and page 7 item_costs[3].
            for (int page = 0; page < 8; page++)
            {
                // Energy and supplies are emptied before each buy, so the refill check after an
                // upgrade can only pass if the purchase itself refilled them.
                r.stat_energy = 1;
                r.stat_ladders = r.stat_pillars = r.stat_parachutes = 0;
                int price = page < 5 ? r.upgrade_costs[page] : Robo.item_costs[page - 4];
                int money = r.stat_money, spent = r.stats.alltime[SPENT];
                Click(shop, "but_buy");
                // The price must leave the money and be added to both the all-time and the current
                // spent statistic.
                Assert.Equal((money - price, spent + price, spent + price), (r.stat_money, r.stats.alltime[SPENT], r.stats.current[SPENT]));
                if (page < 5)   // a new level fills the robot up to its new maximum
                    Assert.Equal((r.cfg_energymax, r.cfg_maxladders, r.cfg_maxpilars, r.cfg_parachutes), (r.stat_energy, r.stat_ladders, r.stat_pillars, r.stat_parachutes));
                Click(shop, "but_right");
            }
            // After eight right clicks the offset is back at 0, so the page list wraps after the
            // last page.
            Assert.Equal(0, shop.ContentOffset);
            Assert.Equal((1, 1, 1, 1, 1), (r.LevelBattery, r.LevelStorage, r.LevelSensor, r.LevelDrill, r.LevelParachute));
            // Index 0 stays 0 because no page sells item 0; pages 5 to 7 bought one each of items
            // 1 to 3.
            Assert.Equal(new[] { 0, 1, 1, 1 }, r.inventory);
            Assert.Equal((300f, 15, 2.5f, 1.75f, 1), (r.cfg_energymax, r.cfg_maxstorage, r.cfg_lamprange, r.cfg_drilspeed, r.cfg_parachutes));
        }

        [Fact]
        public void ShopRefusesWhatTheMoneyDoesNotCover()
        {
            var w = Play.NewMine(21);
            var shop = OpenShop();
            Click(shop, "but_left");        // wraps to the last page, the scanner
            // One below the scanner's price; the 499 expected below shows that price is 500.
            w.robo.stat_money = Robo.item_costs[Robo.ITEM_SCANNER] - 1;
            Click(shop, "but_buy");
            Assert.Equal(Texter.Current.txt[Texter.TX_TOOEXPENSIVE], w.speech.Text);
            // The refused buy keeps the money, gives no scanner and adds nothing to the spent
            // statistic.
            Assert.Equal((499, 0, 0), (w.robo.stat_money, w.robo.inventory[Robo.ITEM_SCANNER], w.robo.stats.alltime[SPENT]));

            // With exactly the price the buy goes through and leaves 0.
            w.robo.stat_money++;
            Click(shop, "but_buy");
            Assert.Equal((0, 1), (w.robo.stat_money, w.robo.inventory[Robo.ITEM_SCANNER]));
        }

        [Fact]
        public void InventoryUsesTheItemOnItsPage()
        {
            var w = Play.NewMine(22);
            var inv = Field<DialogInventory>(Gui, "dlg_inventory");
            // Copies the owned counts into the inventory, opens it with the Inventory key, steps
            // right page times and presses use; every use must close the dialog.
            void Use(int[] owned, int page)
            {
                Array.Copy(owned, w.robo.inventory, 4);
                w.KeyDown(GameKey.Inventory);
                inv.ContentOffset = 0;
                for (int a = 0; a < page; a++)
                    Click(inv, "but_right");
                Click(inv, "but_use");
                Assert.False(Gui.HasModal);
            }
            // Page 1 with items 1 to 3 owned uses item 2, a size-2 dynamite, so pages list only
            // owned items and item 1 is on page 0.
            Use(new[] { 0, 1, 1, 1 }, 1);
            Assert.Equal(new[] { 0, 1, 0, 1 }, w.robo.inventory);
            Assert.Equal(2, w.dynamites.Single().size);
            // With item 2 gone, page 1 now holds item 3, the scanner, which is placed at the
            // robot.
            Use(new[] { 0, 1, 0, 1 }, 1);
            Assert.Equal(new[] { 0, 1, 0, 0 }, w.robo.inventory);
            Assert.True(w.scanners.Single().PositionWorld.SameAs(w.robo.PositionWorld));
            Use(new[] { 0, 1, 0, 0 }, 0);
            Assert.Equal(1, w.dynamites.Last().size);
            Assert.All(w.dynamites, d => Assert.True(d.PositionWorld.SameAs(w.robo.PositionWorld)));

            w.KeyDown(GameKey.Inventory);   // nothing owned: no use button
            Gui.Update(0);
            Assert.False(Field<Button>(inv, "but_use").Visible);
            Gui.CloseAllModal();
        }

        /// <summary>Dirt all round, the robot in a pocket at (0,-4) has just placed the item there.</summary>
        static World Pocket(int item)
        {
            // The dirt from x -6 to 6 and y 0 to -10 covers every cell the 3x3 and 5x5 blasts
            // around (0,-4) can reach, plus the robot's escape row.
            var w = Play.NewMine(23);
            Play.Dirt(-6, 0, 6, -10);
            Play.Cell(0, -4, BlockType.Air);
            w.robo.SetGlobalPosition(0, -4, true);
            w.robo.inventory[item] = 1;
            // PlaceDynamite takes the item id, so ITEM_DYN1 and ITEM_DYN2 give the two blast sizes
            // tested below.
            w.robo.PlaceDynamite(item);
            return w;
        }

        static bool Air(int x, int y) => World.Current.GetBlock(x, y).BlockType == (byte)BlockType.Air;

        [Fact]
        public void DynamitePulsesThenBlowsThreeByThreeAndKillsTheRobotInside()
        {
            var w = Pocket(Robo.ITEM_DYN1);
            // A rock needs both its cell marked Entity and the object added to world.rocks.
            Play.Cell(0, -2, BlockType.Entity);
            var rock = new Rock(0, -2);
            w.rocks.Add(rock);
            // At 50 frames the charge pulses but nothing has blown; by 65 frames it has exploded,
            // so the fuse ends between these.
            Play.Frames(50);
            Assert.NotEqual(0, w.dynamites.Single().pulsing.val);
            Assert.False(Air(0, -3) || w.robo.IsDead);

            Play.Frames(15);
            Assert.Empty(w.dynamites);
            // In the 5x5 window around (0,-4), only the 3x3 centred on it may be air; the ring
            // outside stays dirt.
            for (int x = -2; x <= 2; x++)
                for (int y = -2; y >= -6; y--)
                    Assert.Equal(Math.Abs(x) <= 1 && Math.Abs(y + 4) <= 1, Air(x, y));
            Assert.True(w.robo.IsDead);
            Assert.Equal(1, w.robo.stats.current[Robo.Statistics.STAT_EXPLODED]);
            // The rock at (0,-2) sits just above the 3x3, which spans y -3 to -5, so it loses
            // support, rumbles and then falls below row -2.
            Assert.True(rock.IsRumbling && !rock.Static);
            Play.Frames(120);
            Assert.True(rock.PositionWorld.GlobalY < -2);
        }

        [Fact]
        public void BigDynamiteBlowsFiveByFiveAndSparesTheRobotOutside()
        {
            var w = Pocket(Robo.ITEM_DYN2);
            // The opened row to x = 3 lets the robot walk out of the 5x5 area before the blast.
            for (int x = 1; x <= 3; x++)
                Play.Cell(x, -4, BlockType.Air);
            Play.Cell(-1, -3, BlockType.Entity);
            w.rocks.Add(new Rock(-1, -3));
            Play.Cell(-2, -2, BlockType.Pillar);
            w.pillars.Add(new Pillar(-2, -2));
            w.AddScanner(new WorldPosition(2, -4));
            // Three Right keys move it to (3,-4), one column past the blast edge at x = 2.
            for (int a = 0; a < 3; a++)
                w.KeyDown(GameKey.Right);
            Assert.Equal(3, w.robo.PositionWorld.GlobalX);

            Play.Frames(65);
            for (int x = -3; x <= 3; x++)
                for (int y = -1; y >= -7; y--)
                    Assert.Equal(Math.Abs(x) <= 2 && Math.Abs(y + 4) <= 2 || (x, y) == (3, -4), Air(x, y));
            Assert.False(w.robo.IsDead);
            Assert.DoesNotContain(w.rocks, k => k.PositionWorld.SameAs(new WorldPosition(-1, -3)));
            Assert.Empty(w.pillars);
            Assert.Empty(w.scanners);
        }

        [Fact]
        public void ScannerNeedlePointsAtTheDiamond()
        {
            var w = Play.NewMine(24);
            w.robo.inventory[Robo.ITEM_SCANNER] = 1;
            w.robo.PlaceScanner();
            var s = w.scanners.Single();
            void PointsAtDiamond()
            {
                Play.Frames(90);    // the swing after placing and the diamond's easing settle
                var tip = new Vector2((float)Math.Sin(s.angle), -(float)Math.Cos(s.angle)); // the needle as drawn
                var dir = Vector2.Normalize(new Vector2(w.DiamondPosSmooth.X - s.Position.X, w.DiamondPosSmooth.Y - s.Position.Y));
                Assert.True(Vector2.Distance(tip, dir) < 0.01f, $"needle {tip} diamond {dir}");
            }
            PointsAtDiamond();
            // Mirrors the diamond's x across the scanner, shifts it 3 cells and sets depth -5, so
            // the needle must settle on a new direction.
            w.world_diamond = new WorldPosition(2 * s.PositionWorld.GlobalX - w.world_diamond.GlobalX + 3, -5);
            PointsAtDiamond();
        }

        [Fact]
        public void DrilledBoxGivesOneRewardAndSaysIt()
        {
            var t = Texter.Current;
            var weighted = t.weighted_box_content;
            try
            {
                // Each row gives box kind, amount in the spoken text, money afterwards, inventory
                // as text and scanner count; the map row shows the starting money is 1000, so the
                // money box adds 100.
                foreach (var (kind, amount, money, inventory, scanners) in new[]
                {
                    (Texter.BOX_MONEY, "100", 1100, "0 0 0 0", 0),
                    (Texter.BOX_MAP, "0", 1000, "0 0 0 0", 0),
                    (Texter.BOX_SCANNER, "0", 1000, "0 0 0 0", 1),
                    (Texter.BOX_DYNA1, "2", 1000, "0 2 0 0", 0),
                })
                {
                    var w = Play.NewMine(25);
                    Play.Dirt(-2, 0, 2, -3);
                    Play.Cell(0, 0, BlockType.Box);
                    // A one-entry weighted table forces the box to hold this kind; the finally
                    // block restores it since Texter.Current is shared by all tests.
                    t.weighted_box_content = new[] { (byte)kind };
                    w.KeyDown(GameKey.Down);
                    Play.Frames(90);
                    Assert.True(Air(0, 0));
                    Assert.Equal(t.Resolve(t.txt_boxes[kind], amount), w.speech.Text);
                    Assert.Equal((money, inventory, scanners), (w.robo.stat_money, string.Join(" ", w.robo.inventory), w.scanners.Count));
                    // Only the map box reveals (8,-8), and (9,-8) stays hidden for every kind.
                    Assert.Equal(kind == Texter.BOX_MAP, w.GetBlock(8, -8).Revealed);
                    Assert.False(w.GetBlock(9, -8).Revealed);
                }
            }
            finally
            {
                t.weighted_box_content = weighted;
            }
        }

        [Fact]
        public void MapTextureShowsRevealedKindsAndTheRobot()
        {
            var w = Play.NewMine(26);
            Color[] px = null;
            // One pixel per cell: row -y from the top, column x - MINE_LEFT, e.g. cell (10,-10) is
            // at index 10 * Width + 10 - MINE_LEFT.
            Color At(int x, int y) => px[-y * Gui.tex_map.Width + x - World.MINE_LEFT];
            void Frame()
            {
                Play.Frames(1);
                // Read after a frame so the map texture has been redrawn from the current cells.
                px = new Color[Gui.tex_map.Width * Gui.tex_map.Height];
                Gui.tex_map.GetData(px);
            }
            Play.Cell(10, -10, BlockType.Box);
            Play.Cell(11, -10, BlockType.Dirt);
            // Both cells hidden must share one colour, so an unrevealed cell does not show its
            // kind.
            w.SetRevealed(10, -10, false);
            w.SetRevealed(11, -10, false);
            Frame();
            Assert.Equal(World.MINE_WIDTH, Gui.tex_map.Width);
            var dark = At(10, -10);
            Assert.Equal(dark, At(11, -10));

            w.SetRevealed(10, -10, true);
            w.SetRevealed(11, -10, true);
            Frame();
            // Once revealed, box and dirt each get their own colour, both different from the
            // hidden one.
            Assert.Equal(3, new[] { dark, At(10, -10), At(11, -10) }.Distinct().Count());

            var ground = At(1, 0);
            var robo = At(0, 0);
            Assert.NotEqual(ground, robo);
            w.KeyDown(GameKey.Right);
            Frame();
            // After one step right the robot's colour moves from (0,0) to (1,0) and (0,0) shows
            // the ground colour.
            Assert.Equal((ground, robo), (At(0, 0), At(1, 0)));
        }

        [Fact]
        public void FullMapClosesOnATapOrKeyAndNotOpensOverADialog()
        {
            var w = Play.NewMine(27);
            // The map button on the main GUI opens the full map; the following Right key only
            // closes it.
            Click(Gui, "but_map");
            Assert.True(w.map_visible);
            w.KeyDown(GameKey.Right);
            Assert.False(w.map_visible);

            w.ToogleMap();
            int x = (int)(Gui.Width * RoboGUI.Scale / 4), y = (int)(Gui.Height * RoboGUI.Scale / 2);
            w.MouseLeftDown(x, y);
            w.MouseLeftUp(x, y);
            Assert.False(w.map_visible);
            Assert.Equal((0, 0), (w.robo.PositionWorld.GlobalX, w.robo.autorun_x));   // closing took the key and the tap

            w.KeyDown(GameKey.Inventory);
            // With the inventory dialog open, toggling the map leaves it closed.
            w.ToogleMap();
            Assert.False(w.map_visible);
            Gui.CloseAllModal();
        }
    }
}

/*
 * Checks that saving and loading bring back the whole game, that damaged files are refused with
 * the game left unchanged, that a game start loads the last save, and that saves can be deleted
 * from the load dialog and failed saves are reported. Each test drives the GUI by clicking named
 * buttons, then compares Snapshot line lists taken before and after. The constructor records the
 * settings file and setting_lastsave so that Dispose can put them back, even after a failing test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reflection;
using Xunit;
using static RoboMiner2.Tests.Play;

namespace RoboMiner2.Tests
{
    /// <summary>
    /// Saves go through the menu's save question (code 9), loads through DialogLoad (code 7).
    /// The isolated store belongs to the entry assembly (the test host), for the game's calls and
    /// these alike. Each test puts the settings file back and removes its saves.
    /// </summary>
    [Collection("game")]
    public class SaveTests : IDisposable
    {
        /// <summary>
        /// Every file these tests create starts with this text, so Dispose can delete them all with
        /// one wildcard pattern.
        /// </summary>
        const string Prefix = "SaveTests";
        readonly GameFixture fixture;
        readonly byte[] settings;
        readonly string lastsave;

        public SaveTests(GameFixture fixture)
        {
            this.fixture = fixture;
            // Null records that no settings file existed, so Dispose deletes the file instead of
            // rewriting it.
            settings = Exists("settings.txt") ? Read("settings.txt") : null;
            lastsave = World.Current.setting_lastsave;
        }

        public void Dispose()
        {
            using (var store = Store())
            {
                // The pattern also catches the damaged files the tests write directly with Write.
                foreach (var f in store.GetFileNames(Prefix + "*"))
                    store.DeleteFile(f);
                if (settings == null)
                    store.DeleteFile("settings.txt");
            }
            // Written after the using block, because Write opens its own store.
            if (settings != null)
                Write("settings.txt", settings);
            World.Current.setting_lastsave = lastsave;
            // Clears a LoadError state or an open dialog left by a failed assertion, because the
            // tests in the "game" collection share one game.
            World.Current.state = World.GameState.None;
            World.Current.gui.CloseAllModal();
        }

        static bool Exists(string f) { using (var s = Store()) return s.FileExists(f); }
        static byte[] Read(string f)
        {
            // The whole file is read into memory so tests can cut it or extend it into damaged
            // copies.
            using (var s = Store()) using (var fs = s.OpenFile(f, FileMode.Open)) using (var m = new MemoryStream()) { fs.CopyTo(m); return m.ToArray(); }
        }
        static void Write(string f, byte[] data)
        {
            // FileMode.Create truncates an existing file, so the bytes given replace the whole
            // content.
            using (var s = Store()) using (var fs = s.OpenFile(f, FileMode.Create)) fs.Write(data, 0, data.Length);
        }

        static RoboGUI Gui => World.Current.gui;
        /// <summary>
        /// The GUI's private dialog fields are read through the Field helper.
        /// </summary>
        static MessageBox Msg => Field<MessageBox>(Gui, "msg_confirm");
        static DialogLoad LoadDialog => Field<DialogLoad>(Gui, "dlg_load");

        /// <summary>Opens the load dialog and flips its pages until the file shows.</summary>
        static DialogLoad ShowInLoadDialog(string file)
        {
            Gui.Load(null);
            var dlg = LoadDialog;
            // The loop stops when the entry at ContentOffset is the file, or after Count clicks,
            // so a missing file cannot loop forever and fails the assert below instead.
            for (int a = 0; a < dlg.savegame_filenames.Count && dlg.savegame_filenames[dlg.ContentOffset] != file; a++)
                Click(dlg, "but_right");
            Assert.Equal(file, dlg.savegame_filenames[dlg.ContentOffset]);
            return dlg;
        }

        static void LoadThroughDialog(string file)
        {
            Click(ShowInLoadDialog(file), "but_load");
            // Loading asks for confirmation, so OK must be clicked before anything is loaded.
            Click(Msg, "but_ok");
        }

        static void SaveThroughMenu(string file)
        {
            // The menu save writes to the name in setting_lastsave, so setting it picks the file.
            World.Current.setting_lastsave = file;
            Gui.Save(null);
            Click(Msg, "but_ok");
            // A save that fails shows a second message box, so no modal left means the save
            // succeeded.
            Assert.False(Gui.HasModal);
        }

        /// <summary>The game as lines: world, robot, counters, entities and every cell.</summary>
        static List<string> Snapshot()
        {
            var w = World.Current;
            var r = w.robo;
            var s = new List<string>
            {
                $"seed {w.world_seed} level {w.world_level} diamond {w.world_diamond.GlobalX},{w.world_diamond.GlobalY}",
                $"robo {r.PositionWorld.GlobalX},{r.PositionWorld.GlobalY} money {r.stat_money} energy {r.stat_energy} ladders {r.stat_ladders} pillars {r.stat_pillars} parachutes {r.stat_parachutes} dead {r.IsDead}",
                $"levels {r.LevelBattery} {r.LevelStorage} {r.LevelSensor} {r.LevelDrill} {r.LevelParachute}",
                $"inventory {string.Join(" ", r.inventory)} ores {string.Join(" ", r.ores)} / {r.ores_amount}",
                $"stats {string.Join(" ", r.stats.current)} / {string.Join(" ", r.stats.alltime)}",
            };
            s.AddRange(w.rocks.Select(k => $"rock {k.PositionWorld.GlobalX},{k.PositionWorld.GlobalY} {k.falling}"));
            s.AddRange(w.pillars.Select(p => $"pillar {p.PositionWorld.GlobalX},{p.PositionWorld.GlobalY} ladder {p.has_ladder}"));
            s.AddRange(w.scanners.Select(p => $"scanner {p.PositionWorld.GlobalX},{p.PositionWorld.GlobalY}"));
            s.AddRange(w.dynamites.Select(d => $"dynamite {d.PositionWorld.GlobalX},{d.PositionWorld.GlobalY} size {d.size} {d.countdown}"));
            // Rows from the surface at y 0 down to y -60, which is 61 rows, each over the full
            // mine width. Cells are encoded as type/ore/health/revealed, so a changed cell changes
            // the list.
            for (int y = 0; y >= -60; y--)
                s.Add(string.Join(" ", Enumerable.Range(World.MINE_LEFT, World.MINE_WIDTH).Select(x => w.GetBlock(x, y))
                    .Select(c => $"{c.BlockType}/{c.OreType}/{c.health}/{(c.Revealed ? 1 : 0)}")));
            return s;
        }

        [Fact]
        public void MenuSaveAndLoadDialogRestoreTheGame()
        {
            var w = Play.NewMine(5);
            Play.Dirt(-2, 0, 2, -3);
            Play.Cell(0, 0, BlockType.Dirt, 1);
            w.KeyDown(GameKey.Down);        // drill the ore, drop into the hole
            Play.Frames(90);
            w.KeyDown(GameKey.Up);          // climb out on a ladder: the ore is cashed in
            Assert.Equal(1010, w.robo.stat_money);
            w.KeyDown(GameKey.Down);
            w.KeyDown(GameKey.Space);       // a pillar in the ladder
            Assert.True(w.FindPillar(new WorldPosition(0, 0)).has_ladder);
            w.robo.LevelDrill = 2;
            w.robo.LevelParachute = 1;
            // The scanner and dynamite are put straight into the inventory so the Place calls have
            // stock.
            w.robo.inventory[Robo.ITEM_SCANNER] = 1;
            w.robo.PlaceScanner();
            w.robo.inventory[Robo.ITEM_DYN2] = 2;
            w.robo.PlaceDynamite(Robo.ITEM_DYN2);
            var saved = Snapshot();

            SaveThroughMenu(Prefix + " trip.sav");
            // A different seed, so the NotEqual check proves that the load below really changes
            // the world.
            Play.NewMine(6);
            Assert.NotEqual(saved, Snapshot());

            LoadThroughDialog(Prefix + " trip.sav");
            Assert.False(Gui.HasModal);
            Assert.Equal(saved, Snapshot());
            // A successful load also makes the loaded file the last save.
            Assert.Equal(Prefix + " trip.sav", w.setting_lastsave);
        }

        [Fact]
        public void RockShakingWhenSavedFallsAfterLoad()
        {
            var w = Play.NewMine(13);
            Play.Dirt(-2, 0, 2, -5);
            // The Entity cell marks the rock's cell, and the air below it gives the rock room to
            // fall, with dirt at -5 underneath.
            Play.Cell(0, -3, BlockType.Entity);
            w.rocks.Add(new Rock(0, -3));
            w.SetBlockType(0, -4, (byte)BlockType.Air);
            Play.Frames(30);
            // The save is taken while the rock is still at -3, before it has fallen.
            Assert.True(w.Save(Prefix + " rock.sav"));
            Play.NewMine(14);
            Assert.True(w.Load(Prefix + " rock.sav"));
            Play.Frames(60);
            // Only the rock in column 0 above -6 is taken, and Single requires exactly one. It
            // must now rest one cell lower, at -4.
            Assert.True(w.rocks.Single(k => k.PositionWorld.GlobalX == 0 && k.PositionWorld.GlobalY > -6).PositionWorld.SameAs(new WorldPosition(0, -4)));
        }

        [Fact]
        public void DamagedSaveIsRefusedAndTheGameGoesOn()
        {
            var w = Play.NewMine(8);
            Assert.True(w.Save(Prefix + " good.sav"));
            var good = Read(Prefix + " good.sav");
            // Random with a fixed seed gives the same garbage on every run.
            var garbage = new byte[600];
            new Random(1).NextBytes(garbage);
            Write(Prefix + " garbage.sav", garbage);
            Write(Prefix + " half.sav", good.Take(good.Length / 2).ToArray());
            // A valid save with one extra zero byte, so trailing data must also be refused.
            Write(Prefix + " longer.sav", good.Concat(new byte[] { 0 }).ToArray());

            Play.NewMine(7);
            // Unusual money and last-save values, so a partial load would show up in the snapshot
            // or in setting_lastsave.
            w.robo.stat_money = 777;
            w.setting_lastsave = "before";
            var before = Snapshot();
            foreach (var file in new[] { " garbage.sav", " half.sav", " longer.sav" })
            {
                LoadThroughDialog(Prefix + file);
                Assert.Equal(World.GameState.LoadError, w.state);
                Assert.Equal(Texter.Current.txt[Texter.TX_LOADERROR], Msg.Text);
                Assert.Equal(before, Snapshot());
                Assert.Equal("before", w.setting_lastsave);

                // Confirming the error returns the state to None and closes the box.
                Click(Msg, "but_ok");
                Assert.Equal(World.GameState.None, w.state);
                Assert.False(Gui.HasModal);
            }
            // The game still takes input after the refused loads: one step right ends at x 1.
            w.KeyDown(GameKey.Right);
            Assert.Equal(1, w.robo.PositionWorld.GlobalX);
        }

        [Fact]
        public void GameStartLoadsTheLastSaveOrReportsItsDamage()
        {
            var w = Play.NewMine(9);
            // The save name is made from the robot's name, so the Prefix check below confirms the
            // file will be deleted in Dispose.
            w.save_roboname = Prefix;
            w.StartNewGame(false);
            Play.Frames(120);
            Play.Dirt(-1, 0, 1, -2);
            w.KeyDown(GameKey.Down);
            Play.Frames(60);
            string file = w.setting_lastsave;
            Assert.StartsWith(Prefix, file);
            SaveThroughMenu(file);
            var saved = Snapshot();

            // A new start: Game1.Initialize reads the settings, loads, then World.Init runs.
            var initialize = typeof(Game1).GetMethod("Initialize", BindingFlags.Instance | BindingFlags.NonPublic);
            Play.NewMine(10);
            // Cleared so that the check below shows the name was read back from the stored
            // settings.
            w.setting_lastsave = "";
            initialize.Invoke(fixture.Game, null);
            Assert.Equal(file, w.setting_lastsave);
            Assert.Equal(saved, Snapshot());
            Assert.False(Gui.HasModal);

            // Three bytes cannot be a valid save, so the start-up load must fail.
            Write(file, new byte[] { 1, 2, 3 });
            Play.NewMine(10);
            var before = Snapshot();
            initialize.Invoke(fixture.Game, null);
            // The failed start-up load leaves the freshly built mine as it was.
            Assert.Equal(before, Snapshot());
            Assert.Equal(World.GameState.LoadError, w.state);
            Assert.Equal(Texter.Current.txt[Texter.TX_LOADERROR], Msg.Text);
            Click(Msg, "but_ok");
            Assert.Equal(World.GameState.None, w.state);
            Assert.False(Gui.HasModal);
        }

        [Fact]
        public void DeleteInTheLoadDialogAsksThenRemovesTheFile()
        {
            var w = Play.NewMine(11);
            Assert.True(w.Save(Prefix + " a.sav"));
            Assert.True(w.Save(Prefix + " b.sav"));

            var dlg = ShowInLoadDialog(Prefix + " b.sav");
            Click(dlg, "but_delete");
            // Cancel must keep the file. Only OK deletes it.
            Click(Msg, "but_cancel");
            Assert.True(Exists(Prefix + " b.sav"));

            Click(dlg, "but_delete");
            Click(Msg, "but_ok");
            Assert.False(Exists(Prefix + " b.sav"));
            // The dialog's list is refreshed after deleting, and the other save stays in it.
            Assert.DoesNotContain(Prefix + " b.sav", dlg.savegame_filenames);
            Assert.Contains(Prefix + " a.sav", dlg.savegame_filenames);
            Assert.True(Gui.HasModal);      // the list stays open
        }

        [Fact]
        public void FailedSaveShowsTheReason()
        {
            var w = Play.NewMine(12);
            w.last_save_error = "";
            // The folder does not exist, so writing the file fails.
            w.setting_lastsave = Prefix + " no such folder/x.sav";
            Gui.Save(null);
            Click(Msg, "but_ok");
            Assert.NotEqual("", w.last_save_error);
            // The error box shows the stored reason after a fixed heading.
            Assert.Equal("SAVE ERROR:\n" + w.last_save_error, Msg.Text);
            // The error box hides Cancel, so OK is the only way out.
            Assert.False(Field<Button>(Msg, "but_cancel").Visible);
            Click(Msg, "but_ok");
            Assert.False(Gui.HasModal);
        }
    }
}

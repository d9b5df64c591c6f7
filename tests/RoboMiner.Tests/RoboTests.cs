/*
 * Plays the robot through single moves: Key sends a key down and up and runs one frame, Tap clicks
 * in screen or GUI units, and Until runs up to 300 frames waiting for a condition. Shaft rebuilds
 * mine 1 with known dirt around column 0 and opens its top cells, so each test starts from a fresh
 * mine and a robot that has dropped into place. Positions are checked as global cells, with y = 1
 * the surface row the robot walks on, 0 the first mine row and lower y deeper. Expected speech is
 * built through Texter.Resolve so it follows the loaded texts.
 */
using System;
using Microsoft.Xna.Framework;
using Xunit;
using S = RoboMiner2.Robo.Statistics;

namespace RoboMiner2.Tests
{
    [Collection("game")]
    public class RoboTests
    {
        GameFixture fixture;
        /// <summary>
        /// Kept for Screen, which needs the game's graphics device to project world points to
        /// pixels.
        /// </summary>
        public RoboTests(GameFixture fixture) { this.fixture = fixture; }

        static World W => World.Current;
        static Robo R => World.Current.robo;

        /// <summary>
        /// One frame after the release lets the move or action start before the test checks it.
        /// </summary>
        static void Key(GameKey key) { W.KeyDown(key); W.KeyUp(key); Play.Frames(1); }

        /// <summary>A tap in pixels (gui: in GUI units), after a frame so the GUI shows the robot's state.</summary>
        static void Tap(float x, float y, bool gui = false)
        {
            // GUI units are multiplied by RoboGUI.Scale into pixels; screen pixels pass through
            // with s = 1.
            float s = gui ? RoboGUI.Scale : 1;
            Play.Frames(1);
            W.MouseLeftDown((int)(x * s), (int)(y * s));
            W.MouseLeftUp((int)(x * s), (int)(y * s));
        }

        Vector3 Screen(float dx)
        {
            // Half a unit above the robot's drawn position, moved dx world units along x,
            // projected with the camera's current matrices.
            var at = R.PositionLate + World.Up * 0.5f + Vector3.UnitX * dx;
            return fixture.Game.GraphicsDevice.Viewport.Project(at, W.camera.mtx_proj, W.camera.mtx_view, Matrix.Identity);
        }

        static void Until(Func<bool> done)
        {
            // At most 300 frames, five seconds at 1/60 s; the final assert fails the test if the
            // condition never came true.
            for (int i = 0; i < 300 && !done(); i++)
                Play.Frames(1);
            Assert.True(done());
        }

        static void At(int x, int y) { Assert.Equal((x, y), (R.PositionWorld.GlobalX, R.PositionWorld.GlobalY)); }
        static BlockType Type(int x, int y) { return (BlockType)W.GetBlock(x, y).BlockType; }
        static string Said(int id, params string[] p) { return Texter.Current.Resolve(id, p); }

        /// <summary>Known dirt around x = 0; the top cells of column 0 are opened and the robot drops in.</summary>
        static void Shaft(int depth, int frames = 60)
        {
            // Seed 1 and dirt from x -6 to 6 down to y -8, then depth cells of column 0 from y = 0
            // downward set to air; depth 0 opens nothing, and frames = 0 leaves the robot at the
            // top so a test can act during the fall.
            Play.NewMine(1);
            Play.Dirt(-6, 0, 6, -8);
            for (int y = 0; y > -depth; y--)
                Play.Cell(0, y, BlockType.Air);
            Play.Frames(frames);
        }

        /// <summary>The robot at (0,-1) drills the dirt under a rock at (1,0) and steps in below it.</summary>
        static Rock RockAboveDrilledCell()
        {
            // Shaft(2) opens (0,0) and (0,-1), so the robot ends at (0,-1) beside the dirt under
            // the rock.
            Shaft(2);
            var rock = new Rock(1, 0);
            W.rocks.Add(rock);
            // Right then drills (1,-1), the cell holding up the rock.
            Play.Cell(1, 0, BlockType.Entity);
            Key(GameKey.Right);
            Until(() => Type(1, -1) == BlockType.Air);
            At(1, -1);
            return rock;
        }

        [Fact]
        public void WalksOnTheSurfaceAndThroughTunnelsPayingEnergyPerStep()
        {
            // Depth 0 opens no shaft, so the robot stays on the surface row y = 1.
            Shaft(0);
            Key(GameKey.Left); Key(GameKey.Left);
            At(-2, 1);
            Key(GameKey.Right); Key(GameKey.Right); Key(GameKey.Right);
            At(1, 1);
            // Opening row 0 under the robot at x = 1 lets it fall to (1,0) during the 30 frames.
            for (int x = 1; x <= 3; x++)
                Play.Cell(x, 0, BlockType.Air);
            Play.Frames(30);
            At(1, 0);
            float energy = R.stat_energy;
            Key(GameKey.Right); Key(GameKey.Right);
            At(3, 0);
            Assert.Equal(energy - 4, R.stat_energy);   // a step over air costs 2
            Key(GameKey.Right);                        // dirt: drilled, not walked into
            At(3, 0);
            Assert.True(R.drilling);
        }

        [Fact]
        public void DrillsDownAndSidewaysAndStoresOreUntilFull()
        {
            Shaft(0);
            // Drilling (0,0) from the surface: still dirt at 50 frames, opened and entered by 90.
            Key(GameKey.Down);
            Play.Frames(50);
            Assert.Equal(BlockType.Dirt, Type(0, 0));  // about a second per dirt cell
            Play.Frames(40);
            At(0, 0);                                  // fell into the hole
            Assert.False(R.is_falling);

            // Ore type 1 is counted in ores[0].
            Play.Cell(1, 0, BlockType.Dirt, 1);
            Key(GameKey.Right);
            Play.Frames(40);
            At(1, 0);
            Assert.Equal((1, 1), (R.ores[0], R.ores_amount));
            // Two cells dug: (0,0) and (1,0).
            Assert.Equal(2, R.stats.current[S.STAT_DIGGED]);

            // One slot left: the first ore fills storage and says so, the second is lost with
            // another message, so ores[0] only goes from 1 to 2.
            R.ores_amount = R.cfg_maxstorage - 1;
            for (int x = 2; x <= 3; x++)
            {
                Play.Cell(x, 0, BlockType.Dirt, 1);
                Key(GameKey.Right);
                Play.Frames(40);
                Assert.Equal(Said(x == 2 ? Texter.TX_OREFULL : Texter.TX_OREWASTED), W.speech.Text);
            }
            At(3, 0);
            Assert.Equal((2, R.cfg_maxstorage), (R.ores[0], R.ores_amount));
        }

        [Fact]
        public void ClimbsOnLaddersAndTheLadderButtonsRunTheWholeLadder()
        {
            Shaft(3);
            At(0, -2);                                 // a two-row drop is survived
            Assert.False(R.IsDead);
            int ladders = R.stat_ladders;
            // Two Up steps cost two ladders and leave a ladder at (0,-2).
            Key(GameKey.Up); Key(GameKey.Up);
            At(0, 0);
            Assert.Equal(ladders - 2, R.stat_ladders);
            Assert.Equal(BlockType.Ladder, Type(0, -2));
            Key(GameKey.Up);                           // from row 0 onto the surface
            At(0, 1);
            // The ladder buttons sit 42 GUI units from the right edge, 80 below and above the
            // middle; down runs to the ladder's foot at -2, up back to the surface.
            Tap(W.gui.Width - 42, W.gui.Height / 2 + 80, true);   // ladder down button
            At(0, -2);
            Tap(W.gui.Width - 42, W.gui.Height / 2 - 80, true);   // ladder up button
            At(0, 1);
            Tap(W.gui.Width - 42, W.gui.Height / 2 + 80, true);
            // Down at the foot drills (0,-3), so the robot falls; the up button pressed during the
            // fall does nothing and it lands at -3.
            Key(GameKey.Down);                         // drills out of the ladder's foot
            Until(() => R.is_falling);
            Tap(W.gui.Width - 42, W.gui.Height / 2 - 80, true);   // no climb while falling
            Play.Frames(30);
            At(0, -3);
        }

        [Fact]
        public void OresBecomeMoneyAndSuppliesRefillOnTheSurface()
        {
            Shaft(1);
            R.ores[0] = 2; R.ores[2] = 1; R.ores_amount = 3;   // 2 x 10 + 1 x 50
            R.stat_energy = 5; R.stat_pillars = 0;
            int money = R.stat_money;
            // Reaching the surface sells the ores and refills energy, pillars and ladders in the
            // same step.
            Key(GameKey.Up);
            At(0, 1);
            Assert.Equal(money + 70, R.stat_money);
            Assert.Equal(70, R.stats.current[S.STAT_MONEY]);
            Assert.Equal(Said(Texter.TX_EARNED, "70"), W.speech.Text);
            Assert.Equal(0, R.ores_amount);
            Assert.All(R.ores, n => Assert.Equal(0, n));
            Assert.Equal((R.cfg_energymax, R.cfg_maxpilars, R.cfg_maxladders), (R.stat_energy, R.stat_pillars, R.stat_ladders));
        }

        [Fact]
        public void PillarHoldsTheRockAndIsPickedUpAgain()
        {
            var rock = RockAboveDrilledCell();
            Assert.False(rock.Static);                 // woken by the dug cell
            int pillars = R.stat_pillars;
            // Space puts a pillar in the robot's own cell (1,-1), under the rock.
            Key(GameKey.Space);
            Assert.Equal(BlockType.Pillar, Type(1, -1));
            Assert.Equal(pillars - 1, R.stat_pillars);
            // Within 120 frames the rock rests again at y = 0 and the robot is unhurt.
            Play.Frames(120);
            Assert.True(rock.Static);
            Assert.Equal(0, rock.PositionWorld.GlobalY);
            Assert.False(R.IsDead);

            // Space again takes the pillar back into stock.
            Key(GameKey.Space);
            Assert.Equal(BlockType.Air, Type(1, -1));
            Assert.Empty(W.pillars);
            Assert.Equal(pillars, R.stat_pillars);
            Assert.False(rock.Static);                 // its support is gone again
        }

        [Fact]
        public void RockShakesForASecondThenFallsAndCrushesTheRobot()
        {
            var rock = RockAboveDrilledCell();
            // At 40 frames the rock shakes in place; by 80 it has dropped one cell onto the robot.
            Play.Frames(40);
            Assert.True(rock.IsRumbling);
            Assert.Equal(0, rock.PositionWorld.GlobalY);
            Assert.False(R.IsDead);
            Play.Frames(40);
            Assert.Equal(-1, rock.PositionWorld.GlobalY);
            Assert.True(R.IsDead);
            Assert.Equal(1, R.stats.current[S.STAT_CRUSHED]);
            Assert.Equal(Said(Texter.TX_OUCH), W.speech.Text);
        }

        [Fact]
        public void AFallOfThreeRowsKillsButTheParachuteSaves()
        {
            // Shaft(4) opens y 0 to -3, a drop from the surface to -3 that kills the robot.
            Shaft(4);
            At(0, -3);
            Assert.True(R.IsDead);
            Assert.Equal(1, R.stats.current[S.STAT_FALLEN]);

            Shaft(4, 0);
            // LevelParachute 1 with FillAtTop gives one parachute, which the button then uses up,
            // leaving 0.
            R.LevelParachute = 1;
            R.FillAtTop();
            // The button is pressed only after more than one row of falling, so the parachute
            // opens in mid-fall.
            Until(() => R.falling_blockcount > 1);
            // The parachute button is 42 units from the right edge at mid-height, between the two
            // ladder buttons.
            Tap(W.gui.Width - 42, W.gui.Height / 2, true);        // parachute button
            Assert.True(R.parachute_active);
            Assert.Equal(0, R.stat_parachutes);
            Until(() => !R.is_falling);
            At(0, -3);
            Assert.False(R.IsDead);
        }

        [Fact]
        public void EnergyOutKillsAndTheResetButtonBringsANewRobot()
        {
            Shaft(1);
            // 3 energy at 10 per second lasts about 0.3 s, well inside 30 frames and before (-1,0)
            // is drilled through.
            R.stat_energy = 3;
            Key(GameKey.Left);                         // drilling costs 10 per second
            Play.Frames(30);
            Assert.True(R.IsDead);
            Assert.Equal(BlockType.Dirt, Type(-1, 0));
            Assert.Equal(Said(Texter.TX_NOENERGY), W.speech.Text);
            Assert.Equal(1, R.stats.current[S.STAT_OUTOFENERGY]);
            Play.Cell(1, 0, BlockType.Air);
            Key(GameKey.Right);                        // a dead robot does not move
            At(0, 0);

            // The reset button at (34,72) in GUI units brings a new robot at y = 15 with full
            // energy, which drops to the surface row within 150 frames.
            Tap(34, 72, true);                         // reset button
            Assert.False(R.IsDead);
            Assert.Equal(15, R.PositionWorld.GlobalY);
            Assert.Equal(R.cfg_energymax, R.stat_energy);
            Play.Frames(150);
            Assert.Equal(1, R.PositionWorld.GlobalY);
            Assert.False(R.IsDead);

            // A reset tapped once freefall is set, followed by an Enter release to the GUI, still
            // ends with a live robot on the surface row.
            Shaft(30, 0);                              // a reset asked for in a long fall
            Until(() => R.freefall);
            Tap(34, 72, true);
            W.gui.KeyUpHandler(Microsoft.Xna.Framework.Input.Keys.Enter);
            Play.Frames(150);
            Assert.Equal(1, R.PositionWorld.GlobalY);   // beside the shaft
            Assert.False(R.IsDead);
        }

        [Fact]
        public void TheDiamondCarriedToTheSurfaceStartsTheNextDeeperMine()
        {
            Shaft(2);
            // The diamond is put in the cell right of the robot at (0,-1), so the next Right
            // drills it out.
            W.world_diamond = new WorldPosition(1, -1);
            Key(GameKey.Right);
            Until(() => R.stat_hasdiamond);
            At(1, -1);
            Assert.Equal(Said(Texter.TX_FOUNDDIAMOND), W.speech.Text);
            Key(GameKey.Left); Key(GameKey.Up);
            Assert.Equal((0, -1), (W.world_diamond.GlobalX, W.world_diamond.GlobalY));  // carried along
            // Reaching the surface with it raises world_level from 1 to 2, places the next diamond
            // at depth -50 and a new robot at y = 15 without the diamond.
            Key(GameKey.Up);
            Assert.Equal(2, W.world_level);
            Assert.Equal(Said(Texter.TX_YESNEXT), W.speech.Text);
            Assert.Equal(-50, W.world_diamond.GlobalY);
            Assert.Equal(15, R.PositionWorld.GlobalY);
            Assert.False(R.stat_hasdiamond);
        }

        [Fact]
        public void TapOnTheRobotComplainsAndAFarTapRunsUntilBlocked()
        {
            Shaft(1);
            // Opens row 0 from x 1 to 4, leaving dirt at x = 5 to stop the run.
            for (int x = 1; x <= 4; x++)
                Play.Cell(x, 0, BlockType.Air);
            Play.Frames(60);
            // Screen(0) projects the robot itself, so this tap lands on it.
            var robo = Screen(0);
            Tap(robo.X, robo.Y);
            Assert.Equal(Said(Texter.TX_STOPTOUCH), W.speech.Text);
            At(0, 0);

            var far = Screen(3);
            Tap(far.X, far.Y);
            // autorun_x 1 means a run to the right; it goes back to 0 once the run is blocked.
            Assert.Equal(1, R.autorun_x);
            Play.Frames(10);
            At(4, 0);                                  // stopped by the dirt at x = 5
            Assert.Equal(0, R.autorun_x);
            Assert.Equal(BlockType.Dirt, Type(5, 0));
        }

        [Fact]
        public void LaddersAndPillarsNeedStockAndSolidGround()
        {
            Shaft(3);
            Key(GameKey.Up);                           // on top of a ladder over the shaft
            At(0, -1);
            Key(GameKey.Space);                        // a ladder is no ground for a pillar
            Assert.Equal(BlockType.Air, Type(0, -1));
            Assert.Empty(W.pillars);

            R.stat_ladders = 0;
            Key(GameKey.Up);
            At(0, -1);
            Assert.Equal(Said(Texter.TX_NOLADDERS), W.speech.Text);

            Key(GameKey.Down);
            R.stat_pillars = 0;
            Key(GameKey.Space);
            Assert.Equal(Said(Texter.TX_NOPILLARS), W.speech.Text);
            R.stat_pillars = 1;
            Key(GameKey.Space);                        // a pillar in a ladder keeps it
            Assert.Equal(BlockType.PillarLadder, Type(0, -2));
            Key(GameKey.Space);
            Assert.Equal(BlockType.Ladder, Type(0, -2));
            Assert.Equal(1, R.stat_pillars);
        }

        [Fact]
        public void MineWallsAndBedrockCannotBeDrilled()
        {
            Play.NewMine(1);
            // 33 Left presses from x = 0 would reach -33, but the wall holds the robot at -32.
            for (int i = 0; i < 33; i++)
                Key(GameKey.Left);
            At(-32, 1);                                // the wall beside the mine stops the walk
            Play.Dirt(-32, 0, -28, -3);
            // Opens the robot's cell at the mine edge and puts bedrock below, so Left pushes into
            // the wall and Down onto bedrock.
            Play.Cell(-32, 0, BlockType.Air);
            Play.Cell(-32, -1, BlockType.Bedrock);
            Play.Frames(30);
            Key(GameKey.Left); Key(GameKey.Down);      // the wall beside, a pocket below
            Play.Frames(90);
            At(-32, 0);
            // Neither the wall nor the bedrock starts drilling, and the bedrock is still there
            // after 90 frames.
            Assert.False(R.drilling);
            Assert.Equal(BlockType.Bedrock, Type(-32, -1));
        }
    }
}

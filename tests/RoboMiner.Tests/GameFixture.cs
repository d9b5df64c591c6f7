using System;
using System.IO.IsolatedStorage;
using System.Reflection;
using Xunit;

// The game keeps static singletons (Game1.Instance, World.Current).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RoboMiner2.Tests
{
    /// <summary>
    /// One started game for every test: Game1's first frame under Xvfb runs Initialize and
    /// LoadContent, so World.Init has made the GUI, the camera and the content.
    /// </summary>
    public class GameFixture : IDisposable
    {
        internal Game1 Game;

        public GameFixture()
        {
            Game = new Game1();
            Game.Vibro = new VibrationGamePad();
            Game.RunOneFrame();
        }

        public void Dispose()
        {
            Game.Dispose();
        }
    }

    [CollectionDefinition("game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    static class Play
    {
        /// <summary>
        /// A known level-1 mine with a new robot standing on the surface, no dialog open.
        /// </summary>
        public static World NewMine(int seed = 1)
        {
            var world = World.Current;
            world.gui.CloseAllModal();
            world.Tutorial = false;
            world.robo.ResetToZero();
            world.Reset(seed, 1, "Robo");
            Frames(120);
            return world;
        }

        public static void Frames(int count)
        {
            for (int a = 0; a < count; a++)
                World.Current.Update(1 / 60f);
        }

        /// <summary>
        /// Plain revealed dirt in the rectangle, with no ore, entity or gem in it.
        /// </summary>
        public static void Dirt(int x0, int y0, int x1, int y1)
        {
            var world = World.Current;
            for (int x = x0; x <= x1; x++)
                for (int y = y0; y <= y1; y++)
                {
                    var pos = new WorldPosition(x, y);
                    world.rocks.RemoveAll(r => r.PositionWorld.SameAs(pos));
                    world.pillars.RemoveAll(p => p.PositionWorld.SameAs(pos));
                    world.gems.RemoveAll(g => g.PositionWorld.SameAs(pos));
                    Cell(x, y, BlockType.Dirt);
                }
        }

        /// <summary>
        /// A private field, looked up through the base classes too.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (var t = owner.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            throw new MissingFieldException(name);
        }

        /// <summary>
        /// Lays the GUI out, then presses and releases at the element's centre in screen pixels.
        /// </summary>
        public static void Click(GUIElement e)
        {
            var gui = World.Current.gui;
            gui.Update(0);
            int x = (int)((e.GlobalX + e.Width / 2f) * RoboGUI.Scale), y = (int)((e.GlobalY + e.Height / 2f) * RoboGUI.Scale);
            gui.ClickDownHandler(x, y);
            gui.ClickUpHandler(x, y);
        }

        public static void Click(object owner, string button) => Click(Field<GUIElement>(owner, button));

        /// <summary>
        /// The game's isolated store (that of the entry assembly, the test host).
        /// </summary>
        public static IsolatedStorageFile Store() => World.GetStore();

        /// <summary>
        /// Sets a cell directly, without the rules that clearing a cell runs.
        /// </summary>
        public static ChunkData Cell(int x, int y, BlockType type, int ore = 0)
        {
            var cell = World.Current.GetBlock(x, y);
            cell.BlockType = (byte)type;
            cell.OreType = ore;
            cell.health = 1;
            cell.Revealed = true;
            World.Current.GetChunk(x, y).dirty = true;
            return cell;
        }
    }
}

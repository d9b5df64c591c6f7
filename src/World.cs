/*
 * Holds one game's mine and everything in it, and advances it each frame. Reset builds a seeded
 * grid of chunks with rocks, boxes and ore, and AddGems adds a gem for each ore cell. SetBlockType
 * turns a drilled cell into collected ore, box loot and woken rocks. Update runs the GUI, robot,
 * entities, particles, tutorial, map texture and camera in turn, and the key and tap handlers pass
 * input to the robot. Save and Load use one binary field order that must match exactly, and Load
 * changes the game only after the whole file has been parsed. Init must run before Update or
 * Render, because both use the GUI and the device that Init sets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// The mine and everything in it: cells, robot, entities, effects, sounds, settings and
    /// saves. Everything but drawing runs without a GraphicsDevice.
    /// </summary>
    class World
    {
        #region Singleton
        /// <summary>
        /// Null until Current is first read.
        /// </summary>
        private static World _current;

        /// <summary>
        /// Made on first use with a level-1 mine; the instance is reachable through Current while
        /// that mine is built.
        /// </summary>
        public static World Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new World();
                    // The instance is stored in _current before Reset runs, so any code reached
                    // from Reset that reads World.Current gets this same object rather than
                    // building another.
                    _current.Reset(new Random().Next(), 1, "Robo");
                }
                return _current;
            }
        }
        #endregion

        /// <summary>
        /// XNA axis shorthands. Up is +Y, so Y falls as rows go deeper.
        /// </summary>
        public static readonly Vector3 Up = Vector3.Up;
        public static readonly Vector3 Left = Vector3.Left;
        public static readonly Vector3 Forward = Vector3.Forward;

        /// <summary>
        /// Load sets LoadError when a save cannot be read, and Init checks it to show the error
        /// once the GUI exists.
        /// </summary>
        public enum GameState
        {
            None,
            LoadError
        }

        public delegate void ShowKeyboardDelegate(bool show);
        /// <summary>
        /// Shows or hides the platform's soft keyboard; nothing happens when no handler is set.
        /// </summary>
        public ShowKeyboardDelegate ShowKeyboardHandler;

        /// <summary>
        /// Null until Init. Update and the input handlers use it without a null check.
        /// </summary>
        public RoboGUI gui;
        public Camera camera = new Camera();
        public Robo robo = new Robo();
        public SpeechBubble speech = new SpeechBubble();
        public FastNoise noise = new FastNoise();
        public GameState state = GameState.None;

        /// <summary>
        /// The seed for both the cell layout and the noise; together with world_level it decides
        /// the whole freshly built mine.
        /// </summary>
        public int world_seed;
        public int world_level = 1;
        public WorldPosition world_diamond;
        /// <summary>
        /// The draw position of the diamond, eased towards world_diamond on each Update.
        /// </summary>
        public Vector3 DiamondPosSmooth;
        public string save_roboname = "Robo";

        public bool setting_sound = true;
        public bool setting_rumble = true;
        public bool setting_minimap = true;
        public bool setting_camtilt = true;
        public bool setting_wasd = false;
        /// <summary>
        /// The name of the save file in the store. When it is empty Init opens the menu.
        /// </summary>
        public string setting_lastsave = "";
        /// <summary>
        /// Holds the exception message from the last failed Save or Load.
        /// </summary>
        public string last_save_error = "";

        public bool can_purchase_addfree = false;
        public bool is_ad_free = false;
        public Vector2 current_mouse;

        public bool Tutorial = false;
        /// <summary>
        /// An index into Texter's tutorial texts. NextTutorialStep keeps it in range, and Load
        /// clamps it.
        /// </summary>
        int tutorial_step = 0;

        // Mine: 64 columns from x = -32; rows go down from the surface row 0. Around it lies
        // undrillable rock that nothing changes.
        public const int MINE_LEFT = -32;
        /// <summary>
        /// CreateChunks makes MINE_WIDTH / Chunk.SIZE chunk columns, so only whole chunks of
        /// columns exist. The mine covers columns -32 to 31.
        /// </summary>
        public const int MINE_WIDTH = 64;
        /// <summary>
        /// The number of drillable rows below the diamond before the bedrock floor.
        /// </summary>
        const int ROWS_BELOW_DIAMOND = 20;
        /// <summary>
        /// Indexed [chunk column, chunk row]. Chunk row 0 holds the surface, and higher row indices
        /// go deeper.
        /// </summary>
        Chunk[,] chunks;
        /// <summary>
        /// The number of cell rows the chunks hold, always a whole number of chunks. It can be more
        /// than the rows down to mine_bottom.
        /// </summary>
        int mine_rows;
        /// <summary>
        /// The lowest drillable row, -(depth + 20). Reset turns the cells below it, down to the
        /// chunk edge, into bedrock.
        /// </summary>
        int mine_bottom;
        /// <summary>
        /// One shared cell returned for every place outside the mine. SetBlockType and SetRevealed
        /// reach cells through GetCell, which gives null there, so they never change this instance.
        /// </summary>
        static readonly ChunkData wall = new ChunkData { BlockType = (byte)BlockType.Bedrock, Revealed = true };

        public List<Rock> rocks = new List<Rock>();
        public List<Pillar> pillars = new List<Pillar>();
        public List<Dynamite> dynamites = new List<Dynamite>();
        public List<Scanner> scanners = new List<Scanner>();
        public List<Gem> gems = new List<Gem>();
        public List<TextFloat> textfloats = new List<TextFloat>();
        List<Particle> particles = new List<Particle>();
        /// <summary>
        /// Unseeded, so box loot and particle motion differ from run to run, unlike the seeded mine
        /// layout.
        /// </summary>
        Random rnd = new Random();

        /// <summary>
        /// Set by any change to a cell or to the robot's cell. Update rebuilds the map texture only
        /// while this is set and a device exists.
        /// </summary>
        bool map_dirty = true;
        public bool map_visible = false;
        /// <summary>
        /// The robot's cell at the last map rebuild, used to notice when it moves.
        /// </summary>
        WorldPosition map_robo;

        /// <summary>
        /// A plain effect point. Update moves it, pulls it down, shortens its life and removes it
        /// once life reaches zero.
        /// </summary>
        class Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public float life;
            public float size;
            public Color color;
        }

        #region Cells
        /// <summary>
        /// Shifting by MINE_LEFT makes columns start at 0, and negating y makes downward rows
        /// positive. Integer division by Chunk.SIZE then gives the array index; for example x -32,
        /// y 0 maps to chunk [0, 0].
        /// </summary>
        public Chunk GetChunk(int x, int y)
        {
            // The range test must come before the division. Integer division truncates towards
            // zero, so a column just left of the mine would otherwise map into chunk 0.
            if (x < MINE_LEFT || x >= MINE_LEFT + MINE_WIDTH || y > 0 || y <= -mine_rows)
                return null;
            return chunks[(x - MINE_LEFT) / Chunk.SIZE, -y / Chunk.SIZE];
        }

        ChunkData GetCell(int x, int y)
        {
            var chunk = GetChunk(x, y);
            // The same shifted coordinates, taken modulo Chunk.SIZE, give the cell inside its
            // chunk. Both are non-negative because GetChunk has already rejected every point
            // outside.
            return chunk == null ? null : chunk.cells[(x - MINE_LEFT) % Chunk.SIZE, -y % Chunk.SIZE];
        }

        /// <summary>
        /// Null in the sky above the mine (rows above 0); outside the mine's columns, in the sky
        /// too, the shared undrillable wall, so the robot cannot walk or autorun off the mine.
        /// </summary>
        public ChunkData GetBlock(int x, int y)
        {
            // Inside the mine's columns, anything above row 0 is open sky and gives null. Beside
            // the mine at any height, and below the last chunk row, the shared bedrock wall is
            // returned.
            bool beside = x < MINE_LEFT || x >= MINE_LEFT + MINE_WIDTH;
            if (y > 0 && !beside)
                return null;
            return GetCell(x, y) ?? wall;
        }

        /// <summary>
        /// Clearing a cell hands its ore to the robot, opens a box and wakes what rests on it.
        /// </summary>
        public void SetBlockType(int x, int y, byte type)
        {
            // Points outside the mine are ignored, so they can never be changed.
            var cell = GetCell(x, y);
            if (cell == null)
                return;

            var pos = new WorldPosition(x, y);
            // The old type and the ore are read before the cell is overwritten, because the box
            // check and the ore hand-over below need them.
            byte old = cell.BlockType;
            int ore = cell.OreType;
            cell.BlockType = type;
            GetChunk(x, y).dirty = true;
            map_dirty = true;

            // Only clearing a cell to air has side effects. Setting any other type just changes
            // the cell and flags it.
            if (type == ChunkData.BLOCK_AIR)
            {
                // The ore is zeroed first, so a cell pays out only once.
                cell.OreType = 0;
                if (ore > 0)
                {
                    // Removes this cell's gem, pays the ore into the robot's storage, and floats
                    // the ore's name at the cell.
                    gems.RemoveAll(g => g.PositionWorld.SameAs(pos));
                    robo.AddOreToStorage(ore);
                    textfloats.Add(new TextFloat(pos.ToWorldCoordinates(), Texter.Current.txt_orenames[ore]));
                }
                if (old == (byte)BlockType.Box)
                    OpenBox(pos);

                // y + 1 is the cell above, so a rock or pillar resting on the cleared cell is
                // woken.
                WakeAt(x, y + 1);
            }
        }

        public void SetRevealed(int x, int y, bool revealed)
        {
            var cell = GetCell(x, y);
            // Only a real change flags the chunk and the map. The 17 by 17 reveal from a map box
            // therefore costs little where cells are already revealed.
            if (cell != null && cell.Revealed != revealed)
            {
                cell.Revealed = revealed;
                GetChunk(x, y).dirty = true;
                map_dirty = true;
            }
        }

        /// <summary>
        /// A rock or pillar at the cell shakes for a second, then falls if nothing holds it.
        /// </summary>
        void WakeAt(int x, int y)
        {
            // Falling entities are skipped so their fall is not disturbed. Clearing Static puts
            // the entity back into Update's loop.
            var pos = new WorldPosition(x, y);
            foreach (var rock in rocks)
                if (rock.PositionWorld.SameAs(pos) && !rock.falling)
                {
                    rock.Static = false;
                    rock.rumble = 1;
                }
            foreach (var pillar in pillars)
                if (pillar.PositionWorld.SameAs(pos) && !pillar.falling)
                {
                    pillar.Static = false;
                    pillar.rumble = 1;
                }
        }

        public Pillar FindPillar(WorldPosition pos)
        {
            // Returns the first pillar on the cell, or null if there is none.
            return pillars.Find(p => p.PositionWorld.SameAs(pos));
        }

        void OpenBox(WorldPosition pos)
        {
            // Each entry of the weighted list is equally likely, so a kind that appears more often
            // in the list comes up more often.
            var weighted = Texter.Current.weighted_box_content;
            int kind = weighted[rnd.Next(weighted.Length)];
            int amount = 0;
            switch (kind)
            {
                case Texter.BOX_MONEY:
                    // Example: a box on level 3 gives 300 money, and a big-money box (below) gives
                    // 3000.
                    amount = 100 * world_level;
                    robo.stat_money += amount;
                    break;
                case Texter.BOX_LADDER:
                    // Ladders and pillars are refilled to the robot's maximum rather than added
                    // to.
                    robo.stat_ladders = robo.cfg_maxladders;
                    break;
                case Texter.BOX_PILLAR:
                    robo.stat_pillars = robo.cfg_maxpilars;
                    break;
                case Texter.BOX_MAP:
                    // Reveals the 17 by 17 square centred on the box. SetRevealed ignores cells
                    // outside the mine.
                    for (int a = -8; a <= 8; a++)
                        for (int b = -8; b <= 8; b++)
                            SetRevealed(pos.GlobalX + a, pos.GlobalY + b, true);
                    break;
                case Texter.BOX_SCANNER:
                    AddScanner(pos);
                    break;
                case Texter.BOX_SCANNERITEM:
                    robo.inventory[Robo.ITEM_SCANNER]++;
                    break;
                case Texter.BOX_DYNA1:
                    amount = 2;
                    robo.inventory[Robo.ITEM_DYN1] += amount;
                    break;
                case Texter.BOX_DYNA2:
                    amount = 1;
                    robo.inventory[Robo.ITEM_DYN2] += amount;
                    break;
                case Texter.BOX_BIGMONEY:
                    amount = 1000 * world_level;
                    robo.stat_money += amount;
                    break;
            }
            // amount fills the text's placeholder. Kinds that do not set it show 0.
            speech.Text = Texter.Current.Resolve(Texter.Current.txt_boxes[kind], amount.ToString());
        }
        #endregion

        #region Mine
        /// <summary>
        /// Level 1 is 25 rows down. After that the depth is (level - 1) * 50, so level 2 is 50 and
        /// level 3 is 100.
        /// </summary>
        static int DiamondDepth(int level)
        {
            return level == 1 ? 25 : (level - 1) * 50;
        }

        /// <summary>
        /// Builds the mine from the seed (the same seed and level give the same mine), places the
        /// diamond and drops the robot from the U.F.O.
        /// </summary>
        public void Reset(int seed, int level, string roboname)
        {
            world_seed = seed;
            world_level = level;
            save_roboname = roboname;
            // Noise and random both come from the seed. The random calls below run in a fixed
            // order: the diamond column, then one NextDouble per cell in chunk order. That order
            // is what makes a seed repeatable, so adding a call changes every mine.
            noise = new FastNoise(seed);
            var random = new Random(seed);

            int depth = DiamondDepth(level);
            // The mine needs depth + 20 + 1 cell rows, from row 0 down to mine_bottom. Adding
            // Chunk.SIZE - 1 before dividing rounds up to whole chunks; for depth 25 that is 46
            // cells divided by the chunk size, rounded up.
            SetMine(CreateChunks((Chunk.SIZE - 1 + depth + ROWS_BELOW_DIAMOND + 1) / Chunk.SIZE), depth);
            rocks.Clear();
            pillars.Clear();
            dynamites.Clear();
            scanners.Clear();
            gems.Clear();
            particles.Clear();
            textfloats.Clear();

            // random.Next(56) gives 0 to 55, so the diamond lands in columns -28 to 27, at least
            // four cells from either side of the mine.
            world_diamond = new WorldPosition(MINE_LEFT + 4 + random.Next(MINE_WIDTH - 8), -depth);

            foreach (var chunk in chunks)
            {
                for (int a = 0; a < Chunk.SIZE; a++)
                {
                    for (int b = 0; b < Chunk.SIZE; b++)
                    {
                        // b counts downward inside the chunk, so a cell's row is chunk.Y - b.
                        int x = chunk.X + a, y = chunk.Y - b;
                        var cell = new ChunkData();
                        cell.BlockType = (byte)BlockType.Dirt;
                        chunk.cells[a, b] = cell;

                        // The number is drawn before any branch runs, so every cell uses exactly
                        // one number whichever branch wins. This keeps the sequence, and so the
                        // mine, fixed for a seed.
                        double r = random.NextDouble();
                        // Row 0 is revealed dirt. Rows below mine_bottom are bedrock, and the
                        // diamond cell stays plain dirt. For every other cell, r chooses: 3%
                        // bedrock, 5% rock (the cell is marked Entity and a Rock is added), 1%
                        // box, 10% ore in dirt and 81% plain dirt.
                        if (y == 0)
                            cell.Revealed = true;
                        else if (y < mine_bottom)
                            cell.BlockType = (byte)BlockType.Bedrock;
                        else if (world_diamond.SameAs(new WorldPosition(x, y)))
                            continue;
                        else if (r < 0.03)
                            cell.BlockType = (byte)BlockType.Bedrock;
                        else if (r < 0.08)
                        {
                            cell.BlockType = (byte)BlockType.Entity;
                            rocks.Add(new Rock(x, y));
                        }
                        else if (r < 0.09)
                            cell.BlockType = (byte)BlockType.Box;
                        else if (r < 0.19)
                            cell.OreType = PickOre(-y, random);
                    }
                }
            }
            // Gems are added after every cell is set, one for each ore cell placed above.
            AddGems();

            robo.Reset();
            // The diamond's smoothed position jumps straight to the new cell, so it does not glide
            // over from the old level.
            DiamondPosSmooth = world_diamond.ToWorldCoordinates();
            map_dirty = true;
            // The GUI exists only after Init, and Init sets up the camera itself.
            if (gui != null)
                gui.reset_camera = true;
        }

        /// <summary>
        /// The caller fills every cell. Each chunk gets the left column and top row of its area:
        /// MINE_LEFT + cx * SIZE and -cy * SIZE.
        /// </summary>
        static Chunk[,] CreateChunks(int chunk_rows)
        {
            var created = new Chunk[MINE_WIDTH / Chunk.SIZE, chunk_rows];
            for (int cx = 0; cx < created.GetLength(0); cx++)
                for (int cy = 0; cy < chunk_rows; cy++)
                    created[cx, cy] = new Chunk(MINE_LEFT + cx * Chunk.SIZE, -cy * Chunk.SIZE);
            return created;
        }

        /// <summary>
        /// Makes these chunks the mine, for a diamond at this depth.
        /// </summary>
        void SetMine(Chunk[,] mine, int depth)
        {
            // mine_rows comes from the array and mine_bottom from the depth. The two can differ,
            // which leaves extra rows below mine_bottom.
            chunks = mine;
            mine_bottom = -(depth + ROWS_BELOW_DIAMOND);
            mine_rows = mine.GetLength(1) * Chunk.SIZE;
        }

        /// <summary>
        /// Adds one gem for each ore cell, coloured by its ore, at that cell's position.
        /// </summary>
        void AddGems()
        {
            foreach (var chunk in chunks)
                for (int a = 0; a < Chunk.SIZE; a++)
                    for (int b = 0; b < Chunk.SIZE; b++)
                        if (chunk.cells[a, b].OreType > 0)
                            gems.Add(new Gem(chunk.X + a, chunk.Y - b, ChunkData.ore_info[chunk.cells[a, b].OreType].color));
        }

        /// <summary>
        /// One of the four richest ores that have started at this depth.
        /// </summary>
        static int PickOre(int depth, Random random)
        {
            // top climbs while the next ore's starting depth has been reached, and stops at the
            // first ore that starts deeper than depth.
            int top = 1;
            while (top < ChunkData.ORETYPE_MAX && ChunkData.ore_info[top + 1].depth <= depth)
                top++;
            // Picks evenly from top - 3 to top, but never below 1. Example: with ores 1 to 6
            // started the result is 3, 4, 5 or 6; with only 1 and 2 started it is 1 or 2.
            return random.Next(Math.Max(1, top - 3), top + 1);
        }

        public void NextLevel()
        {
            speech.SetText(Texter.TX_YESNEXT);
            world_level++;
            world_seed = new Random().Next();
            // Clears the counters in robo.stats.current before building the next mine from a fresh
            // random seed with the same robot name.
            for (int a = 0; a < robo.stats.current.Length; a++)
                robo.stats.current[a] = 0;
            Reset(world_seed, world_level, save_roboname);
        }

        /// <summary>
        /// Menu "New Game": a fresh robot and a new level-1 seed; the name box follows.
        /// </summary>
        public void CreateNewGame()
        {
            // This only prepares the robot, the level and the seed. StartNewGame builds the mine.
            robo.ResetToZero();
            world_level = 1;
            world_seed = new Random().Next();
        }

        public void StartNewGame(bool tutorial)
        {
            Tutorial = tutorial;
            tutorial_step = 0;
            // Characters that are not allowed in file names become underscores, and a timestamp
            // keeps save names apart. Example: a robot named a/b gives a_b followed by the date,
            // the time and .sav.
            string name = save_roboname;
            foreach (char c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            setting_lastsave = name + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".sav";
            // Builds the mine and writes it straight away so the save exists. Its name is then
            // stored in the settings so that the next start can find it.
            Reset(world_seed, world_level, save_roboname);
            Save(setting_lastsave);
            SaveSettings();
        }
        #endregion

        #region Entities and effects
        public void AddDynamite(WorldPosition pos, int item)
        {
            dynamites.Add(new Dynamite(pos, item));
        }

        public void AddScanner(WorldPosition pos)
        {
            scanners.Add(new Scanner(pos));
        }

        /// <summary>
        /// Rocks, pillars, scanners and gems inside the blasted square go.
        /// </summary>
        public void DynamiteDestroysAt(WorldPosition pos, int radius)
        {
            // The area is a square, not a circle: an entity counts when both axis distances are at
            // most radius. Example: radius 1 covers the 3 by 3 cells around pos.
            Predicate<Entity> inside = e => Math.Abs(e.PositionWorld.GlobalX - pos.GlobalX) <= radius && Math.Abs(e.PositionWorld.GlobalY - pos.GlobalY) <= radius;
            rocks.RemoveAll(inside);
            pillars.RemoveAll(inside);
            scanners.RemoveAll(inside);
            gems.RemoveAll(g => Math.Abs(g.PositionWorld.GlobalX - pos.GlobalX) <= radius && Math.Abs(g.PositionWorld.GlobalY - pos.GlobalY) <= radius);
        }

        /// <summary>
        /// A falling rock destroys scanners and dynamite in the cell it enters.
        /// </summary>
        public void RockDestroysAt(WorldPosition pos)
        {
            scanners.RemoveAll(s => s.PositionWorld.SameAs(pos));
            dynamites.RemoveAll(d => d.PositionWorld.SameAs(pos));
        }

        /// <summary>
        /// Each particle gets a random horizontal speed in ±speed on X, ±speed/2 on Z, and an
        /// upward speed from 0 to up on Y. Update then applies the gravity.
        /// </summary>
        void AddParticles(Vector3 position, int count, Color color, float speed, float up, float size, float life)
        {
            for (int a = 0; a < count; a++)
            {
                var p = new Particle();
                p.position = position;
                p.velocity = new Vector3((float)(rnd.NextDouble() * 2 - 1) * speed, (float)rnd.NextDouble() * up, (float)(rnd.NextDouble() * 2 - 1) * speed * 0.5f);
                p.color = color;
                p.size = size;
                p.life = life;
                particles.Add(p);
            }
        }

        public void AddBlockExplosion(WorldPosition pos)
        {
            AddParticles(pos.ToWorldCoordinates(), 8, new Color(125, 85, 45), 3, 3, 0.25f, 0.6f);
        }

        public void AddFloorExplosion(WorldPosition pos)
        {
            AddParticles(pos.ToWorldCoordinates() - Up * 0.5f, 6, new Color(110, 90, 70), 3, 1, 0.2f, 0.5f);
        }

        public void AddFloorPuff(WorldPosition pos, float strength)
        {
            AddParticles(pos.ToWorldCoordinates() - Up * 0.5f, 4, new Color(200, 190, 170), 1.5f, 0.5f + strength, 0.15f, 0.4f);
        }

        public void AddFloorPuffStone(WorldPosition pos)
        {
            AddParticles(pos.ToWorldCoordinates() - Up * 0.5f, 6, new Color(120, 120, 125), 2, 1, 0.2f, 0.5f);
        }

        public void AddDrillParticle(Vector3 position, Vector3 direction)
        {
            AddParticles(position, 1, new Color(140, 100, 60), 1, 1, 0.1f, 0.3f);
            // The particle just added is the last one in the list, and it gets a push of twice the
            // drill direction.
            particles[particles.Count - 1].velocity += direction * 2;
        }
        #endregion

        #region Sounds
        /// <summary>
        /// Null until Init loads them. Play skips null, so sounds requested before Init are simply
        /// not heard.
        /// </summary>
        SoundEffect snd_bclick, snd_bam, snd_boom, snd_cash, snd_click, snd_drop, snd_impact, snd_landing, snd_robocrush;
        /// <summary>
        /// Kept as an instance, unlike the others, so that StopScream can stop a scream that is
        /// playing.
        /// </summary>
        SoundEffectInstance snd_scream;

        void Play(SoundEffect sound)
        {
            if (setting_sound && sound != null)
                sound.Play();
        }

        public void PlayBClick() { Play(snd_bclick); }
        public void PlayBam() { Play(snd_bam); }
        public void PlayBoom() { Play(snd_boom); }
        public void PlayCash() { Play(snd_cash); }
        public void PlayClick() { Play(snd_click); }
        public void PlayDrop() { Play(snd_drop); }
        public void PlayImpact() { Play(snd_impact); }
        public void PlayLanding() { Play(snd_landing); }
        public void PlayRoboCrush() { Play(snd_robocrush); }

        public void PlayScream()
        {
            if (setting_sound && snd_scream != null)
                snd_scream.Play();
        }

        public void StopScream()
        {
            // This runs regardless of setting_sound.
            snd_scream?.Stop();
        }

        public void VibroSingle(long ms)
        {
            // Needs rumble switched on, a running game and a vibration device; otherwise nothing
            // happens.
            if (setting_rumble)
                Game1.Instance?.Vibro?.Single(ms);
        }
        #endregion

        #region Update and input
        public void Update(float seconds)
        {
            // The GUI and the robot go first, then the entities, effects, diamond, speech,
            // tutorial, map, vibration and finally the camera.
            gui.Update(seconds);
            robo.Update(seconds);

            // ToArray copies the list, so the loop still works if an update adds or removes rocks,
            // pillars or dynamite.
            foreach (var rock in rocks.ToArray())
                if (!rock.Static)
                    rock.Update(seconds);
            foreach (var pillar in pillars.ToArray())
                if (!pillar.Static)
                    pillar.Update(seconds);
            foreach (var dynamite in dynamites.ToArray())
                dynamite.Update(seconds);
            // Finished dynamite is removed only after all of it has updated.
            dynamites.RemoveAll(d => d.Finished);
            foreach (var scanner in scanners)
                scanner.Update(seconds);
            // A single swing animation shared by all scanners, advanced once per frame.
            Scanner.swing.Update(seconds);

            foreach (var p in particles)
            {
                p.position += p.velocity * seconds;
                // Gravity pulls down at 6 units per second squared.
                p.velocity.Y -= 6 * seconds;
                p.life -= seconds;
            }
            particles.RemoveAll(p => p.life <= 0);
            foreach (var tf in textfloats)
                tf.Update(seconds);
            textfloats.RemoveAll(tf => tf.life <= 0);

            // The lerp factor is seconds * 10, capped at 1. At 60 fps each frame covers about a
            // sixth of the remaining gap, and a frame of 0.1 s or longer snaps straight to the
            // target.
            DiamondPosSmooth = Vector3.Lerp(DiamondPosSmooth, world_diamond.ToWorldCoordinates(), Math.Min(1, seconds * 10));
            // The diamond is taken once, by standing alive on its cell.
            if (!robo.IsDead && !robo.stat_hasdiamond && robo.PositionWorld.SameAs(world_diamond))
            {
                robo.stat_hasdiamond = true;
                speech.SetText(Texter.TX_FOUNDDIAMOND);
            }

            speech.Update(seconds);

            if (Tutorial)
            {
                string text = Texter.Current.txt_tutorial[tutorial_step];
                // The text is reassigned only when it differs or the bubble is hidden, rather than
                // on every frame.
                if (speech.Text != text || !speech.Visible)
                    speech.Text = text;
                speech.Ping();
            }

            // A change of the robot's cell also marks the map for a rebuild.
            if (!map_robo.SameAs(robo.PositionWorld))
            {
                map_robo = robo.PositionWorld;
                map_dirty = true;
            }
            // device is null before Init, so no texture can be made yet. map_dirty stays set until
            // it can.
            if (map_dirty && device != null)
                UpdateMap();

            Game1.Instance?.Vibro?.Update(seconds);

            camera.LookAt = robo.PositionLate;
            // The reset flag moves the camera for this one frame and is then cleared.
            camera.Update(gui.reset_camera);
            gui.reset_camera = false;
        }

        void NextTutorialStep()
        {
            // After the last text the tutorial ends, the step goes back to 0 and the bubble is
            // emptied.
            tutorial_step++;
            if (tutorial_step >= Texter.Current.txt_tutorial.Length)
            {
                Tutorial = false;
                tutorial_step = 0;
                speech.Text = "";
            }
        }

        /// <summary>
        /// While the full map shows, a key or tap closes it; while the tutorial runs, it advances.
        /// Returns whether the input was taken so.
        /// </summary>
        bool CloseMapOrAdvanceTutorial()
        {
            // Closing the map comes first, so one input never both closes the map and advances the
            // tutorial.
            if (map_visible)
                map_visible = false;
            else if (Tutorial)
                NextTutorialStep();
            else
                return false;
            return true;
        }

        public void KeyDown(GameKey key)
        {
            // While a modal dialog is open the game ignores keys. A key that closed the map or
            // advanced the tutorial is not also used as a move.
            if (gui.HasModal || CloseMapOrAdvanceTutorial())
                return;

            switch (key)
            {
                case GameKey.Left:
                    robo.Move(-1, 0);
                    break;
                case GameKey.Right:
                    robo.Move(1, 0);
                    break;
                case GameKey.Up:
                    // Up is +1 in y, because rows rise towards the surface.
                    robo.Move(0, 1);
                    break;
                case GameKey.Down:
                    robo.Move(0, -1);
                    break;
                case GameKey.Space:
                    robo.PlacePillar();
                    break;
                case GameKey.Inventory:
                    gui.OpenInventory();
                    break;
            }
        }

        /// <summary>
        /// A released direction stops the robot's autorun.
        /// </summary>
        public void KeyUp(GameKey key)
        {
            // Only the axis of the released key stops its autorun.
            if (key == GameKey.Left || key == GameKey.Right)
                robo.autorun_x = 0;
            if (key == GameKey.Up || key == GameKey.Down)
                robo.autorun_y = 0;
        }

        /// <summary>
        /// The GUI goes first; otherwise the tap is read against the robot's place on screen, and
        /// a tap more than two cells away starts the autorun that way.
        /// </summary>
        public void MouseLeftDown(int x, int y)
        {
            if (gui.ClickDownHandler(x, y) || CloseMapOrAdvanceTutorial())
                return;

            // Projects the robot's centre, half a cell up. Projecting a point one unit to the
            // right gives the pixel size of a cell, kept at least 1 so the divisions below never
            // divide by zero.
            Vector3 robo_screen = Project(robo.PositionLate + Up * 0.5f);
            float cell = Math.Max(1, Math.Abs(Project(robo.PositionLate + Up * 0.5f + Vector3.UnitX).X - robo_screen.X));
            float dx = (x - robo_screen.X) / cell;
            // Screen y grows downwards, so it is flipped to make dy positive above the robot.
            float dy = (robo_screen.Y - y) / cell;

            // A tap within half a cell of the robot counts as a tap on the robot itself.
            if (Math.Abs(dx) <= 0.5f && Math.Abs(dy) <= 0.5f)
            {
                speech.SetText(Texter.TX_STOPTOUCH);
            }
            else if (Math.Abs(dx) >= Math.Abs(dy))
            {
                // The larger axis wins, and a tie goes to horizontal. Example: a tap 3.2 cells
                // right and 1 up moves right and, being more than 2 cells away, starts autorun to
                // the right.
                int dir = Math.Sign(dx);
                robo.Move(dir, 0);
                if (Math.Abs(dx) > 2)
                    robo.autorun_x = dir;
            }
            else
            {
                int dir = Math.Sign(dy);
                robo.Move(0, dir);
                if (Math.Abs(dy) > 2)
                    robo.autorun_y = dir;
            }
        }

        public void MouseLeftUp(int x, int y)
        {
            gui.ClickUpHandler(x, y);
        }

        /// <summary>
        /// Shows or hides the full map; not while a dialog is open.
        /// </summary>
        public void ToogleMap()
        {
            if (gui.HasModal)
                return;
            map_visible = !map_visible;
        }
        #endregion

        #region Settings and saves
        const string SETTINGS_FILE = "settings.txt";
        /// <summary>
        /// Save writes this first, and Load rejects any file that does not start with it.
        /// </summary>
        const string SAVE_MAGIC = "RM2SAVE1";

        /// <summary>
        /// The store of settings and saves, which the load dialog lists too.
        /// </summary>
        public static IsolatedStorageFile GetStore()
        {
            // Scoped per user and per assembly, so only this game's settings and saves are
            // visible.
            return IsolatedStorageFile.GetStore(IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);
        }

        /// <summary>
        /// One line each: sound, rumble, minimap, tilt, WASD, last save, language. Without a file
        /// the defaults stay.
        /// </summary>
        public void LoadSettings()
        {
            // Without a file, lines stays empty and line() gives null for every index. That yields
            // the defaults: null != "0" is true for the first four flags, and null == "1" is false
            // for WASD.
            string[] lines = new string[0];
            using (var store = GetStore())
            {
                if (store.FileExists(SETTINGS_FILE))
                    using (var reader = new StreamReader(store.OpenFile(SETTINGS_FILE, FileMode.Open, FileAccess.Read)))
                        lines = reader.ReadToEnd().Split('\n');
            }
            Func<int, string> line = i => i < lines.Length ? lines[i] : null;

            setting_sound = line(0) != "0";
            setting_rumble = line(1) != "0";
            setting_minimap = line(2) != "0";
            setting_camtilt = line(3) != "0";
            // WASD defaults to off: only an exact "1" turns it on, while the other flags stay on
            // unless the line is exactly "0".
            setting_wasd = line(4) == "1";
            setting_lastsave = line(5) ?? "";
            Texter.Current.Init(Texter.GetLanguageFromString(line(6)));
            // The tilt setting is passed to the robot at once.
            UpdateTilt();
        }

        public void SaveSettings()
        {
            using (var store = GetStore())
            using (var writer = new StreamWriter(store.OpenFile(SETTINGS_FILE, FileMode.Create, FileAccess.Write)))
            {
                // The order here must match the line indices that LoadSettings reads.
                foreach (bool flag in new[] { setting_sound, setting_rumble, setting_minimap, setting_camtilt, setting_wasd })
                    writer.Write(flag ? "1\n" : "0\n");
                writer.Write(setting_lastsave + "\n");
                writer.Write(Texter.GetLanguageCode(Texter.Current.CurrentLanguage) + "\n");
            }
        }

        public void UpdateTilt()
        {
            // Tilt is 0.5 when camera tilt is on and 0 when it is off.
            robo.tilt = setting_camtilt ? 0.5f : 0f;
            robo.UpdateTilt();
        }

        /// <summary>
        /// Writes the whole game; on failure last_save_error holds the reason.
        /// </summary>
        public bool Save(string name)
        {
            try
            {
                // The field order is the file format. Load reads the same fields in the same order
                // and rejects a file with bytes left over, so a field added here needs the
                // matching read in Load.
                using (var store = GetStore())
                using (var fs = store.OpenFile(name, FileMode.Create, FileAccess.Write))
                using (var w = new BinaryWriter(fs))
                {
                    // BinaryWriter prefixes a string with its length, and ReadString reads it back
                    // the same way.
                    w.Write(SAVE_MAGIC);
                    w.Write(world_seed);
                    w.Write(world_level);
                    w.Write(save_roboname);
                    w.Write(Tutorial);
                    w.Write(tutorial_step);
                    w.Write(world_diamond.GlobalX);
                    w.Write(world_diamond.GlobalY);
                    w.Write(robo.stat_hasdiamond);

                    w.Write(robo.PositionWorld.GlobalX);
                    w.Write(robo.PositionWorld.GlobalY);
                    w.Write(robo.IsDead);
                    foreach (int level in new[] { robo.LevelBattery, robo.LevelStorage, robo.LevelSensor, robo.LevelDrill, robo.LevelParachute })
                        w.Write(level);
                    w.Write(robo.stat_money);
                    w.Write(robo.stat_energy);
                    w.Write(robo.stat_ladders);
                    w.Write(robo.stat_pillars);
                    w.Write(robo.stat_parachutes);
                    foreach (int count in robo.inventory)
                        w.Write(count);
                    foreach (int count in robo.ores)
                        w.Write(count);
                    w.Write(robo.ores_amount);
                    // Flushes before robo.stats writes straight to fs, so the writer's bytes and
                    // the direct writes stay in order. The same step comes before each entity's
                    // Save2Stream below.
                    w.Flush();
                    robo.stats.Save(fs);

                    // Only the number of chunk rows is written, since the columns are fixed by
                    // MINE_WIDTH. The cells follow in the array's own enumeration order, which is
                    // the order in which Load fills them.
                    w.Write(chunks.GetLength(1));
                    foreach (var chunk in chunks)
                        foreach (var cell in chunk.cells)
                        {
                            w.Write(cell.BlockType);
                            w.Write((byte)cell.OreType);
                            // health is read back as a float.
                            w.Write(cell.health);
                            w.Write(cell.Revealed);
                        }

                    w.Write(rocks.Count);
                    w.Flush();
                    foreach (var rock in rocks)
                        rock.Save2Stream(fs);
                    w.Write(pillars.Count);
                    foreach (var pillar in pillars)
                    {
                        // A pillar's ladder flag comes before its own stream data, and Load reads
                        // it in that order.
                        w.Write(pillar.has_ladder);
                        w.Flush();
                        pillar.Save2Stream(fs);
                    }
                    w.Write(dynamites.Count);
                    w.Flush();
                    foreach (var dynamite in dynamites)
                        dynamite.Save2Stream(fs);
                    w.Write(scanners.Count);
                    w.Flush();
                    foreach (var scanner in scanners)
                        scanner.Save2Stream(fs);
                }
                return true;
            }
            catch (Exception e)
            {
                // Any exception, from the store or from writing, becomes false, with its message
                // kept.
                last_save_error = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads a whole game; nothing changes unless all of it was read.
        /// </summary>
        public bool Load(string name)
        {
            try
            {
                using (var store = GetStore())
                using (var fs = store.OpenFile(name, FileMode.Open, FileAccess.Read))
                using (var r = new BinaryReader(fs))
                {
                    // Every value is read into locals first. The world's fields change only after
                    // the final length check, so a file that fails leaves the current game
                    // untouched.
                    if (r.ReadString() != SAVE_MAGIC)
                        throw new InvalidDataException("not a savegame");
                    int seed = r.ReadInt32();
                    int level = r.ReadInt32();
                    string roboname = r.ReadString();
                    bool tutorial = r.ReadBoolean();
                    int step = r.ReadInt32();
                    var diamond = new WorldPosition(r.ReadInt32(), r.ReadInt32());
                    bool hasdiamond = r.ReadBoolean();

                    var robopos = new WorldPosition(r.ReadInt32(), r.ReadInt32());
                    bool dead = r.ReadBoolean();
                    // The five upgrade levels in the order Save wrote them: battery, storage,
                    // sensor, drill, parachute.
                    var levels = new int[5];
                    for (int a = 0; a < levels.Length; a++)
                        levels[a] = r.ReadInt32();
                    int money = r.ReadInt32();
                    float energy = r.ReadSingle();
                    int ladders = r.ReadInt32();
                    int pillarcount = r.ReadInt32();
                    int parachutes = r.ReadInt32();
                    // The array sizes come from the current robot, so they have to equal the sizes
                    // in use when the file was saved.
                    var inventory = new int[robo.inventory.Length];
                    for (int a = 0; a < inventory.Length; a++)
                        inventory[a] = r.ReadInt32();
                    var ores = new int[robo.ores.Length];
                    for (int a = 0; a < ores.Length; a++)
                        ores[a] = r.ReadInt32();
                    int ores_amount = r.ReadInt32();
                    var stats = new Robo.Statistics();
                    stats.Load(fs);

                    int chunk_rows = r.ReadInt32();
                    int depth = DiamondDepth(level);
                    // Checked before anything is allocated: the level must be at least 1, the
                    // chunks must reach down to mine_bottom, and at most 1000 chunk rows are
                    // accepted. Example: level 2 has depth 50 and needs at least 71 cell rows.
                    if (level < 1 || chunk_rows * Chunk.SIZE < depth + ROWS_BELOW_DIAMOND + 1 || chunk_rows > 1000)
                        throw new InvalidDataException("bad mine size");
                    var new_chunks = CreateChunks(chunk_rows);
                    foreach (var chunk in new_chunks)
                        for (int a = 0; a < Chunk.SIZE; a++)
                            for (int b = 0; b < Chunk.SIZE; b++)
                            {
                                var cell = new ChunkData();
                                cell.BlockType = r.ReadByte();
                                cell.OreType = r.ReadByte();
                                cell.health = r.ReadSingle();
                                cell.Revealed = r.ReadBoolean();
                                // Block types above Pillar and ore types above ORETYPE_MAX are
                                // rejected, so the map and ore_info lookups get only known values.
                                if (cell.BlockType > (byte)BlockType.Pillar || cell.OreType > ChunkData.ORETYPE_MAX)
                                    throw new InvalidDataException("bad cell");
                                chunk.cells[a, b] = cell;
                            }

                    var new_rocks = new List<Rock>();
                    // The count comes from the file, and a zero or negative count reads no rocks.
                    for (int a = r.ReadInt32(); a > 0; a--)
                    {
                        // Constructed at 0,0, after which LoadFromStream reads its saved state.
                        var rock = new Rock(0, 0);
                        rock.LoadFromStream(fs);
                        // Not saved: Update makes a supported rock static again at once, while a
                        // shaking or falling one goes on.
                        rock.Static = false;
                        new_rocks.Add(rock);
                    }
                    var new_pillars = new List<Pillar>();
                    for (int a = r.ReadInt32(); a > 0; a--)
                    {
                        var pillar = new Pillar(0, 0);
                        pillar.has_ladder = r.ReadBoolean();
                        pillar.LoadFromStream(fs);
                        // Static is not saved, so it is cleared here as for rocks.
                        pillar.Static = false;
                        new_pillars.Add(pillar);
                    }
                    var new_dynamites = new List<Dynamite>();
                    for (int a = r.ReadInt32(); a > 0; a--)
                    {
                        var dynamite = new Dynamite(new WorldPosition(0, 0), 1);
                        dynamite.LoadFromStream(fs);
                        new_dynamites.Add(dynamite);
                    }
                    var new_scanners = new List<Scanner>();
                    for (int a = r.ReadInt32(); a > 0; a--)
                    {
                        var scanner = new Scanner(0, 0);
                        scanner.LoadFromStream(fs);
                        new_scanners.Add(scanner);
                    }
                    // Bytes left over mean the file does not match this format.
                    if (fs.Position != fs.Length)
                        throw new InvalidDataException("bad length");

                    // Everything was read: the game is replaced.
                    world_seed = seed;
                    world_level = level;
                    save_roboname = roboname;
                    Tutorial = tutorial;
                    // Clamped to a valid tutorial index.
                    tutorial_step = Math.Min(Math.Max(step, 0), Texter.Current.txt_tutorial.Length - 1);
                    world_diamond = diamond;
                    noise = new FastNoise(seed);
                    // SetMine works out mine_bottom from the saved level, not from the number of
                    // chunk rows in the file.
                    SetMine(new_chunks, depth);
                    rocks = new_rocks;
                    pillars = new_pillars;
                    dynamites = new_dynamites;
                    scanners = new_scanners;
                    // Gems are not saved; they are rebuilt from the ore cells just read.
                    gems.Clear();
                    AddGems();
                    particles.Clear();
                    textfloats.Clear();

                    // robo.Reset runs first, and the saved values are then set on top of it.
                    robo.Reset();
                    robo.LevelBattery = levels[0];
                    robo.LevelStorage = levels[1];
                    robo.LevelSensor = levels[2];
                    robo.LevelDrill = levels[3];
                    robo.LevelParachute = levels[4];
                    robo.SetGlobalPosition(robopos.GlobalX, robopos.GlobalY, true);
                    robo.IsDead = dead;
                    robo.stat_hasdiamond = hasdiamond;
                    robo.stat_money = money;
                    robo.stat_energy = energy;
                    robo.stat_ladders = ladders;
                    robo.stat_pillars = pillarcount;
                    robo.stat_parachutes = parachutes;
                    // Copied into the robot's existing arrays.
                    Array.Copy(inventory, robo.inventory, inventory.Length);
                    Array.Copy(ores, robo.ores, ores.Length);
                    robo.ores_amount = ores_amount;
                    robo.stats = stats;
                }
            }
            catch (Exception e)
            {
                last_save_error = e.Message;
                return false;
            }

            // Runs only after a successful read, once the file is closed.
            DiamondPosSmooth = world_diamond.ToWorldCoordinates();
            map_dirty = true;
            if (gui != null)
                gui.reset_camera = true;
            // Remembered as the last save, so the next start loads this file.
            setting_lastsave = name;
            SaveSettings();
            return true;
        }

        /// <summary>
        /// Shows the load error; before Init there is no GUI yet, so Init shows it.
        /// </summary>
        public void LoadError()
        {
            // Records the failure so Init can show it if the GUI does not exist yet.
            state = GameState.LoadError;
            if (gui != null)
                gui.ShowLoadError();
        }
        #endregion

        #region Drawing
        /// <summary>
        /// Null until Init. Update checks it before building the map.
        /// </summary>
        GraphicsDevice device;
        /// <summary>
        /// Taken at Init and again on resize. Project and the full map use it.
        /// </summary>
        Viewport viewport;
        WorldEffect fx;
        Texture2D tex_block;
        RockMesh rockmesh;
        IcoSphere sphere;
        VertexBuffer cube;
        /// <summary>
        /// One shake source shared by every rumbling rock and pillar. Each next() call gives a
        /// fresh offset.
        /// </summary>
        AniVibro rock_vibro = new AniVibro(16, 0.1f);

        /// <summary>
        /// Creates the GUI and loads the drawing resources and sounds. It then shows the load error
        /// if Load failed earlier, or the menu when there is no last save.
        /// </summary>
        public void Init(GraphicsDevice device, ContentManager content)
        {
            this.device = device;
            viewport = device.Viewport;

            gui = new RoboGUI();
            gui.Init(device, content);
            camera.Init(device);
            speech.Init(device, content);
            robo.Init(device, content);

            fx = new WorldEffect(device);
            tex_block = content.Load<Texture2D>("tex_block");
            rockmesh = new RockMesh();
            rockmesh.Init(device, content);
            sphere = new IcoSphere(0.5f, 1);
            sphere.Init(device, content);
            // A unit cube centred on the origin. DrawCube scales and moves it for walls, pillars,
            // dynamite, scanners and the U.F.O.
            var vertices = new List<ChunkVertexFormat>();
            Chunk.AddBox(vertices, new Vector3(-0.5f), new Vector3(0.5f), Color.White);
            cube = new VertexBuffer(device, typeof(ChunkVertexFormat), vertices.Count, BufferUsage.WriteOnly);
            cube.SetData(vertices.ToArray());

            snd_bclick = content.Load<SoundEffect>("bclick");
            snd_bam = content.Load<SoundEffect>("bam");
            snd_boom = content.Load<SoundEffect>("boom");
            snd_cash = content.Load<SoundEffect>("cash");
            snd_click = content.Load<SoundEffect>("click");
            snd_drop = content.Load<SoundEffect>("drop");
            snd_impact = content.Load<SoundEffect>("impact");
            snd_landing = content.Load<SoundEffect>("landing");
            snd_robocrush = content.Load<SoundEffect>("robocrush");
            snd_scream = content.Load<SoundEffect>("scream").CreateInstance();

            map_dirty = true;
            UpdateTilt();
            camera.LookAt = robo.PositionLate;
            // The camera jumps straight to the robot instead of easing in.
            camera.Update(true);

            if (state == GameState.LoadError)
                gui.ShowLoadError();
            else if (setting_lastsave.Length == 0)
                gui.ShowMenu();
        }

        public void CheckResize(GraphicsDevice device)
        {
            // Takes the new viewport and passes the size change to the camera and the GUI.
            viewport = device.Viewport;
            camera.Init(device);
            gui.Resize(device);
        }

        Vector3 Project(Vector3 position)
        {
            // Turns a world point into screen pixels with the current camera. Z holds the depth.
            return viewport.Project(position, camera.mtx_proj, camera.mtx_view, Matrix.Identity);
        }

        /// <summary>
        /// One pixel a cell: revealed cells in their kind's colour, the rest dark, the robot red.
        /// </summary>
        void UpdateMap()
        {
            // One pixel per column and one per row, from row 0 down to mine_bottom. Example: level
            // 1 has mine_bottom -45, so the texture is 64 by 46.
            int w = MINE_WIDTH, h = 1 - mine_bottom;
            // The texture is made again only when the height changes, which happens with a new
            // depth; the width is fixed.
            if (gui.tex_map == null || gui.tex_map.Height != h)
            {
                gui.tex_map?.Dispose();
                gui.tex_map = new Texture2D(device, w, h);
            }

            var data = new Color[w * h];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    // GetCell finds every one of these cells, because rows 0 to mine_bottom lie
                    // within the chunks that Reset and Load create.
                    var cell = GetCell(MINE_LEFT + x, -y);
                    Color color = new Color(20, 16, 12);
                    if (cell.Revealed)
                    {
                        switch ((BlockType)cell.BlockType)
                        {
                            case BlockType.Air: color = Color.Black; break;
                            case BlockType.Bedrock: color = Color.Gray; break;
                            case BlockType.Entity: color = Color.DarkGray; break;
                            case BlockType.Box: color = Color.Gold; break;
                            case BlockType.Dirt: color = cell.OreType > 0 ? ChunkData.ore_info[cell.OreType].color : new Color(125, 85, 45); break;
                            default: color = Color.SandyBrown; break;
                        }
                    }
                    data[y * w + x] = color;
                }
            }

            // The robot's pixel is written last, over its cell. Above the surface, ry is clamped
            // to row 0.
            int rx = robo.PositionWorld.GlobalX - MINE_LEFT, ry = Math.Max(0, -robo.PositionWorld.GlobalY);
            if (rx >= 0 && rx < w && ry < h)
                data[ry * w + rx] = Color.Red;

            gui.tex_map.SetData(data);
            map_dirty = false;
        }

        bool Near(Vector3 position)
        {
            // True within 30 units across and 20 up or down from the camera's smoothed target.
            // Gems and rocks farther away are not drawn.
            return Math.Abs(position.X - camera.LookAtSmooth.X) < 30 && Math.Abs(position.Y - camera.LookAtSmooth.Y) < 20;
        }

        bool IsRevealed(WorldPosition pos)
        {
            var block = pos.GetBlock();
            // A null block counts as revealed.
            return block == null || block.Revealed;
        }

        void DrawCube(GraphicsDevice device, Matrix world, Color color)
        {
            fx.WorldMatrix = world;
            fx.ApplyColored(color);
            device.SetVertexBuffer(cube);
            device.DrawPrimitives(PrimitiveType.TriangleList, 0, 12);
        }

        void DrawSphere(GraphicsDevice device, Vector3 position, float size, Color color)
        {
            fx.WorldMatrix = Matrix.CreateScale(size) * Matrix.CreateTranslation(position);
            fx.ApplyPlain(color);
            sphere.Render(device);
        }

        /// <summary>
        /// Draws the 3D scene first (back wall, outer walls, chunks, entities, effects, robot),
        /// then the 2D layers: speech bubble, floating texts, GUI and the full map.
        /// </summary>
        public void Render(GraphicsDevice device)
        {
            // First, since it switches render targets.
            speech.UpdateData(device);

            device.BlendState = BlendState.Opaque;
            device.DepthStencilState = DepthStencilState.Default;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.LinearWrap;
            fx.SetCamera(camera);
            fx.Texture = tex_block;

            // Back wall: 10x10 quads behind the mine and its walls.
            for (int x = MINE_LEFT - 20; x < MINE_LEFT + MINE_WIDTH + 20; x += 10)
            {
                // Quads every 10 units, from 20 columns left of the mine to 20 right of it, and
                // from the surface down to 20 below mine_bottom.
                for (int y = 0; y > mine_bottom - 20; y -= 10)
                {
                    fx.WorldMatrix = Matrix.CreateTranslation(x - 0.5f, y - 9.5f, 0);
                    fx.ApplyColored(new Color(60, 45, 35));
                    rockmesh.Render(device);
                }
            }

            // Walls beside and below the mine.
            var wall_color = new Color(80, 80, 85);
            // Each side wall runs from y 20.5 down to mine_bottom - 19.5. Example: level 1 gives
            // height 85, from 20.5 down to -64.5.
            float height = 40 - mine_bottom;
            // The left wall spans MINE_LEFT - 20.5 to MINE_LEFT - 0.5, ending at the outer edge of
            // column -32. The right wall runs from 31.5, the outer edge of column 31, to 51.5.
            DrawCube(device, Matrix.CreateScale(20, height, 1) * Matrix.CreateTranslation(MINE_LEFT - 10.5f, 20.5f - height / 2, 0), wall_color);
            DrawCube(device, Matrix.CreateScale(20, height, 1) * Matrix.CreateTranslation(MINE_LEFT + MINE_WIDTH + 9.5f, 20.5f - height / 2, 0), wall_color);
            // The bottom wall spans all 64 columns and sits directly under the last chunk row:
            // from -mine_rows + 0.5 down 20 units.
            DrawCube(device, Matrix.CreateScale(MINE_WIDTH, 20, 1) * Matrix.CreateTranslation(MINE_LEFT + MINE_WIDTH / 2 - 0.5f, -mine_rows - 9.5f, 0), wall_color);

            fx.WorldMatrix = Matrix.Identity;
            fx.ApplyColored(Color.White);
            // Only chunks whose bounds meet the camera frustum are drawn.
            foreach (var chunk in chunks)
                if (camera.Frustum.Intersects(chunk.bounds))
                    chunk.Render(device);

            foreach (var gem in gems)
                if (Near(gem.Position) && IsRevealed(gem.PositionWorld))
                    DrawSphere(device, gem.Position + Vector3.UnitZ * 0.55f, 0.35f + gem.random * 0.05f, gem.color);

            foreach (var rock in rocks)
            {
                // A rock is shown when its cell is revealed or while it falls, so a falling rock
                // stays visible as it drops through hidden cells.
                if (!Near(rock.Position) || !(IsRevealed(rock.PositionWorld) || rock.falling))
                    continue;
                // Only rumbling rocks that are not static shake, by a fresh offset from the shared
                // vibro on each call.
                var shake = rock.IsRumbling && !rock.Static ? new Vector3(rock_vibro.next(), rock_vibro.next(), 0) : Vector3.Zero;
                DrawSphere(device, rock.Position + shake, 0.95f, new Color(115, 110, 105));
            }

            foreach (var pillar in pillars)
            {
                var shake = pillar.IsRumbling && !pillar.Static ? new Vector3(rock_vibro.next(), 0, 0) : Vector3.Zero;
                DrawCube(device, Matrix.CreateScale(0.25f, 1, 0.25f) * Matrix.CreateTranslation(pillar.Position + shake), new Color(150, 110, 70));
            }

            foreach (var dynamite in dynamites)
            {
                // Size-2 dynamite is drawn 1.5 times larger, and pulsing.val scaled by 0.15 makes
                // it throb.
                float scale = (dynamite.size == 2 ? 1.5f : 1f) * (1 + dynamite.pulsing.val * 0.15f);
                DrawCube(device, Matrix.CreateScale(0.2f * scale, 0.4f * scale, 0.2f * scale) * Matrix.CreateTranslation(dynamite.Position - Up * 0.3f), Color.Red);
            }

            foreach (var scanner in scanners)
            {
                DrawCube(device, Matrix.CreateScale(0.5f, 0.5f, 0.2f) * Matrix.CreateTranslation(scanner.Position), Color.DimGray);
                // The cube is first moved down by half so that its top end sits at the origin,
                // then thinned and rotated by angle. The needle therefore swings from its top,
                // placed slightly in front of the scanner body.
                DrawCube(device, Matrix.CreateTranslation(0, -0.5f, 0) * Matrix.CreateScale(0.05f, 0.4f, 0.05f) * Matrix.CreateRotationZ(scanner.angle) * Matrix.CreateTranslation(scanner.Position + Vector3.UnitZ * 0.15f), Color.Red);
            }

            // The diamond is drawn once it is carried or once its cell is revealed.
            if (robo.stat_hasdiamond || IsRevealed(world_diamond))
                DrawSphere(device, DiamondPosSmooth + Vector3.UnitZ * 0.3f, 0.5f, Color.Cyan);

            // The U.F.O. the robot falls from.
            DrawCube(device, Matrix.CreateScale(3, 0.5f, 1.5f) * Matrix.CreateTranslation(robo.position_spawn.GlobalX, 16, 0), Color.Silver);
            DrawSphere(device, new Vector3(robo.position_spawn.GlobalX, 16.3f, 0), 1.2f, Color.LightBlue);

            foreach (var p in particles)
                DrawSphere(device, p.position, p.size, p.color);

            // Set back to the block texture before the robot draws with fx.
            fx.Texture = tex_block;
            robo.Render(device, fx, speech.Visible);

            if (Tutorial)
            {
                var dir = DiamondPosSmooth - robo.PositionLate;
                // Skipped at zero length, because normalizing a zero vector gives NaN.
                if (dir.LengthSquared() > 0)
                    Trace.Add(robo.PositionLate + Up * 0.5f + Forward * 0.6f, Vector3.Normalize(dir) * 2, Color.Red);
            }

            // 2D
            var head = Project(robo.PositionLate + Up * 1.1f);
            // The bubble is anchored above the robot's head in screen space.
            speech.Render(device, new Vector2(head.X, head.Y));

            gui.batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.LinearClamp, null, null, null, Matrix.CreateScale(RoboGUI.Scale));
            foreach (var tf in textfloats)
            {
                // Divided by Scale because the batch's transform multiplies by Scale again.
                var screen = Project(tf.position) / RoboGUI.Scale;
                GUIElement.RenderText(gui.batch, gui.font, tf.text, (int)screen.X, (int)screen.Y, GUIElement.AlignmentType.CenterX, Color.Yellow);
            }
            gui.batch.End();

            gui.Render(device);

            if (map_visible && gui.tex_map != null)
            {
                // The largest scale that fits within 90% of the width and 80% of the height.
                // Example: 64 by 46 on 1280 by 720 gives min(18, 12.5) = 12.5.
                float scale = Math.Min(viewport.Width * 0.9f / gui.tex_map.Width, viewport.Height * 0.8f / gui.tex_map.Height);
                var rect = new Rectangle((int)(viewport.Width - gui.tex_map.Width * scale) / 2, (int)(viewport.Height * 0.05f), (int)(gui.tex_map.Width * scale), (int)(gui.tex_map.Height * scale));
                // PointClamp and no transform keep each map pixel a sharp square at screen size.
                gui.batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, null, null, null);
                gui.batch.Draw(gui.tex_map, rect, Color.White);
                GUIElement.RenderText(gui.batch, gui.font, Texter.Current.txt[Texter.TX_TAPEXIT], viewport.Width / 2, rect.Bottom + 8, GUIElement.AlignmentType.CenterX, Color.White);
                gui.batch.End();
            }
        }
        #endregion
    }
}

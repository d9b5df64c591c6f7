using System;
#if ANDROID
using Android.OS;
using Android.Widget;
#endif
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    class Robo
    {
        const float ENERGY_COST_MOVE = 1.0f;
        const float ENERGY_COST_DRILL_PERSECOND = 10.0f;

        public const int ITEM_NONE = 0;

        public const int ITEM_DYN1 = 1;
        public const int ITEM_DYN2 = 2;
        public const int ITEM_SCANNER = 3;
        public const int ITEM_MAX = ITEM_SCANNER + 1;

        public static int[] item_costs = new int[]
        {
            0,
            1000,
            3000,
            500,
        };

        public float cfg_drilspeed = 5.0f;
        public float cfg_lamprange = 4.0f;
        public int cfg_maxladders = 10;
        public int cfg_maxpilars = 10;
        public int cfg_maxstorage = 10;
        public float cfg_energymax = 256.0f;


        //CONFIG -- these values are configured per battery/storage/sensor/drill level

        public float tilt = 0.5f;

        // configure levels
        public int LevelDrill
        {
            get { return lvl_drill; }
            set
            {
                lvl_drill = value;
                UpdateLevels();
            }
        }
        public int LevelSensor
        {
            get { return lvl_sensor; }
            set
            {
                lvl_sensor = value;
                UpdateLevels();
            }
        }
        public int LevelStorage
        {
            get { return lvl_storage; }
            set
            {
                lvl_storage = value;
                UpdateLevels();
            }
        }
        public int LevelBattery
        {
            get { return lvl_battery; }
            set
            {
                lvl_battery = value;
                UpdateLevels();
            }
        }


        public int LevelParachute
        {
            get { return lvl_parachute; }
            set
            {
                lvl_parachute = value;
                UpdateLevels();
            }
        }
        


        int lvl_drill = 0, lvl_sensor = 0, lvl_storage = 0, lvl_battery = 0;
        int lvl_parachute = 0;
        public int cfg_parachutes = 0;

        //climb along the ladder until it ends
        public void InstantLadder(int ydir)
        {
            // The loop stops when the ladder ends, when a move kills the robot through running
            // out of energy, or when Move does not move it (falling, or no ladder to climb from).
            while (PositionWorld.IsLadder(0, ydir))
            {
                int y = PositionWorld.GlobalY;
                Move(0, ydir);
                if (IsDead || PositionWorld.GlobalY == y)
                    break;
            }

            // At surface level 0, one extra step onto the ladder start lifts the robot into the
            // above-ground area, where the ore cash-in in MoveBlockPosition runs.
            if (ydir > 0 && !IsDead && PositionWorld.GlobalY == 0 && PositionWorld.IsLadder(0, 0))
                Move(0, ydir);
        }

        //upgrade prices/values
        public int[] upgrade_costs = new int[5];
        /// <summary>
        /// The upgrade levels are the only source of these limits and prices, so every Level setter
        /// calls this. Sensor cost grows with the square of the level: level 3 costs 220 + 200*9 =
        /// 2020. Battery level 2 gives 150 + 2*150 = 450 max energy.
        /// </summary>
        void UpdateLevels()
        {
            cfg_energymax = 150 + lvl_battery * 150;

            cfg_maxladders = 10 + lvl_storage * 4;
            cfg_maxpilars = 5 + lvl_storage * 2;
            // cfg_maxstorage is the ore capacity that AddOreToStorage checks against ores_amount.
            cfg_maxstorage = 10 + lvl_storage * 5;

            cfg_lamprange = 2 + lvl_sensor * 0.5f;

            cfg_drilspeed = 1 + lvl_drill * 0.75f;

            cfg_parachutes = lvl_parachute;

            //upgrades

            upgrade_costs[0] = 100 + 300 * lvl_battery;
            upgrade_costs[1] = 120 + 200 * lvl_storage;
            upgrade_costs[2] = 220 + 200 * (lvl_sensor * lvl_sensor);
            upgrade_costs[3] = 160 + 300 * lvl_drill;
            upgrade_costs[4] = 5000 + 5000 * lvl_parachute;

        }


        //Statistics
        internal class Statistics
        {

            public const int STAT_MAXDEPTH = 0;
            public const int STAT_CRUSHED = 1;
            public const int STAT_FALLEN = 2;
            public const int STAT_DIGGED = 3;
            public const int STAT_OUTOFENERGY = 4;
            public const int STAT_MONEY = 5; // how much money robo digged
            public const int STAT_HIGHESTDROP = 6;
            public const int STAT_EXPLODED = 7;
            public const int STAT_SPENT = 8;

            public const int STAT_MAX = 9;

            public void UpdateMaxDepth(int depth)
            {
                // Only negative depths, meaning below the surface, are recorded. They are stored
                // as positive numbers, so -12 records 12.
                if (depth < 0)
                {
                    depth = -depth;

                    if (depth > current[STAT_MAXDEPTH])
                        current[STAT_MAXDEPTH] = depth;

                    if (depth > alltime[STAT_MAXDEPTH])
                        alltime[STAT_MAXDEPTH] = depth;
                }
            }

            //statistic callbacks
            public void AddDeathCrushed()
            {

                current[STAT_CRUSHED]++;
                alltime[STAT_CRUSHED]++;
            }
            public void AddDeathFallen()
            {

                current[STAT_FALLEN]++;
                alltime[STAT_FALLEN]++;
            }
            public void AddDeathExploded()
            {

                current[STAT_EXPLODED]++;
                alltime[STAT_EXPLODED]++;
            }
            public void AddDeathEnergy()
            {

                current[STAT_OUTOFENERGY]++;
                alltime[STAT_OUTOFENERGY]++;
            }
            public void AddDigged()
            {

                current[STAT_DIGGED]++;
                alltime[STAT_DIGGED]++;
            }
            public void AddMoney(int val)
            {

                current[STAT_MONEY] += val;
                alltime[STAT_MONEY] += val;
            }
            public void AddSpent(int val)
            {

                current[STAT_SPENT] += val;
                alltime[STAT_SPENT] += val;
            }
            public void UpdateHighestDrop(int fallcount_blocks)
            {

                if (fallcount_blocks > current[STAT_HIGHESTDROP])
                    current[STAT_HIGHESTDROP] = fallcount_blocks;

                if (fallcount_blocks > alltime[STAT_HIGHESTDROP])
                    alltime[STAT_HIGHESTDROP] = fallcount_blocks;
            }

            public int[] current = new int[STAT_MAX];
            public int[] alltime = new int[STAT_MAX];

            public Statistics()
            {

            }

            public void Save(System.IO.Stream fs)
            {
                // Layout is one count byte, then a current/alltime pair of 4-byte ints per stat,
                // in BitConverter's native byte order. Load reads the same layout. The count is
                // cast to a byte, so it only holds while STAT_MAX stays at 255 or below.
                fs.WriteByte((byte)current.Length);
                for (int a = 0; a < current.Length; a++)
                {
                    fs.Write(BitConverter.GetBytes(current[a]), 0, 4);
                    fs.Write(BitConverter.GetBytes(alltime[a]), 0, 4);
                }
            }

            public void Load(System.IO.Stream fs)
            {
                // The count byte comes first so a file written with fewer stats loads without
                // error. Missing entries stay zero, because everything is cleared before reading.
                // ReadByte returns -1 at end of stream, which skips the loop and leaves all stats
                // at zero.
                var block_count = fs.ReadByte();
                for (int a = 0; a < current.Length; a++)
                    current[a] = alltime[a] = 0;

                // A count larger than STAT_MAX would index past the arrays and throw, so the count
                // must never exceed the array length. The return value of Read is not checked, so
                // a short stream leaves leftover bytes in the buffer.
                for (int a = 0; a < block_count; a++)
                {
                    var stream_buff = new byte[8];
                    fs.Read(stream_buff, 0, 8);
                    current[a] = BitConverter.ToInt32(stream_buff, 0);
                    alltime[a] = BitConverter.ToInt32(stream_buff, 4);
                }
            }
            
        }

        //STATS
        public float stat_energy = 256.0f;
        public int stat_parachutes = 0;
        public int stat_pillars = 10;
        public int stat_ladders = 10;
        public int stat_money = 1000;
        public bool stat_hasdiamond = false;
        public int[] ores = new int[ChunkData.ORETYPE_MAX];
        public int ores_amount = 0;
        public int[] inventory = new int[ITEM_MAX];
        public Statistics stats = new Statistics();
        public Statistics stats_alltime = new Statistics();


        public int autorun_x = 0, autorun_y = 0;


        public bool IsDead = false;

        public WorldPosition PositionWorld;
       

        public Robo()
        {
            ResetToZero();
        }

        //resets helith and digging upgrade
        public void ResetToZero()
        {
            LevelBattery = 0;
            LevelDrill = 0;
            LevelSensor = 0;
            LevelStorage = 0;
            LevelParachute = 0;
            stat_hasdiamond = false;

            stats = new Statistics();

            for (int a = 0; a < ITEM_MAX; a++)
                inventory[a] = 0;

            stat_money = 1000;


        }
        public void Reset()
        {
            //reset helith and find robo spawn block
            stat_hasdiamond = false;
            // Refills use the current cfg values, so the levels must already be set before Reset
            // is called.
            stat_energy = cfg_energymax;
            stat_parachutes = cfg_parachutes;
            IsDead = false;
            is_moving = false;
            is_falling = false;
            freefall = parachute_active = false;
            drilling = false;
            dir = 0;

            //find robo start block (pick robo on one of ground blocks)
            int spawnoffset = 0;
            var pos = new WorldPosition(0, 0);
            var spawn_block = pos.GetBlock();
            // Searches outward from x = 0, checking +offset then -offset, until a walkable ground
            // block is found. If no such block exists at any x, this loop never ends.
            if (spawn_block == null || !spawn_block.CanWalkAbove)
                //if the first x0 is not walkable search for someone
                while (true)
                {
                    //check if it's not walkable
                    pos = new WorldPosition(spawnoffset, 0);
                    spawn_block = pos.GetBlock();
                    if (spawn_block != null && spawn_block.CanWalkAbove)
                        break;
                    pos = new WorldPosition(-spawnoffset, 0);
                    spawn_block = pos.GetBlock();
                    if (spawn_block != null && spawn_block.CanWalkAbove)
                        break;

                    spawnoffset++;
                }
            position_spawn = new WorldPosition(pos.GlobalX, 1); // define spawn block

            // The robot spawns high above ground at y = 15 and falls down to the block that was
            // found. instant snaps the drawn position so the fall does not start with a lerp.
            SetGlobalPosition(pos.GlobalX, 15, true);

            //reset storage
            for (int a = 0; a < ChunkData.ORETYPE_MAX; a++)
                ores[a] = 0;

            //reset inventory
            for (int a = 0; a < ITEM_MAX; a++)
                inventory[a] = 0;


        }
        public void PlaceScanner()
        {
            if (inventory[ITEM_SCANNER] > 0)
            {
                World.Current.AddScanner(PositionWorld);
                inventory[ITEM_SCANNER]--;
            }
        }
        public void PlaceDynamite(int item)
        {
            if (is_falling || IsDead)
                return;

            if (inventory[item] > 0)
            {
                var block = PositionWorld.GetBlock();

                //plant it into undestroyable block
                if (block == null || block.Moveable)
                {
                    World.Current.speech.SetText(Texter.TX_RUNRUN, World.Current.save_roboname);   /*You place a bomb*/
                    World.Current.AddDynamite(PositionWorld, item);
                    inventory[item]--;
                }
            }
        }
        public void PlaceLadder()
        {
            // Ladders and pillars can only be placed at or below the surface.
            if (is_falling || IsDead || PositionWorld.GlobalY > 0)
                return;

            if (stat_ladders <= 0)
            {
                World.Current.speech.Text = Texter.Current.txt[Texter.TX_NOLADDERS];
                return;
            }
            var type = PositionWorld.GetBlockType();

            if (type == ChunkData.BLOCK_AIR || type == ChunkData.BLOCK_PILLAR)
            {
                World.Current.PlayClick();

                PositionWorld.Chunk.AddLadder(PositionWorld);
                stat_ladders--;
            }

        }
        public void PlacePillar()
        {
            if (is_falling || IsDead || PositionWorld.GlobalY > 0)
                return;

            // Standing in a pillar cell picks the pillar back up instead of placing one.
            // The count is capped at cfg_maxpilars, so a pickup at the cap is lost.
            var block = PositionWorld.GetBlock();
            if (block != null)
                if (block.BlockType == ChunkData.BLOCK_PILLAR || block.BlockType == ChunkData.BLOCK_PILLAR_LADDER)
                {
                    //pick up pilar
                    if (PositionWorld.Chunk.RemovePillar(PositionWorld))
                        if (stat_pillars < cfg_maxpilars)
                            stat_pillars++;
                    return;
                }

            if (stat_pillars <= 0)
            {
                World.Current.speech.Text = Texter.Current.txt[Texter.TX_NOPILLARS];
                return;
            }

            var ground = PositionWorld.GetBlock(0, -1);
            if (ground != null && ground.Solid)
            {
                var type = PositionWorld.GetBlockType();

                if (type == ChunkData.BLOCK_AIR || type == ChunkData.BLOCK_LADDER)
                {
                    World.Current.PlayClick();

                    PositionWorld.Chunk.AddPillar(PositionWorld);
                    stat_pillars--;
                }

            }


        }
        void MoveBlockPosition(int relx, int rely, bool use_energy)
        {
            //spotreba energie
            if (use_energy)
            {
                // Costs 1 energy per block in each axis. Sideways moves over air also subtract 1
                // more in Move, so such a step costs 2.
                stat_energy -= Math.Abs(ENERGY_COST_MOVE * relx) + Math.Abs(ENERGY_COST_MOVE * rely);

                //umrtie vycerpanim baterky
                if (stat_energy <= 0 && !IsDead)
                {
                    World.Current.speech.SetText(Texter.TX_NOENERGY);
                    IsDead = true;
                    stats.AddDeathEnergy();
                }
            }

            // The diamond marker takes the position from before this move. It is skipped once the
            // robot is dead, so the marker stays at the death spot.
            if (stat_hasdiamond && !IsDead)
                World.Current.world_diamond = PositionWorld;

            PositionWorld.Move(relx, rely);

            //landing platform
            if (PositionWorld.GlobalY == 5)
            {
                World.Current.PlayLanding();
            }
            else
                if (PositionWorld.GlobalY == 2 && !World.Current.Tutorial)
            {
                World.Current.speech.TextID = Texter.TX_LETSGO;
            }

            is_moving = true;

            //reveal around robo (lamp and vis)
            int lampsize1 = (int)Math.Ceiling(cfg_lamprange);
            int lampsize2 = lampsize1 * 2;
            // revealline1 starts at the bottom of the column and is moved up one row per inner
            // step, so it has to be recreated for every column.
            for (int a = 0; a <= lampsize2; a++)
            {
                var revealline1 = PositionWorld.GetRelativePosition(-lampsize1 + a, -lampsize1);
                for (int b = 0; b <= lampsize2; b++)
                {
                    revealline1.SetRevealed(true);
                    revealline1.Move(0, 1);
                }
            }

            //update ores handling
            if (PositionWorld.GlobalY > 0)
            {
                //full robo up

                FillAtTop();
                //spocitanie penazi za miner
                int total_gain = 0;
                for (int a = 0; a < ChunkData.ORETYPE_MAX; a++)
                {
                    // Ore index a is priced from ore_info[a + 1], because ore type 0 means no ore.
                    // AddOreToStorage uses the same shift with ore_type - 1.
                    int ore_depth_value = (int)(ores[a] * ChunkData.ore_info[a + 1].value);
                    total_gain += ore_depth_value;
                    stat_money += ore_depth_value;
                    stats.AddMoney(ore_depth_value);
                    ores[a] = 0;
                }
                ores_amount = 0;


                if (total_gain > 0)
                {
                    World.Current.speech.SetText(Texter.TX_EARNED, total_gain.ToString());
                    World.Current.PlayCash();
                }

                // The diamond only counts once the robot reaches the surface. The flag is cleared
                // so the next level is triggered once.
                if (stat_hasdiamond)
                {
                    //if celebration done, go next level
                    World.Current.NextLevel();
                    stat_hasdiamond = false;

                }
            }

            // update stats about depth
            stats.UpdateMaxDepth(PositionWorld.GlobalY - 1);

        }
        public void FillAtTop()
        {
            //full up robotek
            stat_energy = cfg_energymax;
            stat_ladders = cfg_maxladders;
            stat_pillars = cfg_maxpilars;
            stat_parachutes = cfg_parachutes;
        }

        public void UpdateTilt()
        {
            World.Current.camera.SetRotationY(dir * tilt);
        }


        /// <summary>
        /// signals the robot to do something
        /// </summary>
        /// <param name="x">forward(+1), back(-1), backward wall(0)</param>
        /// <param name="y">forward up (+1), forward down(-1), </param>
        public void Move(int x, int y)
        {

            // The camera tilts even when the move is then refused because the robot is falling or
            // dead.
            if (x != 0)
                World.Current.camera.SetRotationY(-x * tilt);

            if (is_falling || IsDead)
            {
                return;
            }

            drilling = false;

            if (x != 0)
                if (PositionWorld.GetBlockType(x, 0) <= 0)
                {
                    //above air (stack)
                    stat_energy -= 1;
                    MoveBlockPosition(x, 0, true);
                }
                else
                {

                    //attempt to move

                    var block = PositionWorld.GetBlock(x, 0);

                    //move when free space
                    if (block == null || block.Moveable)
                    {
                        MoveBlockPosition(x, 0, true);
                    }
                    else
                        //drill into wall
                        if (block != null && block.Drillable)
                    {

                        drills_sideways = true;
                        drill_dir_y = 1;

                        drilling = true;
                        drilling_current = PositionWorld.GetRelativePosition(x, 0);
                    }

                }



            // dir is set after the sideways step, so a drill started in this call continues in
            // this direction once the block breaks.
            if (x < 0)
                dir = -1;
            if (x > 0)
                dir = 1;

            if (y != 0)
            {
                //attempt to move up or down
                var block = PositionWorld.GetBlock(0, y);

                //if drillable,drill it
                if (block != null && block.Drillable)
                {
                    drills_sideways = false;
                    drill_dir_y = y;

                    drilling = true;
                    drilling_current = PositionWorld.GetRelativePosition(0, y);

                    return;
                }

                if (y > 0)
                {
                    //up
                    //check free space or globalY=0 (because there is limbus)
                    if (block == null || block.Moveable)
                    {
                        // Moving up places a ladder first. The robot then only rises if it stands
                        // on a ladder, with or without a pillar, so with no ladders left it stays put.
                        PlaceLadder();

                        //check if you can move here (only when on platform or ladder)
                        var type = PositionWorld.GetBlockType();  //check on current block
                        if (type == ChunkData.BLOCK_LADDER || type == ChunkData.BLOCK_PILLAR_LADDER)
                            MoveBlockPosition(0, y, true);
                    }
                }
                else
                {
                    //down
                    //free space = free fall nebo GlobalY=0 --- free fall only from platforms
                    if (block == null || block.Moveable)
                        MoveBlockPosition(0, y, true);
                }

            }

        }


        public void AddOreToStorage(int ore_type)
        {
            // When storage is full, extra ore is dropped with only a message. The second check
            // below warns on the pickup that fills it.
            if (ores_amount >= cfg_maxstorage)
            {
                World.Current.speech.SetText(Texter.TX_OREWASTED);
                return;
            }

            ores[ore_type - 1]++;
            ores_amount++;

            if (ores_amount >= cfg_maxstorage)
            {
                World.Current.speech.SetText(Texter.TX_OREFULL);
            }
        }


        public float rotation = 0;

        public Matrix mtx_world = Matrix.Identity;
        public Vector3 Position = Vector3.Zero;
        public Vector3 PositionLate = Vector3.Zero;



        public bool IsTop { get { return PositionWorld.GlobalY > 0; } }

        public float RoboEnergyPercent { get { return stat_energy / cfg_energymax * 100f; } }


        //Vertical Pos
        public LerpVector pos_body = new LerpVector(Vector3.Zero, 0.7f);
        public LerpVector pos_head = new LerpVector(Vector3.Zero, 0.8f);
        public LerpVector pos_foot = new LerpVector(Vector3.Zero, 0.7f);

        Vector3 offset_body = World.Up * 0.3f;
        Vector3 offset_head = World.Up * 0.65f;
        Vector3 offset_foot = World.Up * 0.05f;

        //Horizontal Pos
        public LerpVector pos_foot1 = new LerpVector(Vector3.Zero, 0.7f);
        public LerpVector pos_foot2 = new LerpVector(Vector3.Zero, 0.7f);

        //Vertical Pos
        Vector3 offset_head_relative = World.Up * 0.35f;
        Vector3 offset_body_relative = World.Up * 0.27f;

        //Horizontal Pos
        Vector3 offset_foot1 = World.Up * 0.07f + World.Forward * 0.1f;
        Vector3 offset_foot2 = World.Up * 0.07f - World.Forward * 0.1f;



        int dir = 1;
        AniTickerSimple drillticker = new AniTickerSimple(10);
        public AniTickerUpDown danceticker = new AniTickerUpDown(5);
        AniTickerUpDown drillrotz = new AniTickerUpDown(5);
        AniTickerUpDown drillroty = new AniTickerUpDown(5);
        AniTicker360 feetrot = new AniTicker360(5);


        public void Update(float seconds)
        {


            danceticker.Update(seconds);


            if (is_falling)
            {
                autorun_x = autorun_y = 0; // stop autorun

                //falling speed

                if (!parachute_active)
                    falling_counter += seconds * 10.0f;
                else
                    falling_counter += seconds * 2.5f;

                // Each whole unit in falling_counter moves the robot down one block, and the
                // fraction is kept for the next frame. Without a parachute the rate is 10 blocks
                // per second, so a 0.25 s frame moves 2 blocks with 0.5 carried over. With a
                // parachute the rate is 2.5 blocks per second.
                while (falling_counter > 1)
                {
                    MoveBlockPosition(0, -1, false);

                    //detect robo stacks on something
                    var below = PositionWorld.GetBlock(0, -1);

                    falling_counter -= 1;

                    if (below == null || !below.CanWalkAbove)  //is x-ray air block? continue falling
                    {

                        // Only blocks fallen at or below the surface count toward a fatal drop, so
                        // falling onto the landing platform from the spawn height never kills.
                        if (PositionWorld.GlobalY <= 0)
                            falling_blockcount++;

                        // The test uses == rather than >=, so the scream and the freefall flag
                        // trigger once, on the third block. freefall then stays set until landing.
                        if (falling_blockcount == 3)
                        {
                            freefall = true;
                            if (!parachute_active)
                            {
                                World.Current.speech.SetText(Texter.TX_AAAH);
                                World.Current.PlayScream();
                            }
                        }

                    }
                    else
                    {
                        //stack at bottom

                        //update position
                        PositionLate = Position = PositionWorld.ToWorldCoordinates() - World.Up * (0.5f + falling_counter);

                        World.Current.AddFloorPuff(PositionWorld, 0.01f);
                        World.Current.StopScream();
                        World.Current.PlayDrop();

                        is_falling = false;
                        falling_counter = 0;

                        //death falling
                        if (freefall && !parachute_active)
                        {
                            World.Current.AddFloorExplosion(PositionWorld);
                            World.Current.PlayRoboCrush();

                            IsDead = true;
                            stats.AddDeathFallen();
                        }

                        // These reset after the death check, so a parachute opened at any point
                        // during the fall saves the robot on this landing.
                        parachute_active = false;
                        freefall = false;

                        //update stats
                        stats.UpdateHighestDrop(falling_blockcount);
                    }
                }
            }
            else
            {


                //drilling block

                if (drilling)
                {
                    //spotreba energie
                    stat_energy -= ENERGY_COST_DRILL_PERSECOND * seconds;

                    //umrtie vycerpanim baterky
                    if (stat_energy <= 0)
                    {
                        World.Current.speech.SetText(Texter.TX_NOENERGY);
                        drilling = false;
                        IsDead = true;
                        stats.AddDeathEnergy();
                    }
                    else
                    {
                        drillticker.Update(seconds);
                        drillrotz.Update(seconds);
                        drillroty.Update(seconds);
                        //drilling					
                        var block = drilling_current.GetBlock();
                        if (block != null)
                        {

                            // Harder ores drill slower: speed is divided by OreType*0.5, so ore
                            // type 4 takes twice as long as plain rock. Type 1 divides by 0.5 and
                            // so drills faster than plain rock.
                            float ore_addhardness = block.OreType * 0.5f;

                            //tuning speed
                            if (ore_addhardness > 0)
                                block.health -= seconds * cfg_drilspeed / (ore_addhardness);
                            else
                                block.health -= seconds * cfg_drilspeed;

                            //drilling finished
                            if (block.health <= 0)
                            {
                                //we distroy the block

                                stats.AddDigged();

                                World.Current.PlayBam();
                                World.Current.AddBlockExplosion(drilling_current);


                                drilling_current.SetBlockType(ChunkData.BLOCK_AIR, 0, 0);

                                // Sideways drilling steps into the freshly cleared cell. Drilling
                                // downward starts a fall instead, and drilling upward only clears
                                // the block.
                                if (drills_sideways)  //continue drilling
                                    Move(dir, 0); 
                                else
                                    if (drill_dir_y < 0)    //trigger fall
                                    StartFalling();
                            }

                        }
                        else
                            //no block to drill - did it died?
                            drilling = false;
                    }

                }
                else
                {
                    drillticker.Reset();
                    drillrotz.Reset();
                    drillroty.Reset();
                }

                //fall on unit is x-ray block below feet
                var block_below = PositionWorld.GetBlock(0, -1);
                // The robot falls only when there is no support below and the current cell allows
                // falling, which ladders, for example, can prevent.
                if (block_below == null || !block_below.CanWalkAbove)
                {

                    //fall down
                    //      OR
                    //fall to the depth

                    var block_current = PositionWorld.GetBlock();
                    if (block_current == null || block_current.FallFromHere)
                        StartFalling();

                }
                else
                    //fall off
                    is_falling = false;
            }

            //autorun handler
            if (autorun_x != 0)
            {
                var poz = PositionWorld.GetRelativePosition(autorun_x, 0);
                var block = poz.GetBlock();
                if (block == null || block.Moveable)
                {
                    Move(autorun_x, 0);
                }
                else
                {
                    //collision
                    autorun_x = 0;
                }
            }
            else if (autorun_y != 0)
            {
                var poz = PositionWorld.GetRelativePosition(0, autorun_y);
                var block = poz.GetBlock();

                // Unlike the horizontal case, a null block stops vertical autorun, so vertical
                // autorun never runs into an empty cell.
                if (block != null && block.Moveable)
                {
                    Move(0, autorun_y);
                }
                else
                {
                    //collision
                    autorun_y = 0;
                }
            }

            //update positions
            Position = PositionWorld.ToWorldCoordinates() - World.Up * (0.5f + falling_counter);
            // Keeps 80% of the previous drawn position each frame, giving a lagging follow. The
            // gap to Position also serves as the speed that stops the moving state and drives the
            // foot animation.
            PositionLate = Vector3.Lerp(Position, PositionLate, 0.8f);
            pos_foot.Update(PositionLate);

            if (IsDead)
            {
                dir = 0;
                if (stat_hasdiamond)
                    stat_hasdiamond = false;
                stat_energy = 0;

                //"perspective effect" instant movement - feet are little late comparing to body
                pos_foot1.Update(PositionLate);
                pos_foot2.Update(PositionLate);

                //set on top the foot no offset = looks nicer
                pos_body.Update(pos_foot);
                // When dead, the parts stack with the foot offset only, so the robot collapses
                // flat instead of standing.
                pos_head.Update(pos_body + offset_foot);

            }
            else
            {
                pos_foot1.Update(PositionLate + offset_foot1);
                pos_foot2.Update(PositionLate + offset_foot2);

                //set on top the foot no offset = looks nicer
                pos_body.Update(pos_foot + offset_body_relative + (World.Up * danceticker.val * 0.01f));
                pos_head.Update(pos_body + offset_head_relative + (World.Up * danceticker.val * 0.02f));
            }

            //signal moving
            float speed = (PositionLate - Position).Length();
            if (speed < 0.01f)
                is_moving = false;

            feetrot.Update(speed * 0.1f);
        }


        public int falling_blockcount = 0;
        public bool freefall = false;
        public bool parachute_active = false;

        public void OpenParachute()
        {
            if (parachute_active)
                return;
            parachute_active = true;

            World.Current.speech.Text = "";
            World.Current.StopScream();

            // No count check is made here, so callers must make sure stat_parachutes is above 0
            // before calling. Repeat calls during one fall are ignored.
            stat_parachutes--;

        }

        /// <summary>
        /// Drilling is cancelled and the counters start from zero, so the fatal drop is measured
        /// from this point.
        /// </summary>
        public void StartFalling()
        {
            is_falling = true;
            falling_counter = 0;
            falling_blockcount = 0;
            drilling = false;
        }

        public void SetGlobalPosition(int x, int y, bool instant)
        {
            PositionWorld = new WorldPosition(x, y);
            Position = PositionWorld.ToWorldCoordinates();

            if (instant)
                PositionLate = Position;
        }

        ModelEx model_robo_head;
        ModelEx model_robo_body;
        ModelEx model_robo_drillbody;
        ModelEx model_robo_drillhead;

        ModelEx model_robo_foot;

        public Texture2D tex_robo;
        Texture2D tex_dead;

        public bool drilling = false;

        public void Init(GraphicsDevice device, ContentManager content)
        {
            model_robo_body = new ModelEx(content.Load<Model>("robo_body"));
            model_robo_head = new ModelEx(content.Load<Model>("robo_head"));

            model_robo_foot = new ModelEx(content.Load<Model>("robo_footright"));

            model_robo_drillbody = new ModelEx(content.Load<Model>("robo_drillbody"));
            model_robo_drillhead = new ModelEx(content.Load<Model>("robo_drillhead"));

            tex_robo = content.Load<Texture2D>("tex_robo0");
            tex_dead = content.Load<Texture2D>("tex_robo1");
        }

        public void CrushedByRock()
        {
            stats.AddDeathCrushed();
            IsDead = true;
            drilling = false;
            World.Current.speech.SetText(Texter.TX_OUCH);
            World.Current.PlayRoboCrush();
        }

        public WorldPosition position_spawn;
        WorldPosition drilling_current;
        bool drills_sideways = true;
        int drill_dir_y = 0;

        bool is_moving = false;



        public bool is_falling = false;
        float falling_counter = 0;



        public void Render(GraphicsDevice device, WorldEffect fx, bool face_cam)
        {
            //WORLD MATRIXES FOR PARTS

            Matrix mbody_base = Matrix.CreateScale(1.5f) * Matrix.CreateRotationX(MathHelper.ToRadians(-90));
            Vector3 offset_drill = World.Forward * -0.1f;

            Matrix mhead_base = Matrix.CreateScale(1.5f) * Matrix.CreateRotationX(MathHelper.ToRadians(-90));


            // Dead robots are drawn turned 90 degrees. The same base matrix is used for the body
            // and feet, so they turn too.
            if (IsDead)
                mhead_base *= Matrix.CreateRotationY(MathHelper.ToRadians(-90));

            //flip when moving left
            if (dir < 0)

                mhead_base *= Matrix.CreateRotationY(MathHelper.ToRadians(180));

            var offset_body = Vector3.Zero; //body offset
                                            //drilling wiggle
            if (drilling)
            {
                float drillval = drillticker.val * 0.05f;
                if (drills_sideways)
                    offset_body.X = drillval;
                else
                    offset_body.Y = drillval;
            }

            Matrix mbody_final = mhead_base * Matrix.CreateTranslation(pos_body + offset_body);
            Matrix mhead_final = mhead_base;

            //if robot is moving look back into camera
            if (((face_cam && !IsDead) || parachute_active))  //spinning spoils the fun
            {

                var target = World.Current.camera.Position - pos_head;
                Vector3 currrot = -World.Left;

                // Acos of the normalised dot product gives the unsigned angle between the head's
                // rest facing and the camera, in 0..pi, so the head turns the same way whether the
                // camera is left or right of it. A zero-length target (camera exactly at the head)
                // divides by zero and yields NaN.
                float alpha = (float)Math.Acos(Vector3.Dot(currrot, target) / target.Length() / currrot.Length());

                mhead_final = mbody_base * Matrix.CreateRotationY(-alpha);

            }

            mhead_final *= Matrix.CreateTranslation(pos_head - offset_body);


            //foots offset
            var offset_feet = new Vector3((float)Math.Sin(feetrot.value) * 0.5f, 0, 0);
            offset_feet *= 0.1f;
            Matrix mfootright_final = mhead_base * Matrix.CreateTranslation(pos_foot1 + offset_feet);
            Matrix mfootleft_final = mhead_base * Matrix.CreateTranslation(pos_foot2 - offset_feet);

            Matrix mdrillbody_final = mbody_base;
            Matrix mdrillhead_final = mbody_base;

            if (drilling)
            {

                mdrillhead_final *= Matrix.CreateTranslation(World.Left * drillticker.val * 0.2f);

                //wiggling
                Matrix trans = Matrix.CreateRotationZ(drillrotz.ASin(0.5f)) *
                               Matrix.CreateRotationY(drillroty.ASin(0.3f));

                mdrillbody_final *= trans;
                mdrillhead_final *= trans;

                //turn when diging down
                if (!drills_sideways)
                {
                    // -90 * -drill_dir_y rotates the drill +90 degrees for y = 1 and -90 degrees
                    // for y = -1, pointing it up or down.
                    mdrillbody_final *= Matrix.CreateRotationZ(MathHelper.ToRadians(-90 * -drill_dir_y));
                    mdrillhead_final *= Matrix.CreateRotationZ(MathHelper.ToRadians(-90 * -drill_dir_y));
                }
            }

            mdrillbody_final *= Matrix.CreateTranslation(offset_drill);
            mdrillhead_final *= Matrix.CreateTranslation(offset_drill);

            if (dir < 0)
            {
                mdrillbody_final *= Matrix.CreateRotationY(MathHelper.ToRadians(180));
                mdrillhead_final *= Matrix.CreateRotationY(MathHelper.ToRadians(180));
            }

            //move in axis of drilling
            var drillmovetoslot = pos_body + offset_body + offset_drill;
            mdrillbody_final *= Matrix.CreateTranslation(drillmovetoslot);
            mdrillhead_final *= Matrix.CreateTranslation(drillmovetoslot);

            //spawn particles
            if (drilling)
            {
                // The drill-bit tip is taken through the final drill-head matrix so particles come
                // from the drawn tip, including the wiggle and the flip.
                Vector3 drill_drillbit = Vector3.Left * -0.5f;
                drill_drillbit = Vector3.Transform(drill_drillbit, mdrillhead_final);

                World.Current.AddDrillParticle(drill_drillbit, new Vector3(dir, 0, 0));

            }

            //body
            fx.Texture = IsDead ? tex_dead : tex_robo;

            //body
            fx.WorldMatrix = mbody_final;
            fx.ApplyDefault();
            model_robo_body.Render(device);

            //head
            fx.WorldMatrix = mhead_final;
            fx.ApplyDefault();
            model_robo_head.Render(device);


            //foot
            fx.WorldMatrix = mfootright_final;
            fx.ApplyDefault();
            model_robo_foot.Render(device);

            //foot
            fx.WorldMatrix = mfootleft_final;
            fx.ApplyDefault();
            model_robo_foot.Render(device);



            //drill
            if (drilling)
            {

                fx.WorldMatrix = mdrillbody_final;
                fx.ApplyDefault();
                model_robo_drillbody.Render(device);

                fx.WorldMatrix = mdrillhead_final;
                fx.ApplyDefault();
                model_robo_drillhead.Render(device);

            }
        }
    }

    class AniTickerSimple
    {
        public float val = 0;
        float scale = 1;
        public AniTickerSimple(float speed)
        {
            scale = speed;
        }

        public bool Update(float seconds)
        {
            bool triggernow = false;
            val += seconds * scale;
            // The loop wraps val back into (0,1] and reports true if at least one whole cycle
            // passed, even if a long frame passed several.
            while (val > 1)
            {
                triggernow = true;
                val -= 1;
            }


            return triggernow;
        }

        public void Reset()
        {
            val = 0;
        }
    }

    class AniTickerUpDown
    {
        public float val = 0;
        float scale = 1;

        /// <summary>
        /// Math.Asin needs its argument in -1..1. val is clamped to -1..1 by Update, so any scale
        /// with magnitude up to 1 stays in range; a larger scale can give NaN.
        /// </summary>
        public float ASin(float scale)
        {
            return (float)Math.Asin(val * scale);
        }

        public float ACos(float scale)
        {
            return (float)Math.Acos(val * scale);
        }

        public float dir = 1;
        public AniTickerUpDown(float speed)
        {
            scale = speed;
        }

        public bool Update(float seconds)
        {
            bool triggernow = false;
            val += seconds * scale * dir;
            // The value bounces between -1 and 1. Overshoot is clamped rather than reflected, and
            // the direction flips each time a bound is hit.
            if (val < -1 || val > 1)
            {
                triggernow = true;

                dir = -dir;
                if (val < -1) val = -1;
                if (val > 1) val = 1;
            }
            return triggernow;
        }

        public void Reset()
        {
            val = 0;
            dir = 1;
        }
    }

    class AniTicker360
    {
        public float value = 0;
        float scale = 1;

        const float max = ((float)Math.PI * 2);
        public float sin, cos;
        public AniTicker360(float speed)
        {
            scale = speed;
        }

        public void Update(float seconds)
        {
            value += seconds * scale;
            // The angle is kept within 0..2pi so it does not lose float precision as it grows.
            while (value > max)
            {
                value -= max;
            }

            sin = (float)Math.Sin(value);
            cos = (float)Math.Cos(value);
        }

        public void Reset()
        {
            value = 0;
            sin = 0;
            cos = 0;
        }

    }

    class AniVibro
    {
        float[] values;
        int index = 0;
        int count;

        /// <summary>
        /// Jitter values are fixed at construction, spread evenly over -wide/2..wide/2, and next()
        /// cycles through them in order.
        /// </summary>
        public AniVibro(int count_numbers, float wide)
        {
            values = new float[count_numbers];
            count = count_numbers;

            var rnd = new Random();

            for (int a = 0; a < count_numbers; a++)
            {
                values[a] = (float)(rnd.NextDouble() * wide - (wide / 2));
            }

        }

        public float next()
        {
            var val = values[index];
            index++;
            if (index >= count)
                index = 0;

            return val;
        }
    }
}

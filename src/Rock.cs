/*
 * Simulates a rock with the same rumble-then-fall rules as a pillar, plus effects on what lies in
 * its path. A one-second rumble ends early if a solid block is below, and the rock falls if there
 * is still no support when it expires. After each one-cell step, it crushes the robot if the robot
 * occupies the new cell. It then asks the world to destroy whatever else is there before marking
 * the cell as an entity. The falling flag, rumble timer and fall counter are saved after the base
 * entity data.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.IO;
using Microsoft.Xna.Framework.Content;

namespace RoboMiner2
{
    class Rock : Entity
    {
        public Vector3 random = Vector3.Zero;

        public float n1;

        public bool falling;
        public float fall_counter;

        public Rock(int globalx, int globaly)
            : base(globalx, globaly)
        {
        }

        public Rock(WorldPosition position)
            : base(position)
        {

        }

        /// <summary>
        /// Seconds of rumbling left; when this runs out with no solid block below, the fall begins
        /// and the timer is reset to 1.
        /// </summary>
        public float rumble = 1.0f;
        public bool IsRumbling { get { return rumble > 0; } }

        public override void Update(float seconds)
        {
            if (!falling)
            {
                rumble -= seconds;

                ChunkData bl = this.PositionWorld.GetBlock(0, -1);

                if (rumble <= 0)
                {
                    if (bl == null || !bl.Solid)
                    {
                        falling = true;
                        fall_counter = 0;
                        rumble = 1.0f;
                    }
                    else
                    {
                        falling = false;
                        Static = true;
                        fall_counter = 0;
                    }
                }
                else
                {
                    // Support appearing during the rumble makes the rock static at once, without
                    // waiting for the timer.
                    if (bl != null && bl.Solid)
                    {
                        falling = false;
                        Static = true;
                        fall_counter = 0;
                    }
                }
            }

            if (falling)
            {
                // Ten cells per second: a 0.25-second frame adds 2.5, moving the rock two cells
                // and keeping 0.5 for the drawn offset.
                this.fall_counter += seconds * 10;

                while (fall_counter > 1)
                {
                    this.PositionWorld.SetBlockType(0, 0, (byte)BlockType.Air);

                    this.PositionWorld.Move(0, -1);

                    //Crush Robo
                    if (World.Current.robo.PositionWorld.SameAs(this.PositionWorld))
                    {
                        World.Current.robo.CrushedByRock();
                    }

                    //Gegner
                    World.Current.RockDestroysAt(this.PositionWorld);


                    this.PositionWorld.SetBlockType(0, 0, (byte)BlockType.Entity);

                    //Effect
                    World.Current.AddFloorExplosion(this.PositionWorld);

                    this.fall_counter -= 1;

                    //Check if finished falling
                    ChunkData bl = this.PositionWorld.GetBlock(0, -1);

                    // A null block below counts as no support, so the fall continues.
                    if (bl != null && bl.Solid)
                    {
                        World.Current.AddFloorPuffStone(this.PositionWorld);
                        this.falling = false;
                        this.Static = true;
                        this.fall_counter = 0;

                        World.Current.PlayImpact();
                    }


                }


                //set correct position in world
                this.Position = this.PositionWorld.ToWorldCoordinates() + World.Up * -this.fall_counter;
            }
        }

        public override void Save2Stream(System.IO.Stream fs)
        {
            base.Save2Stream(fs);

            // Matches what LoadFromStream reads back: falling as one byte (1 or 0), then rumble
            // and fall_counter as 4 bytes each.
            fs.WriteByte((byte)(this.falling ? 1:0));
            fs.Write(BitConverter.GetBytes(this.rumble), 0, 4);
            fs.Write(BitConverter.GetBytes(this.fall_counter), 0, 4);
        }

        public override void LoadFromStream(System.IO.Stream fs)
        {
            base.LoadFromStream(fs);

            this.falling = fs.ReadByte() == 1;
            byte[] data = new byte[8];
            fs.Read(data,0,data.Length);
            
            this.rumble = BitConverter.ToSingle(data,0);
            this.fall_counter = BitConverter.ToSingle(data, 4);
            
        }

       
        
    }
}

/*
 * Simulates a pillar that waits out a one-second rumble, then either settles or drops cell by cell
 * until something solid is below it. Support found at any time during the rumble makes it static.
 * If there is no support when the timer expires, the fall starts. While falling it moves ten cells
 * per second, keeps the block grid in step with each move, and draws at an interpolated position
 * between cells.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    class Pillar:Entity
    {
        public bool falling;
        public float fall_counter;

        public bool has_ladder;


        public Pillar(int globalx, int globaly)
            : base(globalx, globaly)
        {
        }

        public Pillar(WorldPosition position):base(position)
        {

        }

        public Boolean IsRumbling { get { return rumble > 0; } }
        /// <summary>
        /// Reset to 1 when a fall begins, so a later wait again lasts one second.
        /// </summary>
        public float rumble = 1.0f;

        public override void Update(float seconds)
        {
            if (!falling)
            {
                rumble -= seconds;

                // The cell at offset (0, -1) is the one the pillar moves into while falling; a
                // null block counts as no support.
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
                    if (bl != null && bl.Solid)
                    {
                        falling = false;
                        Static = true;
                        fall_counter = 0;
                    }
                }
            }

            //Falling
            if (falling)
            {
                this.fall_counter += seconds * 10;

                // Each pass moves one cell, so a long frame can move several: with seconds 0.25
                // the counter gains 2.5, the loop moves two cells and leaves 0.5.
                while (fall_counter > 1)
                {
                    // The old cell becomes air before the move and the new one is marked as an
                    // entity after it, so the grid marks the pillar only in the cell it now
                    // occupies.
                    this.PositionWorld.SetBlockType(0, 0, (byte)BlockType.Air);

                    this.PositionWorld.Move(0, -1);

                    this.PositionWorld.SetBlockType(0, 0, (byte)BlockType.Entity);

                    //Effect
                    World.Current.AddFloorExplosion(this.PositionWorld);

                    this.fall_counter -= 1;

                    //Check if finished falling
                    ChunkData bl = this.PositionWorld.GetBlock(0, -1);

                    if (bl != null && bl.Solid)
                    {
                        World.Current.AddFloorPuffStone(this.PositionWorld);
                        this.falling = false;
                        this.Static = true;
                        // Zeroing the counter also ends the while loop, so the pillar never moves
                        // past the cell where it landed.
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

            // After the base data come 1 byte for falling, 4 bytes for rumble and 4 bytes for
            // fall_counter; LoadFromStream reads the flag byte and then those 8 bytes in that
            // order.
            fs.WriteByte((byte)(this.falling ? 1 : 0));
            fs.Write(BitConverter.GetBytes(this.rumble), 0, 4);
            fs.Write(BitConverter.GetBytes(this.fall_counter), 0, 4);
        }

        public override void LoadFromStream(System.IO.Stream fs)
        {
            base.LoadFromStream(fs);

            this.falling = fs.ReadByte() == 1;
            byte[] data = new byte[8];
            fs.Read(data, 0, data.Length);

            this.rumble = BitConverter.ToSingle(data, 0);
            this.fall_counter = BitConverter.ToSingle(data, 4);
        }
        

    }
}

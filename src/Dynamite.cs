/*
 * Models a placed dynamite charge that counts down and then clears a square of blocks around
 * itself. Each Update lowers the countdown. At zero or below, the blast sets every cell in the
 * square to air and adds an explosion effect per cell. It kills the robot if it stands in one of
 * them, then passes the position and radius to the world. The countdown and size are saved after
 * the base entity data and read back in the same order.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    class Dynamite : Entity
    {
        public int size;

        public Dynamite(WorldPosition position, int size):base(position)
        {
            this.size = size;
        }

        /// <summary>
        /// Reports the same condition that triggers the blast in Update, so it turns true on the
        /// frame the charge goes off.
        /// </summary>
        public bool Finished { get { return countdown <= 0; } }

        public float countdown = 1.0f;

        public AniTickerUpDown pulsing = new AniTickerUpDown(10);

        public override void Update(float seconds)
        {
            base.Update(seconds);

            pulsing.Update(seconds);

            // Size 2 gives radius 2, a 5 by 5 square; any other size gives radius 1, a 3 by 3
            // square.
            int radius = 1;
            if (size == 2) radius = 2;

            countdown -= seconds;
               
                 World world = World.Current;

                 if (countdown <= 0)
                 {
                     World.Current.PlayBoom();

                        for (int i = -radius; i <= radius; i++)
                        {
                            for (int j = radius; j >= -radius; j--)
                            {
                                WorldPosition check = this.PositionWorld.GetRelativePosition(i, j);
                                check.SetBlockType(0, 0, (byte)BlockType.Air);

                                //Explode Gräsik erzeugen
                                world.AddBlockExplosion(check);

									 //Robo getroffen - sterben

									 if (world.robo.PositionWorld.SameAs(check))
									 {
										 World.Current.speech.SetText(Texter.TX_OUCH);
										 
										 world.robo.IsDead = true;
										 world.robo.drilling = false;
										 world.robo.stats.AddDeathExploded();
									 }
									 
								     
                            }
                        }

                        // Runs after the cells are cleared, with the same radius used by the block
                        // loop.
                        world.DynamiteDestroysAt(this.PositionWorld, radius);
                        
                 }
            
        }

        public override void Save2Stream(System.IO.Stream fs)
        {
            base.Save2Stream(fs);

            // The layout is 4 bytes of countdown, then 1 byte of size, and LoadFromStream reads
            // these 5 bytes back in that order; the byte cast keeps only the low 8 bits of size.
            fs.Write(BitConverter.GetBytes(this.countdown), 0, 4);
            fs.WriteByte((byte)this.size);
        }

        public override void LoadFromStream(System.IO.Stream fs)
        {
            base.LoadFromStream(fs);

            byte[] data = new byte[5];
            fs.Read(data, 0, data.Length);

            this.countdown = BitConverter.ToSingle(data, 0);
            this.size = data[4];
        }
    }
}

/*
 * Points a scanner at the world's smoothed diamond position, recomputing the angle in every
 * Update. For the first second it adds a wobble from the shared swing ticker, scaled by the
 * remaining swing_time so it fades to nothing. Only swing_time is saved, since the angle is
 * rebuilt each frame.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    class Scanner : Entity
    {
        /// <summary>
        /// Static, so all scanners read the same ticker value for their wobble.
        /// </summary>
        public static AniTicker360 swing = new AniTicker360(10);
        public float angle;

        

        private float swing_time = 1;

        public Scanner(int globalx, int globaly)
            : base(globalx, globaly)
        {
        }

        public Scanner(WorldPosition position) : base(position)
        {
        }

        public override void Update(float seconds)
        {
            base.Update(seconds);
            
                 Vector3 dir = World.Current.DiamondPosSmooth - this.Position;
                 dir.Normalize();
                 // Atan2 measures from the +X axis and a quarter turn is added: a target straight
                 // along +Y gives pi / 2 + pi / 2 = pi.
                 angle = (float)(Math.Atan2(dir.Y, dir.X) + Math.PI * 0.5);

                 if (swing_time > 0)
                 {
                     swing_time -= seconds;
                     // Clamped at zero so later frames skip the wobble entirely.
                     if (swing_time < 0) swing_time = 0;
                     else
                     {
                         angle += swing.sin * swing_time;
                     }
                 }
        }

        public override void Save2Stream(System.IO.Stream fs)
        {
            base.Save2Stream(fs);

            fs.Write(BitConverter.GetBytes(this.swing_time), 0, 4);
        }

        public override void LoadFromStream(System.IO.Stream fs)
        {
            base.LoadFromStream(fs);

            byte[] data = new byte[4];
            fs.Read(data, 0, data.Length);

            this.swing_time = BitConverter.ToSingle(data, 0);
        }
    }
}

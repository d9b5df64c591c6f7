using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace RoboMiner2
{
    /// <summary>
    /// Vibration abstraction so the game can trigger haptics without depending on a platform API.
    /// </summary>
    public interface IVibro
    {
        void Reset();
        /// <summary>
        /// Durations in pattern are long values, as a platform vibration pattern takes.
        /// </summary>
        void RepeatPattern(long[] pattern);
        void Single(long duration);

        /// <summary>
        /// Called each frame with elapsed seconds, for implementations that advance timed
        /// vibration.
        /// </summary>
        void Update(float seconds);
    }
}

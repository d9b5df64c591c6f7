/*
 * Eases a Vector3 toward a target: each Update moves the current value by the fraction lerp of the
 * remaining gap, so 0.5 from x 0 toward x 10 gives 5, then 7.5.
 */
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    struct LerpVector
    {
        Vector3 cur;
        Vector3 trg;
        float lerp;

        public Vector3 Current { get { return cur; } }

        public static implicit operator Vector3(LerpVector d) { return d.cur; }

        /// <summary>
        /// A factor of 1 makes Update jump straight to the target.
        /// </summary>
        public static implicit operator LerpVector(Vector3 value) { return new LerpVector(value, 1f); }

        public LerpVector(Vector3 position, float lerp)
        {
            cur = position;
            trg = position;
            this.lerp = lerp;
        }

        public void Update(Vector3 trg)
        {
            this.trg = trg;
            cur = Vector3.Lerp(cur, trg, lerp);
        }
    }
}

/*
 * Models a frame in a parent chain: each node keeps a position and a rotation relative to its
 * parent, GetMatrix composes them from this node up to the root, and each RotateLocal call turns
 * the node about one of its own axes, which UpdateAxis keeps matching the rotation.
 */
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    class LinkedVector3
    {
        LinkedVector3 parent;

        Vector3 Position = Vector3.Zero;

        Vector3 XAxis = new Vector3(1,0,0);
        Vector3 YAxis = new Vector3(0, 1, 0);
        Vector3 ZAxis = new Vector3(0, 0, 1);

        Quaternion Rotation = Quaternion.Identity;

        public LinkedVector3(Vector3 Position, LinkedVector3 Parent)
        {
            this.Position = Position;
            this.parent = Parent;
        }

        public Matrix GetMatrix()
        {
            // Rotation first, then translation, then the parent's matrix: a child at (0,0,2) under
            // an unrotated parent at (5,0,0) ends up at (5,0,2).
            Matrix m = Matrix.CreateFromQuaternion(this.Rotation) * Matrix.CreateTranslation(this.Position);

            if (parent != null)
                m *= parent.GetMatrix();

            return m;
        }

        /// <summary>
        /// Rotates around the current local X axis, which already includes earlier rotations, so
        /// this turn is applied after them.
        /// </summary>
        public void RotateLocalX(float angle)
        {
            Rotation = Quaternion.CreateFromAxisAngle(XAxis, angle) * Rotation;
            UpdateAxis();
        }

        public void RotateLocalY(float angle)
        {
            Rotation = Quaternion.CreateFromAxisAngle(YAxis, angle) * Rotation;
            UpdateAxis();
        }

        public void RotateLocalZ(float angle)
        {
            Rotation = Quaternion.CreateFromAxisAngle(ZAxis, angle) * Rotation;
            UpdateAxis();
        }

        private void UpdateAxis()
        {
            // Axes are rebuilt from the unit vectors and the whole rotation each time, so they
            // stay in step with it.
            XAxis = Vector3.Transform(new Vector3(1,0,0), Rotation);
            YAxis = Vector3.Transform(new Vector3(0, 1, 0), Rotation);
            ZAxis = Vector3.Transform(new Vector3(0, 0, 1), Rotation);
        }
    }
}

/*
 * Positions a camera that trails a look-at point from behind along a direction vector, at a
 * distance of Zoom, and eases both the target and the eye toward their goals on each Update. Init
 * must run first, because Update multiplies the view matrix by the projection that Init builds
 * from the viewport aspect ratio. Update then rebuilds the view, view-projection and culling
 * frustum.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    class Camera
    {
        public Matrix mtx_view;
        public Matrix mtx_proj;
        public Matrix mtx_viewproj;
        public BoundingFrustum Frustum;

        public Vector3 Position = Vector3.Zero;
        public Vector3 PositionSmooth = Vector3.Zero;
        public Vector3 LookAt = Vector3.Zero;
        public Vector3 LookAtSmooth = Vector3.Zero;
        public float Zoom = 20;

        public Vector3 dir = new Vector3 (0, 0, -1);

        public float FarClip = 100;
        public float AspectRatio = 1f;
        public float FOV = MathHelper.ToRadians (45f);


        public Camera ()
        {
		
        }

        public void Init (GraphicsDevice device)
        {
            AspectRatio = device.Viewport.AspectRatio;
            mtx_proj = Matrix.CreatePerspectiveFieldOfView(FOV, AspectRatio, 0.1f, FarClip);
        }

        /// <summary>
        /// When instant is false, the target moves halfway to LookAt on each call: with LookAt.X at
        /// 10 and the eased target at 0, it goes to 5 and then to 7.5.
        /// </summary>
        public void Update (bool instant)
        {
            // lower zoom margin
            if (Zoom < 6)
                Zoom = 6;

            // smooth
            if (instant)
                LookAtSmooth = LookAt;
            else
                LookAtSmooth = Vector3.Lerp(LookAt, LookAtSmooth, 0.5f);


            // The eye sits Zoom units opposite dir from the eased target; the default dir
            // (0,0,-1), Zoom 20 and a target at the origin put it at (0,0,20).
            Position = LookAtSmooth + -dir * Zoom;
            // The eye keeps 90 percent of its old position and closes only 10 percent of the gap
            // per call, so it lags behind the target.
            if (instant)
                PositionSmooth = Position;
            else
                PositionSmooth = Vector3.Lerp (Position, PositionSmooth, 0.90f);


            // Calculate matrices
            mtx_view = Matrix.CreateLookAt(PositionSmooth, LookAtSmooth, World.Up);
            mtx_viewproj = mtx_view * mtx_proj;
            Frustum = new BoundingFrustum(mtx_viewproj);
        }

		public void Move(float x, float y)
		{
            LookAt.Y += y;
            LookAt.X += x;
		}

        public void RotateY (float a)
		{
            // Rotates about the Y axis; the angles add up across calls.
            Matrix mtx = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), a);
            dir = Vector3.TransformNormal(dir, mtx);
		}

        public void SetRotationY(float a)
        {
            Matrix mtx = Matrix.CreateFromAxisAngle(new Vector3(0, 1, 0), a);
            // Starts from the default (0,0,-1) each time, so the angle is absolute, unlike
            // RotateY.
            dir = Vector3.TransformNormal(new Vector3(0, 0, -1), mtx);
        }
    }
}

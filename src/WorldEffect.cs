using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// Wraps a BasicEffect: the camera's view and projection, a world matrix and a texture.
    /// Each Apply call sets the world matrix and applies the pass for the next draw.
    /// </summary>
    class WorldEffect
    {
        BasicEffect fx;

        public Texture2D Texture;
        public Matrix WorldMatrix = Matrix.Identity;

        public WorldEffect(GraphicsDevice device)
        {
            fx = new BasicEffect(device);
            fx.EnableDefaultLighting();
        }

        public void SetCamera(Camera camera)
        {
            fx.View = camera.mtx_view;
            fx.Projection = camera.mtx_proj;
        }

        /// <summary>
        /// Textured and lit, without vertex colour (the robot's models have none).
        /// </summary>
        public void ApplyDefault()
        {
            Apply(true, true, false, Color.White);
        }

        /// <summary>
        /// Textured and lit with the vertex colours of the block meshes, tinted by color.
        /// </summary>
        public void ApplyColored(Color color)
        {
            Apply(true, true, true, color);
        }

        /// <summary>
        /// One flat colour, for meshes that have positions only.
        /// </summary>
        public void ApplyPlain(Color color)
        {
            Apply(false, false, false, color);
        }

        void Apply(bool texture, bool lighting, bool vertexcolor, Color color)
        {
            fx.World = WorldMatrix;
            fx.TextureEnabled = texture && Texture != null;
            fx.Texture = Texture;
            fx.LightingEnabled = lighting;
            fx.VertexColorEnabled = vertexcolor;
            fx.DiffuseColor = color.ToVector3();
            fx.Alpha = color.A / 255f;
            fx.CurrentTechnique.Passes[0].Apply();
        }
    }
}

using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// Draws a model's mesh parts with whatever effect was applied last, so the caller sets the
    /// matrices and texture before each Render.
    /// </summary>
    class ModelEx
    {
        Model model;

        public ModelEx(Model model)
        {
            this.model = model;
        }

        public void Render(GraphicsDevice device)
        {
            foreach (var mesh in model.Meshes)
            {
                foreach (var part in mesh.MeshParts)
                {
                    device.SetVertexBuffer(part.VertexBuffer, part.VertexOffset);
                    device.Indices = part.IndexBuffer;
                    device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, part.StartIndex, part.PrimitiveCount);
                }
            }
        }
    }
}

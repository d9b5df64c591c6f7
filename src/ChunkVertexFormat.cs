/*
 * Defines the 36-byte vertex that Chunk builds its meshes from, with a declaration the graphics
 * device reads through IVertexType.
 */
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// Vertex of the block meshes: position, normal, texture coordinate and colour.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    struct ChunkVertexFormat : IVertexType
    {
        public Vector3 Position;
        public Vector3 Normal;
        public Vector2 TextureCoordinate;
        public Color Color;

        /// <summary>
        /// Offsets follow the field sizes: Position takes 12 bytes at 0, Normal 12 at 12,
        /// TextureCoordinate 8 at 24 and Color 4 at 32, a 36-byte stride. Sequential layout with
        /// Pack 1 keeps the fields in this order, so they must not be reordered without changing
        /// these offsets.
        /// </summary>
        public static readonly VertexDeclaration VertexDeclaration = new VertexDeclaration(
            new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
            new VertexElement(12, VertexElementFormat.Vector3, VertexElementUsage.Normal, 0),
            new VertexElement(24, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(32, VertexElementFormat.Color, VertexElementUsage.Color, 0));

        /// <summary>
        /// The explicit implementation returns the shared static declaration, which a VertexBuffer
        /// created with typeof(ChunkVertexFormat) uses.
        /// </summary>
        VertexDeclaration IVertexType.VertexDeclaration { get { return VertexDeclaration; } }

        public ChunkVertexFormat(Vector3 position, Vector3 normal, Vector2 uv, Color color)
        {
            Position = position;
            Normal = normal;
            TextureCoordinate = uv;
            Color = color;
        }
    }
}

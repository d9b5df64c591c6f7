/*
 * Builds a single textured square in GPU buffers and draws it as an indexed triangle list. Init
 * must run before Render, because Render binds the buffers that Init creates and fills from a
 * Quad. Quad lays out a (subdiv + 1) by (subdiv + 1) grid of vertices on a plane, with two
 * triangles per grid square.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace RoboMiner2
{
     class RockMesh
    {
        VertexBuffer vb;
        IndexBuffer ib;

        private int primitive_count;

        public RockMesh()
        {
        }

        public void Init(GraphicsDevice device, ContentManager content)
        {
            Quad q = new Quad(new Vector3(0, 0, -1), new Vector3(-1, 0, 0), new Vector3(0, 1, 0), 1);

            this.vb = new VertexBuffer(device, typeof(ChunkVertexFormat), q.vertices.Count, BufferUsage.WriteOnly);
            this.ib = new IndexBuffer(device, IndexElementSize.SixteenBits, q.indices.Count, BufferUsage.WriteOnly);

            // With subdiv 1 the quad has 4 vertices and 6 indices, so this becomes 2.
            this.primitive_count = q.indices.Count / 3;

            this.vb.SetData<ChunkVertexFormat>(q.vertices.ToArray());
            // Indices are shorts to match the 16-bit index buffer, so a quad can address at most
            // 32768 vertices.
            this.ib.SetData<short>(q.indices.ToArray());
        }

        public void Render(GraphicsDevice device)
        {
            device.SetVertexBuffer(vb);
            device.Indices = ib;
            device.DrawIndexedPrimitives(PrimitiveType.TriangleList, 0, 0, primitive_count);
        }

        private class Quad
        {
            public List<ChunkVertexFormat> vertices = new List<ChunkVertexFormat>();
            public List<short> indices = new List<short>();

            public Quad(Vector3 forward, Vector3 left, Vector3 up, int subdiv)
            {
                int stride = subdiv + 1;
                // Spacing is 10 / subdiv, so the plane is 10 units wide at any subdivision;
                // texture coordinates use the same spacing and run from 0 to 10.
                float step = 1.0f / subdiv;

                 step *= 10;
               

                for (int i = 0; i <= subdiv; i++)
                {
                    for (int j = 0; j <= subdiv; j++)
                    {
                        // Vertex (i, j) sits at forward plus i steps along -left and j steps along
                        // up; with these axes that is (10i, 10j, -1), and every normal equals
                        // forward.
                        this.vertices.Add(new ChunkVertexFormat(forward + -left * step * i + up * step * j, forward, new Vector2(i * step, j * step), Color.White));
                    }
                }

                for (int i = 0; i < subdiv; i++)
                {
                    for (int j = 0; j < subdiv; j++)
                    {
                        // For subdiv 1 only ip = 0 occurs, giving triangles 0, 1, 2 and 2, 1, 3
                        // over the four corner vertices.
                        int ip = j * stride + i;
                        indices.Add((short)(ip));
                        indices.Add((short)(ip + 1));
                        indices.Add((short)(ip + stride));

                        indices.Add((short)(ip + stride));
                        indices.Add((short)(ip + 1));
                        indices.Add((short)(ip + stride + 1));
                    }
                }

            }

            void Subdivide()
            {

            }

        }
    }
}

/*
 * Keeps a 16 by 16 block of world cells and turns them into one coloured triangle mesh. AddLadder
 * and AddPillar change a cell's type, keep World.Current.pillars in step for pillar cells, and
 * mark the chunk dirty; RemovePillar drops the Pillar and resets the cell. Render then rebuilds
 * the mesh on the next draw. Build calls AddBox for each visible cell, AddBox calls AddFace for
 * each side, and the result goes into a vertex buffer that is reused while it is big enough.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RoboMiner2
{
    /// <summary>
    /// A square of cells with its own mesh, rebuilt on the next draw after one of them changed.
    /// </summary>
    class Chunk
    {
        /// <summary>
        /// Cells per side; cells is SIZE by SIZE and the bounding box spans SIZE units in x and y.
        /// </summary>
        public const int SIZE = 16;

        /// <summary>
        /// Global column and row of the cell at [0, 0]; rows go down from there.
        /// </summary>
        public int X, Y;
        /// <summary>
        /// Indexed [column, row]: cells[a, b] sits at global (X + a, Y - b), so b grows downward.
        /// </summary>
        public ChunkData[,] cells = new ChunkData[SIZE, SIZE];
        /// <summary>
        /// Starts true so the first Render builds a mesh; only Render clears it, right after Build.
        /// </summary>
        public bool dirty = true;
        public BoundingBox bounds;

        /// <summary>
        /// Grows but never shrinks; Build reuses it while it holds enough vertices, and
        /// vertex_count says how many of them belong to the current mesh.
        /// </summary>
        VertexBuffer vb;
        int vertex_count;

        public Chunk(int x, int y)
        {
            X = x;
            Y = y;
            // Each cell is a unit cube centred on its integer coordinates, so the box reaches half
            // a unit past the outer centres; for X = 32, Y = 0 it runs x 31.5 to 47.5, y -15.5 to
            // 0.5 and z -0.5 to 0.5.
            bounds = new BoundingBox(new Vector3(x - 0.5f, y - SIZE + 0.5f, -0.5f), new Vector3(x + SIZE - 0.5f, y + 0.5f, 0.5f));
        }

        /// <summary>
        /// Air becomes a ladder; a pillar gets a ladder around it.
        /// </summary>
        public void AddLadder(WorldPosition pos)
        {
            // The block is changed in place through this reference; cells of other types keep
            // their type, though the chunk is still marked dirty.
            var block = pos.GetBlock();
            if (block.BlockType == ChunkData.BLOCK_AIR)
            {
                block.BlockType = ChunkData.BLOCK_LADDER;
            }
            else if (block.BlockType == ChunkData.BLOCK_PILLAR)
            {
                block.BlockType = ChunkData.BLOCK_PILLAR_LADDER;
                // If no pillar is found the cell still becomes a pillar with ladder, and no Pillar
                // object is updated.
                var pillar = World.Current.FindPillar(pos);
                if (pillar != null)
                    pillar.has_ladder = true;
            }
            dirty = true;
        }

        public void AddPillar(WorldPosition pos)
        {
            var block = pos.GetBlock();
            var pillar = new Pillar(pos);
            // Read before the cell's type is overwritten below, so a ladder cell keeps its ladder
            // inside the new pillar; any other type becomes a plain pillar.
            pillar.has_ladder = block.BlockType == ChunkData.BLOCK_LADDER;
            World.Current.pillars.Add(pillar);
            block.BlockType = pillar.has_ladder ? ChunkData.BLOCK_PILLAR_LADDER : ChunkData.BLOCK_PILLAR;
            dirty = true;
        }

        /// <summary>
        /// Takes the pillar standing at pos away; the cell goes back to air or ladder, which wakes
        /// what rested on the pillar.
        /// </summary>
        public bool RemovePillar(WorldPosition pos)
        {
            var pillar = World.Current.FindPillar(pos);
            // With no pillar at pos nothing is changed, and false tells the caller.
            if (pillar == null)
                return false;

            World.Current.pillars.Remove(pillar);
            // The new cell type follows the removed pillar's has_ladder, not the cell's current
            // type.
            pos.SetBlockType(0, 0, pillar.has_ladder ? ChunkData.BLOCK_LADDER : ChunkData.BLOCK_AIR);
            return true;
        }

        public void Render(GraphicsDevice device)
        {
            // The mesh is built lazily here because Build needs the graphics device; several edits
            // in one frame cost a single rebuild.
            if (dirty)
            {
                Build(device);
                dirty = false;
            }

            if (vertex_count > 0)
            {
                device.SetVertexBuffer(vb);
                // Build emits whole triangles, three vertices each, so vertex_count / 3 is the
                // primitive count; a chunk full of solid cells gives 256 × 36 = 9216 vertices,
                // 3072 triangles.
                device.DrawPrimitives(PrimitiveType.TriangleList, 0, vertex_count / 3);
            }
        }

        static readonly Color COLOR_HIDDEN = new Color(28, 22, 18);
        static readonly Color COLOR_DIRT = new Color(125, 85, 45);
        static readonly Color COLOR_BEDROCK = new Color(95, 95, 100);
        static readonly Color COLOR_BOX = new Color(215, 170, 40);
        static readonly Color COLOR_LADDER = new Color(170, 120, 60);

        void Build(GraphicsDevice device)
        {
            var vertices = new List<ChunkVertexFormat>();
            for (int a = 0; a < SIZE; a++)
            {
                for (int b = 0; b < SIZE; b++)
                {
                    var cell = cells[a, b];
                    var type = (BlockType)cell.BlockType;
                    var c = new Vector3(X + a, Y - b, 0);

                    // Air and bare pillar cells add nothing to the mesh, revealed or not.
                    if (type == BlockType.Air || type == BlockType.Pillar)
                        continue;

                    // An unrevealed cell of any other type, Entity included, shows as the same
                    // dark cube, so its content cannot be seen.
                    if (!cell.Revealed)
                    {
                        AddBox(vertices, c - new Vector3(0.5f), c + new Vector3(0.5f), COLOR_HIDDEN);
                    }
                    else if (type == BlockType.Ladder || type == BlockType.PillarLadder)
                    {
                        // A ladder is two thin rails near the back of the cell plus three rungs
                        // between them: five boxes, 180 vertices.
                        AddBox(vertices, c + new Vector3(-0.35f, -0.5f, -0.3f), c + new Vector3(-0.25f, 0.5f, -0.2f), COLOR_LADDER);
                        AddBox(vertices, c + new Vector3(0.25f, -0.5f, -0.3f), c + new Vector3(0.35f, 0.5f, -0.2f), COLOR_LADDER);
                        // Rung r spans y from -0.3 + 0.3r to -0.24 + 0.3r, so the rungs start at
                        // -0.3, 0 and 0.3, set slightly inside the rails in z.
                        for (int r = 0; r < 3; r++)
                            AddBox(vertices, c + new Vector3(-0.25f, -0.3f + r * 0.3f, -0.28f), c + new Vector3(0.25f, -0.24f + r * 0.3f, -0.22f), COLOR_LADDER);
                    }
                    else if (type != BlockType.Entity)
                    {
                        // Dirt and any type not named here get the dirt colour.
                        Color color = type == BlockType.Bedrock ? COLOR_BEDROCK : type == BlockType.Box ? COLOR_BOX : COLOR_DIRT;
                        AddBox(vertices, c - new Vector3(0.5f), c + new Vector3(0.5f), color);
                    }
                }
            }

            vertex_count = vertices.Count;
            // A new buffer is made only when the mesh outgrew the old one; Max(vertex_count, 1)
            // gives an empty chunk a one-vertex buffer, and Render then draws nothing because
            // vertex_count is 0.
            if (vb == null || vb.VertexCount < vertex_count)
            {
                vb?.Dispose();
                vb = new VertexBuffer(device, typeof(ChunkVertexFormat), System.Math.Max(vertex_count, 1), BufferUsage.WriteOnly);
            }
            if (vertex_count > 0)
                vb.SetData(vertices.ToArray());
        }

        /// <summary>
        /// Appends the six faces of an axis-aligned box as triangles facing outward.
        /// </summary>
        public static void AddBox(List<ChunkVertexFormat> vertices, Vector3 min, Vector3 max, Color color)
        {
            // Each call adds one face from a corner, two edge vectors spanning it and its normal;
            // there is one face at min and one at max on each axis.
            Vector3 size = max - min;
            AddFace(vertices, new Vector3(min.X, min.Y, max.Z), Vector3.UnitX * size.X, Vector3.UnitY * size.Y, Vector3.UnitZ, color);
            AddFace(vertices, new Vector3(max.X, min.Y, min.Z), -Vector3.UnitX * size.X, Vector3.UnitY * size.Y, -Vector3.UnitZ, color);
            AddFace(vertices, new Vector3(min.X, min.Y, min.Z), Vector3.UnitZ * size.Z, Vector3.UnitY * size.Y, -Vector3.UnitX, color);
            AddFace(vertices, new Vector3(max.X, min.Y, max.Z), -Vector3.UnitZ * size.Z, Vector3.UnitY * size.Y, Vector3.UnitX, color);
            AddFace(vertices, new Vector3(min.X, max.Y, max.Z), Vector3.UnitX * size.X, -Vector3.UnitZ * size.Z, Vector3.UnitY, color);
            AddFace(vertices, new Vector3(min.X, min.Y, min.Z), Vector3.UnitX * size.X, Vector3.UnitZ * size.Z, -Vector3.UnitY, color);
        }

        static void AddFace(List<ChunkVertexFormat> vertices, Vector3 origin, Vector3 right, Vector3 up, Vector3 normal, Color color)
        {
            // Texture v is 1 at the origin and 0 at origin + up, so the texture stands upright on
            // the face.
            var p00 = new ChunkVertexFormat(origin, normal, new Vector2(0, 1), color);
            var p10 = new ChunkVertexFormat(origin + right, normal, new Vector2(1, 1), color);
            var p01 = new ChunkVertexFormat(origin + up, normal, new Vector2(0, 0), color);
            var p11 = new ChunkVertexFormat(origin + right + up, normal, new Vector2(1, 0), color);
            // Two triangles, (p00, p01, p10) and (p10, p01, p11), share the diagonal from p10 to
            // p01.
            vertices.Add(p00);
            vertices.Add(p01);
            vertices.Add(p10);
            vertices.Add(p10);
            vertices.Add(p01);
            vertices.Add(p11);
        }
    }
}

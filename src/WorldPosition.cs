using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    /// <summary>
    /// A cell of the mine by its global column and row. It is a value: copies move on their own.
    /// Rows above 0 are open sky; row 0 is the surface ground.
    /// </summary>
    struct WorldPosition
    {
        public int GlobalX;
        public int GlobalY;

        public WorldPosition(int x, int y)
        {
            GlobalX = x;
            GlobalY = y;
        }

        public Chunk Chunk { get { return World.Current.GetChunk(GlobalX, GlobalY); } }

        public void Move(int dx, int dy)
        {
            GlobalX += dx;
            GlobalY += dy;
        }

        public WorldPosition GetRelativePosition(int dx, int dy)
        {
            return new WorldPosition(GlobalX + dx, GlobalY + dy);
        }

        public bool SameAs(WorldPosition other)
        {
            return GlobalX == other.GlobalX && GlobalY == other.GlobalY;
        }

        /// <summary>
        /// The centre of the cell; the robot stands 0.5 below it.
        /// </summary>
        public Vector3 ToWorldCoordinates()
        {
            return new Vector3(GlobalX, GlobalY, 0);
        }

        public ChunkData GetBlock()
        {
            return World.Current.GetBlock(GlobalX, GlobalY);
        }

        public ChunkData GetBlock(int dx, int dy)
        {
            return World.Current.GetBlock(GlobalX + dx, GlobalY + dy);
        }

        /// <summary>
        /// -1 where there is no block (the sky).
        /// </summary>
        public int GetBlockType()
        {
            return GetBlockType(0, 0);
        }

        public int GetBlockType(int dx, int dy)
        {
            var block = GetBlock(dx, dy);
            return block == null ? -1 : block.BlockType;
        }

        public void SetBlockType(int dx, int dy, byte type)
        {
            World.Current.SetBlockType(GlobalX + dx, GlobalY + dy, type);
        }

        public void SetRevealed(bool revealed)
        {
            World.Current.SetRevealed(GlobalX, GlobalY, revealed);
        }

        /// <summary>
        /// True for a ladder, also one with a pillar standing in it.
        /// </summary>
        public bool IsLadder(int dx, int dy)
        {
            int type = GetBlockType(dx, dy);
            return type == ChunkData.BLOCK_LADDER || type == ChunkData.BLOCK_PILLAR_LADDER;
        }
    }
}

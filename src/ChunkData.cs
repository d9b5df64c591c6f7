/*
 * Describes one mine cell: its block type as a byte, its ore, its health and whether it has been
 * revealed. Properties turn the block type into movement and drilling rules. The BlockType enum
 * and the BLOCK_ constants give the same byte values, and ore_info holds the value, starting depth
 * and colour of each ore type by index.
 */
using Microsoft.Xna.Framework;

namespace RoboMiner2
{
    /// <summary>
    /// Kinds of cells. Entity is a cell held by a rock or a falling pillar.
    /// </summary>
    enum BlockType : byte
    {
        Air = 0,
        Dirt = 1,
        Bedrock = 2,
        Ladder = 3,
        Entity = 4,
        Box = 5,
        PillarLadder = 6,
        Pillar = 7,
    }

    /// <summary>
    /// One cell of the mine.
    /// </summary>
    class ChunkData
    {
        /// <summary>
        /// The byte constants let code compare and assign the byte BlockType field without casts;
        /// the enum is fully qualified because that field's name hides the type name inside this
        /// class.
        /// </summary>
        public const byte BLOCK_AIR = (byte)RoboMiner2.BlockType.Air;
        public const byte BLOCK_LADDER = (byte)RoboMiner2.BlockType.Ladder;
        public const byte BLOCK_PILLAR_LADDER = (byte)RoboMiner2.BlockType.PillarLadder;
        public const byte BLOCK_PILLAR = (byte)RoboMiner2.BlockType.Pillar;

        /// <summary>
        /// Highest valid ore index: ore_info has 23 entries, 0 to 22.
        /// </summary>
        public const int ORETYPE_MAX = 22;

        public struct OreInfo
        {
            /// <summary>
            /// Across ore_info the values step by a gap that grows by 10 each time: 10, 25, 50 and
            /// 85 differ by 15, 25 and 35.
            /// </summary>
            public float value;
            /// <summary>
            /// Rows below the surface where this ore starts to show.
            /// </summary>
            public int depth;
            public Color color;

            public OreInfo(float value, int depth, Color color)
            {
                this.value = value;
                this.depth = depth;
                this.color = color;
            }
        }

        /// <summary>
        /// Index 0 is no ore; the others rise in value and depth.
        /// </summary>
        public static OreInfo[] ore_info = new OreInfo[]
        {
            new OreInfo(0, 0, Color.Transparent),
            new OreInfo(10, 0, new Color(20, 20, 20)),
            new OreInfo(25, 6, new Color(160, 110, 90)),
            new OreInfo(50, 14, new Color(180, 180, 160)),
            new OreInfo(85, 22, new Color(200, 200, 210)),
            new OreInfo(130, 30, new Color(210, 110, 40)),
            new OreInfo(185, 40, new Color(90, 90, 110)),
            new OreInfo(250, 50, new Color(230, 230, 240)),
            new OreInfo(325, 60, new Color(255, 210, 0)),
            new OreInfo(410, 70, new Color(80, 255, 60)),
            new OreInfo(505, 80, new Color(150, 60, 200)),
            new OreInfo(610, 90, new Color(240, 200, 60)),
            new OreInfo(725, 100, new Color(220, 20, 50)),
            new OreInfo(850, 110, new Color(30, 60, 220)),
            new OreInfo(985, 120, new Color(20, 180, 80)),
            new OreInfo(1130, 130, new Color(200, 255, 255)),
            new OreInfo(1285, 140, new Color(40, 20, 50)),
            new OreInfo(1450, 150, new Color(255, 120, 200)),
            new OreInfo(1625, 160, new Color(120, 255, 120)),
            new OreInfo(1810, 170, new Color(170, 170, 200)),
            new OreInfo(2005, 180, new Color(0, 255, 160)),
            new OreInfo(2210, 190, new Color(255, 80, 0)),
            new OreInfo(2425, 200, new Color(255, 255, 255)),
        };

        public byte BlockType;
        public int OreType;
        /// <summary>
        /// Starts full, at 1.
        /// </summary>
        public float health = 1;
        public bool Revealed;

        RoboMiner2.BlockType Kind { get { return (RoboMiner2.BlockType)BlockType; } }

        /// <summary>
        /// Only Air and Ladder can be passed through; pillars, boxes, bedrock, dirt and entity
        /// cells are solid.
        /// </summary>
        public bool Solid { get { return Kind != RoboMiner2.BlockType.Air && Kind != RoboMiner2.BlockType.Ladder; } }

        /// <summary>
        /// Unlike Solid, a ladder counts here, so something can stand on top of a ladder cell.
        /// </summary>
        public bool CanWalkAbove { get { return Kind != RoboMiner2.BlockType.Air; } }

        public bool Moveable
        {
            get
            {
                // True for the four types that hold no dirt, box, bedrock or entity.
                return Kind == RoboMiner2.BlockType.Air || Kind == RoboMiner2.BlockType.Ladder ||
                       Kind == RoboMiner2.BlockType.Pillar || Kind == RoboMiner2.BlockType.PillarLadder;
            }
        }

        /// <summary>
        /// Bedrock, ladders, pillars and entity cells cannot be drilled.
        /// </summary>
        public bool Drillable { get { return Kind == RoboMiner2.BlockType.Dirt || Kind == RoboMiner2.BlockType.Box; } }

        /// <summary>
        /// Ladder and PillarLadder are left out, so a cell with a ladder gives no fall, even when
        /// it also holds a pillar.
        /// </summary>
        public bool FallFromHere { get { return Kind == RoboMiner2.BlockType.Air || Kind == RoboMiner2.BlockType.Pillar; } }
    }
}

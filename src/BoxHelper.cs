using System.ComponentModel;

namespace Assets {
    /// <summary>
    /// Box types and states. Value n stands for the tile 2^n; each description names the sprite
    /// under Resources. Bomb and SlashWhiteSpace lie below Empty, so neither is ever a best box.
    /// </summary>
    public static class BoxHelper {
        public enum BoxType {
            [Description("Boxes/bomb")]
            Bomb = -2,
            [Description("Boxes/slash")]
            SlashWhiteSpace = -1,
            [Description("Boxes/empty")]
            Empty = 0,
            [Description("Boxes/2")]
            Box2 = 1,
            [Description("Boxes/4")]
            Box4 = 2,
            [Description("Boxes/8")]
            Box8 = 3,
            [Description("Boxes/16")]
            Box16 = 4,
            [Description("Boxes/32")]
            Box32 = 5,
            [Description("Boxes/64")]
            Box64 = 6,
            [Description("Boxes/128")]
            Box128 = 7,
            [Description("Boxes/256")]
            Box256 = 8,
            [Description("Boxes/512")]
            Box512 = 9,
            [Description("Boxes/1024")]
            Box1024 = 10,
            [Description("Boxes/2048")]
            Box2048 = 11,
            [Description("Boxes/4096")]
            Box4096 = 12,
            [Description("Boxes/8192")]
            Box8192 = 13
        }

        public enum BoxState {
            Busy,
            Ready
        }

        /// <summary>
        /// The next tile up; the top tile stays the top tile.
        /// </summary>
        public static BoxType GetNextBoxType(BoxType boxType) {
            return boxType < BoxType.Box8192 ? boxType + 1 : BoxType.Box8192;
        }
    }
}

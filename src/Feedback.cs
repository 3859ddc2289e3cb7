/*
 * Plain mutable record with two flags, signed-byte tile and frame values, three short coordinates
 * and an int.
 */
namespace ResidentEvilWindowsMobile
{
    public class Feedback
    {
        public bool inUse;
        public bool ignoreUpdate;
        public sbyte type;
        public sbyte tileX;
        public sbyte tileY;
        public short x;
        public short y;
        public short z;
        public sbyte frame;
        public int uAnim;
    }
}

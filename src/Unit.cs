/*
 * Plain mutable record of flags, signed-byte values, one int and two long values; every field is
 * public and starts at false or zero.
 */
namespace ResidentEvilWindowsMobile
{
    public class Unit
    {
        public bool inUse;

        public sbyte tileX;
        public sbyte tileY;
        public sbyte frame;
        public sbyte lastFrame;
        public sbyte anim;
        public int uAnim;
        public sbyte dir;
        public sbyte type;
        public sbyte extraUnit;
        /// <summary>
        /// Both are signed bytes, so each holds only values from -128 to 127.
        /// </summary>
        public sbyte curHealth;
        public sbyte maxHealth;

        public sbyte moveX;
        public sbyte moveY;

        public bool newAnimCycle;
        public bool ignoreUpdate;
        public bool alwaysOnTop;

        public long lastMoveTime;
        public long lastAttackTime;
    }
}

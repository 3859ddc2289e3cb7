/*
 * Plain record whose constructor gives each instance its own Feedback, so feedback starts non-null
 * while all other fields start at their defaults.
 */
namespace ResidentEvilWindowsMobile
{
    public class Projectile
    {
        public bool inUse;

        public Feedback feedback;

        public long fireTime;

        public sbyte type;

        public short sx;
        public short sy;
        public short ex;
        public short ey;

        public short dist;

        public Projectile()
        {
            feedback = new Feedback();
        }
    }
}

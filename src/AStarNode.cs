/*
 * Plain data holder with two node links, next and parent, and four signed-byte values, each
 * limited to -128..127.
 */
namespace ResidentEvilWindowsMobile
{
    public class AStarNode
    {
        public AStarNode next;
        public AStarNode parent;
        public sbyte x;
        public sbyte y;
        public sbyte g;
        public sbyte h;
    }
}

/*
 * Plain data record pairing a character array with signed-byte and short fields.
 */
namespace ResidentEvilWindowsMobile
{
    public class Dialog
    {
        public sbyte type;
        public sbyte index;
        public char[] text;
        public short start;
    }
}

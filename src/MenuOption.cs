/*
 * Data record for one option; only name gets an array at construction, sized to 16 characters.
 */
namespace ResidentEvilWindowsMobile
{
    public class MenuOption
    {
        public char[] name = new char[16];
        public char[][] values;
        public sbyte nextMenu;
        public sbyte numValues;
        public sbyte curValue;
    }
}

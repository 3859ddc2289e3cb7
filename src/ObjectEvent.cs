namespace ResidentEvilWindowsMobile
{
    /// <summary>
    /// Plain pair of short values, each limited to -32768..32767.
    /// </summary>
    public class ObjectEvent
    {
        public short reObject;
        public short reEvent;
    }
}

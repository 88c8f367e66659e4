namespace Common.Constants
{
    /// <summary>
    /// The channels a bank MDR template has one rule each for (the template rule's ChanelId), in the order the form lists them.
    /// </summary>
    public enum MDRTypes
    {
        Mpos = 1,
        Pos = 2,
        tomato = 3,
        atfawry = 4
    }
}

namespace Common.Constants
{
    /// <summary>
    /// Direction of a logged communication message, seen from the Cube.
    /// </summary>
    public enum MessageDirectionEnum
    {
        Incoming = 1,
        Outgoing = 2
    }
}

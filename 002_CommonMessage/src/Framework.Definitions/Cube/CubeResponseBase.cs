using System.Runtime.Serialization;

namespace Framework.Definitions.Cube
{
    /// <summary>
    /// Base of the messages the Cube answers a POS terminal with.
    /// </summary>
    [DataContract]
    public class CubeResponseBase
    {
    }
}

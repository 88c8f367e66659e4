using System.Runtime.Serialization;

namespace Framework.Definitions.Cube
{
    /// <summary>
    /// Base of the messages a POS terminal sends to the Cube.
    /// </summary>
    [DataContract]
    public class CubeRequestBase
    {
    }
}

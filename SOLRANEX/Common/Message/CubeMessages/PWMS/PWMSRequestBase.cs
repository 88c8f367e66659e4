using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Base of the wallet (PWMS) requests a terminal sends (merchant, terminal, local time and secure hash are in CubeRequestBase).
    /// </summary>
    [DataContract]
    public class PWMSRequestBase : CubeRequestBase
    {
    }
}

/*
 * Response returning the profile's screen as a list of ConfTabModel tabs, each holding its
 * parameters and their values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TerminalMessages
{
    [DataContract]
    public class BuildConfigurationProfileRes : TransformResponseBase
    {
        [DataMember]
        public List<ConfTabModel> TabParameterList { get; set; }
    }
}

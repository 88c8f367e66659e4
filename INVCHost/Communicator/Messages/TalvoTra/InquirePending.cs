/*
 * Three collection modes, numbered 5 to 7, that split channel and cash handling.
 */
using Newtonsoft.Json;

namespace INVCHost.Communicator.Messages.TalvoTra
{
    public enum CcModes
    {
        BranchesPosNonCash = 5,
        AgentsMposCash = 6,
        AgentsMposNonCash = 7
    }
}

/*
 * Adds no fields of its own; any result comes through ResponseBase.
 */
using Framework.Definitions;
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]


    public class GetMoMoPayResetPasswordRes : ResponseBase
    {
    }
}

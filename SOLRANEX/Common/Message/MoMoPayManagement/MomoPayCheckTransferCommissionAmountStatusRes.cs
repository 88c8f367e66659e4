/*
 * Adds no fields of its own; any result comes through TransformResponseBase.
 */
using Common.Message.CubeMessages.PayLink;
using Framework.Definitions.Transform;

namespace Common.Message.MoMoPayManagement
{
    public class MomoPayCheckTransferCommissionAmountStatusRes : TransformResponseBase
    {
    }
}

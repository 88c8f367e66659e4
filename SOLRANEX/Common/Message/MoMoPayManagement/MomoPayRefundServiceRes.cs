/*
 * Returns a success flag and a Guid reference id.
 */
using Framework.Definitions;
using System;

namespace Common.Message.MoMoPayManagement
{
    public class MomoPayRefundServiceRes : ResponseBase
    {
        public bool Success { get; set; }

        public Guid ReferenceId { get; set; }
    }
}

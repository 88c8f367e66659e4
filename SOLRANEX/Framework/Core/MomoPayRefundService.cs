/*
 * Binds the generic MomoPayRefund operation to the MomoPayRefundServiceReq and
 * MomoPayRefundServiceRes message types without adding behavior of its own.
 */
using Common.Message.Framework.core;
using Common.Message.MoMoPayManagement;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;
using Framework.Manager;
using Framework.Core;
using Common.Constants;
using RestSharp;
using Common.Exceptions;
using Common.Message;
using Common.Message.CubeMessages;
using SOLRANEX.Adapters;
using SOLRANEX.Utilities;
using Common.Constants.Resources;
using System.Transactions;
using SOLRANEX.EntityDBHelper;

namespace Framework.Core
{
    public class MomoPayRefundService : MomoPayRefund<MomoPayRefundServiceReq, MomoPayRefundServiceRes>
    {
    }
}

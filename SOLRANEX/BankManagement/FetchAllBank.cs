///Bank operations
namespace SOLRANEX.BankManagement
{
    /// <summary>
    /// Fetch all bank details.
    /// </summary>
    public class FetchAllBank : FetchAllBank<Common.Message.BankMessages.FetchAllBankReq, Common.Message.BankMessages.FetchAllBankRes>
    {
    }
    /// <summary>
    /// FetchAllBank operation accepts request message type(<typeparamref name="T"/>) as Common.Message.BankMessages.FetchAllBankReq and response message type(<typeparamref name="R"/>) as Common.Message.BankMessages.FetchAllBankRes. Fetches all bank details.
    /// </summary>
    public class FetchAllBank<T, R> : Framework.Core.TransformOperationBase<T, R>
        where T : Common.Message.BankMessages.FetchAllBankReq, new()
        where R : Common.Message.BankMessages.FetchAllBankRes, new()
    {
        /// <summary>
        ///  Validate request parameter data.
        /// </summary>
        protected override void ValidateRequest(T requestParameter)
        {
            // Calls straight to the base so the framework's shared request validation still runs;
            // put extra checks after it.
            base.ValidateRequest(requestParameter);
        }

        /// <summary>
        ///  Operation to execute before further processing in Execute function
        /// </summary>
        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            base.BeforeExecute(requestParameter, responseParameter);
        }

        /// <summary>
        /// Primary place to execute operation processing logic.
        /// </summary>
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Replaces Banks with the full list from the helper. Nothing from the request filters
            // it.
            responseParameter.Banks = SOLRANEX.DBHelper.BankDBHelper.GetAllBanks();

            // Only reached if GetAllBanks returns without throwing, so Success follows a completed
            // fetch.
            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
        }

        /// <summary>
        /// Operation to handle after Execute function done.
        /// </summary>
        protected override void AfterExecute(T requestParameter, R responseParameter)
        {
            base.AfterExecute(requestParameter, responseParameter);
        }
    }
}

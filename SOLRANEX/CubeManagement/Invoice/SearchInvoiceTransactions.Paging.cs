/*
 * Part of the generic invoice search operation. BeforeExecute captures the request in a field, so
 * ValidatePagination, which takes no argument, can check its Page and PageSize. ComposeData
 * supplies the card acceptor id and terminal id as the hash data.
 */
using Common.Constants;
using Common.Exceptions;
using Framework.Core;
using System;
using System.Collections.Generic;

namespace SOLRANEX.CubeManagement.Invoice
{
    /// <summary>
    /// Paging check of the invoice search and the data its secure hash is computed over.
    /// </summary>
    public partial class SearchInvoiceTransactions<T, R>
    {
        /// <summary>
        /// Set by BeforeExecute and null until then. ValidatePagination treats null as a failed
        /// check.
        /// </summary>
        private T pagedRequest;

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            // Assigned ahead of the base call, so the field already holds this request while the
            // base BeforeExecute runs.
            pagedRequest = requestParameter;
            base.BeforeExecute(requestParameter, responseParameter);
        }

        /// <summary>
        /// The page asked for is a positive page number with a positive page size.
        /// </summary>
        private bool ValidatePagination()
        {
            // Failures are caught here, not thrown on: the exception is kept in validationEx,
            // added to ListExceptionDetails, and the method returns false. For example, a Page of
            // "0", a PageSize of "abc" or a null request all end this way.
            try
            {
                int page;
                int pageSize;
                if (pagedRequest == null
                    || !int.TryParse(pagedRequest.Page, out page) || page <= 0
                    || !int.TryParse(pagedRequest.PageSize, out pageSize) || pageSize <= 0)
                {
                    throw new SOLRANEXSystemException(string.Format(MwServerConstants.RequestFieldsRequiredError, "Page,PageSize"));
                }

                return true;
            }
            catch (Exception ex)
            {
                validationEx = ex;
                ListExceptionDetails.Add(new ExceptionDetails(ex));
            }

            return false;
        }

        private string ComposeData(T request)
        {
            return ComposeData(new Dictionary<string, string>
            {
                { MwServerConstants.CardAcceptorIDcode, request.CardAcceptorIDcode },
                { MwServerConstants.CardAcceptorTerminalID, request.CardAcceptorTerminalID }
            });
        }
    }
}

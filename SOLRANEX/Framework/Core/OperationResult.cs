/*
 * Marks an operation's response as failed, starting from either an exception or a plain message.
 * SetFailure(response, ex) chooses the message and, for exceptions outside the SOLRANEX set and
 * for SOLRANEXSystemException, logs the exception to get a ticket. It then passes both to
 * SetFailure(response, message, ticket), which writes them according to the response's shape: into
 * Errors and ErrorTicket of a ResponseBase, and by reflection into a writable Success property
 * and, for other responses, into a blank Message property.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.Exceptions;
using Framework.Definitions;
using Framework.Manager;

namespace Framework.Core
{
    /// <summary>
    /// Turns what went wrong in an operation into its response: a SOLRANEX exception answers its own message,
    /// anything else is logged and answered with a generic error and the ticket of the logged exception.
    /// </summary>
    internal static class OperationResult
    {
        /// <summary>
        /// True for the six exception types whose message can be returned to the caller unchanged;
        /// a null exception gives false, since an "is" test on null fails.
        /// </summary>
        public static bool IsSOLRANEXException(Exception ex)
        {
            return ex is SOLRANEXBusinessException || ex is SOLRANEXSystemException || ex is SOLRANEXException
                || ex is SOLRANEXNotAuthorizedException || ex is DataNotFoundException || ex is DataAuthException;
        }

        public static void SetFailure(object response, Exception ex, string ip = null, long communicationLogId = 0)
        {
            string message;
            long ticket = 0;
            if (IsSOLRANEXException(ex))
            {
                message = ex.Message;
                // Among these types only the system kind is logged, so business, auth and
                // data-not-found errors go out with ticket 0.
                if (ex is SOLRANEXSystemException)
                {
                    ticket = LogManager.LogException(ex, communicationLogId, false, ip);
                }
            }
            else
            {
                // An unexpected exception's own text stays in the log and never reaches the
                // response; the caller sees only the generic error and the ticket.
                ticket = LogManager.LogException(ex, communicationLogId, false, ip);
                message = BusinessExceptionConstants.UnexpectedError;
            }
            SetFailure(response, message, ticket);
        }

        public static void SetFailure(object response, string message, long ticket = 0)
        {
            if (response == null)
            {
                return;
            }
            var responseBase = response as ResponseBase;
            if (responseBase != null)
            {
                if (responseBase.Errors == null)
                {
                    responseBase.Errors = new List<string>();
                }
                responseBase.Errors.Add(message);
                // Ticket 0 means nothing was logged, so an ErrorTicket already on the response is
                // kept.
                if (ticket > 0)
                {
                    responseBase.ErrorTicket = ticket;
                }
            }
            // Success is set by reflection so that responses not derived from ResponseBase are
            // marked too; a Success property of any other type is left unchanged.
            var type = response.GetType();
            var success = type.GetProperty("Success");
            if (success != null && success.CanWrite)
            {
                if (success.PropertyType == typeof(SuccessEnum))
                {
                    success.SetValue(response, SuccessEnum.Failure);
                }
                else if (success.PropertyType == typeof(bool) || success.PropertyType == typeof(bool?))
                {
                    success.SetValue(response, false);
                }
                else if (success.PropertyType == typeof(string))
                {
                    // A string Success receives "False".
                    success.SetValue(response, false.ToString());
                }
            }
            var messageProperty = type.GetProperty("Message");
            // Message is written only when the response is not a ResponseBase and Message is still
            // blank, so an earlier message wins; for example, ticket 42 with message "X" gives
            // "42:X".
            if (responseBase == null && messageProperty != null && messageProperty.CanWrite && messageProperty.PropertyType == typeof(string)
                && string.IsNullOrWhiteSpace(messageProperty.GetValue(response) as string))
            {
                messageProperty.SetValue(response, ticket > 0 ? string.Format("{0}:{1}", ticket, message) : message);
            }
        }
    }
}

namespace Framework.Definitions
{
    /// <summary>The result of a response (ResponseBase.Success) under the name some portal screens compare it with.</summary>
    public static class MessageStatusCode
    {
        /// <summary>
        /// These are const, so their values are copied into callers when compiled.
        /// </summary>
        public const SuccessEnum Success = SuccessEnum.Success;
        public const SuccessEnum Failure = SuccessEnum.Failure;
    }
}

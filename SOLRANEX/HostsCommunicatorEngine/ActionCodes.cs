namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// MWActionCode values answered to a terminal, as text-ready numbers.
    /// </summary>
    public static class ActionCodes
    {
        /// <summary>
        /// Constants, so they can serve as case labels; the values always follow MWActionCodes.
        /// </summary>
        public const int Success = (int)MWActionCodes.Success;
        public const int Failure = (int)MWActionCodes.Failure;
        public const int RefreshTransaction = (int)MWActionCodes.RefreshTransaction;
    }
}

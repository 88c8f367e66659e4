using Framework.Definitions;

namespace Portal.Base
{
    /// <summary>The outcome a Cube response reports (its Success), as the portal's controllers compare it.</summary>
    public static class OperationResult
    {
        public const SuccessEnum Success = SuccessEnum.Success;
        public const SuccessEnum Failure = SuccessEnum.Failure;
    }
}

using Framework.Definitions;

namespace Portal.Base
{
    /// <summary>The outcome a Cube business operation reports (its response's Success), as the portal's controllers compare it.</summary>
    public static class BusinessOperationResult
    {
        public const SuccessEnum Success = SuccessEnum.Success;
        public const SuccessEnum Failure = SuccessEnum.Failure;
    }
}

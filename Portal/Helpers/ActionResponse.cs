namespace Portal.Helpers
{
    /// <summary>
    /// The answer of a portal action to the page's script: whether it succeeded and its data.
    /// </summary>
    public class ActionResponse<TStatus, TData>
    {
        public ActionResponse(TStatus status, TData data)
        {
            Status = status;
            Data = data;
        }

        public TStatus Status { get; set; }

        public TData Data { get; set; }
    }
}

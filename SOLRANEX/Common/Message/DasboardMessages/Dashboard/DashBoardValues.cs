/*
 * Pairs a named dashboard element with its decimal value.
 */
namespace Common.Message.DasboardMessages.Dashboard
{
    public class DashBoardValues
    {
        public string ElementName { get; set; }

        public decimal Value { get; set; }
    }
}

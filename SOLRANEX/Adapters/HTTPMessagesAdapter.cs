/*
 * Maps a message format to a new instance of its HTTP-side adapter, so callers get format-specific
 * request and response conversion through the base adapter's virtual methods. Each call builds a
 * fresh adapter, and a format with no case here yields null.
 */
namespace SOLRANEX.Adapters
{
	public abstract class HTTPMessagesAdapter : MessagesAdapter
	{
		public static HTTPMessagesAdapter CreateAdapter(Common.Constants.MessageFormat format)
		{
			switch (format)
			{
				case Common.Constants.MessageFormat.MiGS:
					return new MiGSMessagesAdapter();
				case Common.Constants.MessageFormat.MPGS:
					return new MPGSMessagesAdapter();
				case Common.Constants.MessageFormat.BEE:
					return new BEEMessagesAdapter();
				case Common.Constants.MessageFormat.CyberSource:
					return new CyberSourceAdapter();
				case Common.Constants.MessageFormat.FD:
					return new FDSoapMessagesAdapter();
				case Common.Constants.MessageFormat.CYDAREL:
					return new CYDARELMessagesAdapter();
				case Common.Constants.MessageFormat.EPG:
					return new EPGAdapter();
				case Common.Constants.MessageFormat.Samsung:
					return new SamsungAdapter();
				case Common.Constants.MessageFormat.RENMETECTouchPoints:
					return new RENMETECTouchPointsAdapter();
				case Common.Constants.MessageFormat.ApplePay:
					return new ApplePayAdapter();
				// Both bank-notification formats share one adapter type.
				case Common.Constants.MessageFormat.BankNotificationJSON:
				case Common.Constants.MessageFormat.BankNotificationmanagement:
					return new BankNotificationmanagementAdapter();
				case Common.Constants.MessageFormat.Benefit:
					return new BenefitMessagesAdapter();
				// These three formats all resolve to the same MOMOPay adapter class.
				case Common.Constants.MessageFormat.MOMOPay:
				case Common.Constants.MessageFormat.MerchantPresented:
				case Common.Constants.MessageFormat.MerchantPresentedPush:
					return new MOMOPayMessagesAdapter();
				case Common.Constants.MessageFormat.YellowBirdDelivery:
					return new YellowBirdDeliveryAdapter();
				case Common.Constants.MessageFormat.MOMOPayNotification:
					return new MOMOPayNotificationMessagesAdapter();
			}
			// Unlisted formats fall through to null, so callers must check the result before using
			// it.
			return null;
		}
	}
}

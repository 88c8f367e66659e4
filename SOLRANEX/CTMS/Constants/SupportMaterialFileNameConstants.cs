/*
 * Holds the file names of two pairs of support manuals, each pair in English and Arabic.
 */
namespace CTMS.Constants
{
	public class SupportMaterialFileNameConstants
	{
		public static string DefaultEN = "Paybox manual_English.pdf";
		public static string DefaultAR = "Paybox manual_Arabic.pdf";
		public static string UPGEN = "CYDAREL Paybox manual_English.pdf";
		public static string UPGAR = "CYDAREL Paybox manual_Arabic.pdf";
	}
}

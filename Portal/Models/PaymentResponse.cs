/*
 * Payment reply fields, each a string that starts empty rather than null.
 */
namespace Portal.Models
{ 

    public class PaymentResponse
    {

        public string  status = "";
        public string result="";
        public string error="";
        public string errorText="";
        public string Exception="";
        public PaymentResponse() 
        { 
        }

        
    }
}

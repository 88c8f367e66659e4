/*
 * Request body with an id and trandata, both starting empty.
 */
namespace Portal.Models
{ 

    public class FinalRequest
    {

        public string id = "";
        public string trandata = "";
        public FinalRequest() 
        { 
        }

      
    }
}

/*
 * Carries login form input. Only VerificationCode is marked Required, so validation fails when
 * that code is missing or empty.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Portal.ViewModels
{
    public class LoginViewModel
    {
        [Display(Name = "User Name")]
        public string UserName { get; set; }

        /// <summary>
        /// DataType.Password makes MVC editor helpers render a masked password input.
        /// </summary>
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }

        [Display(Name = "Remember me?")]
        public bool RememberMe { get; set; }

        [Required]
        [Display(Name = "Code")]
        public string VerificationCode { get; set; }

        public int UserId { get; set; }
    }
}

using Common.DbPropertyLayer;
using Portal.Models;
using Portal.Areas.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace Portal.Areas.ViewModels
{
    /// <summary>
    /// Search view model base class
    /// </summary>
    public class SearchViewModelBase
    {
        // current page
        private int _grid_page;
        /// <summary>
        /// This is separate from grid_page; setting one does not change the other.
        /// </summary>
        public int CurrentPage { get; set; }

        // total items count
        public int ItemsCount { get; set; }

        /// <summary>
        /// Paging index for the grid. A stored 0, which is also the default for a new instance,
        /// reads back as 1. Negative values are returned unchanged.
        /// </summary>
        public int grid_page
        {
            get
            {
                if (_grid_page == 0)
                    return 1;
                return _grid_page;
            }
            set
            { _grid_page = value; }
        }
        public string grid_column { get; set; }
        public bool IsForExport { get; set; }
        public bool IsForPDFExport { get; set; }
        public bool IsForExportMDR { get; set; }
        /// <summary>
        /// This defaults to asc when the request carries no direction.
        /// </summary>
        public SortEnum grid_dir { get; set; }
        /// <summary>
        /// This is a public field, not a property, so the MVC model binder never fills it from the
        /// request. Each instance starts with the constant.
        /// </summary>
        public int DispalyLength = CTMS.Constants.PortalConstants.GridDisplayLength;
    }
}

namespace Portal.Areas.UserManagement.ViewModels
{
    /// <summary>
    /// Register view model
    /// </summary>
    public class RegisterViewModel
    {
        /// <summary>
        /// Allows letters, digits, space and . &amp; : ' - @ \ _. The doubled escapes resolve to a
        /// literal backslash on each side of the underscore. The attribute skips null and empty
        /// values, and UserName has no [Required], so a blank name passes.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        [Display(Name = "User Name")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the user role.
        /// </summary>
        /// <value>
        /// The user role.
        /// </value>
        [Required]
        [Display(Name = "User Role")]
        public string UserRole { get; set; }

        /// <summary>
        /// Gets or sets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        [RegularExpression("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,10})+)$", ErrorMessage = "Invalid email format.")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the phone.
        /// </summary>
        /// <value>
        /// The phone.
        /// </value>
        [Phone]
        [RegularExpression("^([0-9\\+]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string Phone { get; set; }

        public bool IsDeleted { get; set; }

        /// <summary>
        /// Gets or sets the bank identifier.
        /// </summary>
        /// <value>
        /// The bank identifier.
        /// </value>
        public long? BankId { get; set; }

        /// <summary>
        /// Gets or sets the terminal node identifier.
        /// </summary>
        /// <value>
        /// The terminal node identifier.
        /// </value>
        public int? TerminalNodeId { get; set; }

        /// <summary>
        /// Gets or sets the bank list.
        /// </summary>
        /// <value>
        /// The bank list.
        /// </value>
        public List<SelectListItem> BankList { get; set; }

        /// <summary>
        /// Gets or sets the roles list.
        /// </summary>
        /// <value>
        /// The roles list.
        /// </value>
        public List<SelectListItem> RolesList { get; set; }

        /// <summary>
        /// Gets or sets the merchant list.
        /// </summary>
        /// <value>
        /// The merchant list.
        /// </value>
        public List<SelectListItem> MerchantList { get; set; }

        /// <summary>
        /// Gets or sets the terminal list.
        /// </summary>
        /// <value>
        /// The terminal list.
        /// </value>
        public List<SelectListItem> TerminalList { get; set; }

        /// <summary>
        /// Gets or sets the merchant list model.
        /// </summary>
        /// <value>
        /// The merchant list model.
        /// </value>
        public List<SelectListItem> MerchantsListModel { get; set; }

        /// <summary>
        /// Gets or sets the merchant branches list model.
        /// </summary>
        /// <value>
        /// The merchant branches list model.
        /// </value>
        public ComboBoxModel MerchantBranchesListModel { get; set; }

        /// <summary>
        /// Gets or sets the merchant identifier.
        /// </summary>
        /// <value>
        /// The merchant identifier.
        /// </value>
        public long? MerchantId { get; set; }

        /// <summary>
        /// Gets or sets the merchant branch identifier.
        /// </summary>
        /// <value>
        /// The merchant branch identifier.
        /// </value>
        public long? MerchantBranchId { get; set; }

        public int NotificationId { get; set; }
        public List<SelectListItem> NotificationMethod { get; set; }

        public bool RegisterByMobile { get; set; }

        public string[] ApprovalModuleAccessList { get; set; }

        public MultiSelectListModel ApprovalModuleAccessListModel { get; set; }

        public long? PipelineParentId { get; set; }

        public DateTime? ExpirationDate { get; set; }

    }

    /// <summary>
    /// Seacrh User Status View Model
    /// </summary>
    public class SearchUserStatusViewModel : SearchViewModelBase
    {
        /// <summary>
        /// Uses the same character set as RegisterViewModel.UserName. SearchUserViewModel.UserName
        /// has no such pattern.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string UserName { get; set; }

        public string UserRole { get; set; }

        public string FullName { get; set; }

        /// <summary>
        /// This search form checks the address with [EmailAddress], not the stricter pattern used
        /// on the register and update models. An address can therefore be searchable but not
        /// storable.
        /// </summary>
        [EmailAddress]
        public string Email { get; set; }

        [Phone]
        [RegularExpression("^([0-9\\+]+)$", ErrorMessage = "Numeric only.")]
        public string Phone { get; set; }

        public int CurrentUserId { get; set; }

        public List<SelectListItem> RolesList { get; set; }

        public List<SearchUser> Users { get; set; }

        public int? Status { get; set; }

        public List<SelectListItem> UserStatus { get; set; }

        /// <summary>
        /// Gets or sets the bank identifier.
        /// </summary>
        /// <value>
        /// The bank identifier.
        /// </value>
        public long? BankId { get; set; }

        /// <summary>
        /// Gets or sets the name of the bank.
        /// </summary>
        /// <value>
        /// The name of the bank.
        /// </value>
        public string BankName { get; set; }

        /// <summary>
        /// Gets or sets the bank list.
        /// </summary>
        /// <value>
        /// The bank list.
        /// </value>
        public List<SelectListItem> BankList { get; set; }

        public ComboBoxModel MerchantList { get; set; }

        public long? MerchantRefId { get; set; }
    }

    /// <summary>
    /// Search user view model
    /// </summary>
    public class SearchUserViewModel : SearchViewModelBase
    {
        public string UserName { get; set; }

        public string UserRole { get; set; }

        public string FullName { get; set; }

        [EmailAddress]
        public string Email { get; set; }

        [Phone]
        [RegularExpression("^([0-9\\+]+)$", ErrorMessage = "Numeric only.")]
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the bank identifier.
        /// </summary>
        /// <value>
        /// The bank identifier.
        /// </value>
        public long? BankId { get; set; }

        /// <summary>
        /// Gets or sets the terminal node identifier.
        /// </summary>
        /// <value>
        /// The terminal node identifier.
        /// </value>
        public int? TerminalNodeId { get; set; }

        public bool isOnlineOnly { get; set; }


        public int CurrentUserId { get; set; }

        /// <summary>
        /// Gets or sets the bank list.
        /// </summary>
        /// <value>
        /// The bank list.
        /// </value>
        public List<SelectListItem> BankList { get; set; }

        /// <summary>
        /// Gets or sets the roles list.
        /// </summary>
        /// <value>
        /// The roles list.
        /// </value>
        public List<SelectListItem> RolesList { get; set; }

        /// <summary>
        /// Gets or sets the terminal list.
        /// </summary>
        /// <value>
        /// The terminal list.
        /// </value>
        public List<SelectListItem> TerminalList { get; set; }

        /// <summary>
        /// Gets or sets the users.
        /// </summary>
        /// <value>
        /// The users.
        /// </value>
        public List<SearchUser> Users { get; set; }

        /// <summary>
        /// Gets or sets the terminal list model.
        /// </summary>
        /// <value>
        /// The terminal list model.
        /// </value>
        public ComboBoxModel TerminalListModel { get; set; }

        public bool IsRegister { get; set; }

        public List<SelectListItem> UserStatus { get; set; }

        public ComboBoxModel MerchantList { get; set; }

        public long? MerchantRefId { get; set; }
    }

    /// <summary>
    /// Update user view model
    /// </summary>
    public class UpdateUserViewModel
    {
        /// <summary>
        /// Only a maximum of 56 is enforced here, with no minimum. Here {1} in the message is
        /// replaced by that maximum.
        /// </summary>
        [Required]
        [StringLength(56, ErrorMessage = "The {0} must be at least {1} characters long.")]
        [Display(Name = "User Name")]
        public string UserName { get; set; }

        [Display(Name = "User ID")]
        public int Id { get; set; }

        [DataType(DataType.Password)]
        [Display(Name = "Old Password")]
        public string OldPassword { get; set; }

        /// <summary>
        /// The length must be between 4 and 100 when a value is given. A null value passes, so
        /// leaving the new password blank is not rejected by this attribute.
        /// </summary>
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 4)]
        [DataType(DataType.Password)]
        [Display(Name = "New Password")]
        public string NewPassword { get; set; }

        /// <summary>
        /// This must equal NewPassword. When both are null they compare equal and validation
        /// passes.
        /// </summary>
        [DataType(DataType.Password)]
        [Display(Name = "Confirm password")]
        [System.ComponentModel.DataAnnotations.Compare("NewPassword", ErrorMessage = "The password and confirmation password do not match.")]
        public string ConfirmPassword { get; set; }

        /// <summary>
        /// Gets or sets the user role.
        /// </summary>
        /// <value>
        /// The user role.
        /// </value>
        public string UserRole { get; set; }

        public string UserRoleDescription { get; set; }

        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string FullName { get; set; }

        /// <summary>
        /// Same address pattern as RegisterViewModel.Email, so the same hyphen and suffix-length
        /// limits apply.
        /// </summary>
        [RegularExpression("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,10})+)$", ErrorMessage = "Special characters are not allowed.")]
        public string Email { get; set; }

        /// <summary>
        /// The '+' appears twice in the class, which still means digits and plus signs only.
        /// Together with the 11-character cap, "+2012345678" (11 characters) is the longest
        /// accepted international form.
        /// </summary>
        [RegularExpression("^([+0-9\\+]+)$", ErrorMessage = "Special characters are not allowed.")]
        [Phone]
        [StringLength(11, ErrorMessage = "The {0} must be at least {1} characters long.")]
        public string Phone { get; set; }

        /// <summary>
        /// Gets or sets the bank identifier.
        /// </summary>
        /// <value>
        /// The bank identifier.
        /// </value>
        public long? BankId { get; set; }

        /// <summary>
        /// Unlike the other name patterns, this one does not admit backslash or underscore. A bank
        /// name containing either fails here even if it passed elsewhere.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string BankName { get; set; }

        /// <summary>
        /// Gets or sets the terminal node identifier.
        /// </summary>
        /// <value>
        /// The terminal node identifier.
        /// </value>
        public int? TerminalNodeId { get; set; }

        /// <summary>
        /// Gets or sets the bank list.
        /// </summary>
        /// <value>
        /// The bank list.
        /// </value>
        public List<SelectListItem> BankList { get; set; }

        public List<SelectListItem> TerminalList { get; set; }

        //Merchants
        public List<SelectListItem> MerchantsListModel { get; set; }

        public ComboBoxModel MerchantBranchesListModel { get; set; }

        public long? MerchantRefId { get; set; }

        /// <summary>
        /// This allows backslash and underscore, matching FullName rather than BankName.
        /// </summary>
        [RegularExpression("^([a-zA-Z0-9 \\.\\&\\:\\'\\-\\@\\\\_\\\\]+)$", ErrorMessage = "Special characters are not allowed.")]
        public string MerchantName { get; set; }

        public long? MerchantBranchId { get; set; }

        /// <summary>
        /// This is nullable here but a non-nullable int on RegisterViewModel. On register, a
        /// missing value binds as 0.
        /// </summary>
        public int? NotificationId { get; set; }
        public List<SelectListItem> NotificationMethod { get; set; }


        public string[] ApprovalModuleAccessList { get; set; }

        public MultiSelectListModel ApprovalModuleAccessListModel { get; set; }

        public long? PipelineParentId { get; set; }

        public List<SelectListItem> RolesList { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string Address { get; set; }

        public string CommercialRegNo { get; set; }

        public string ContactPersonNationalId { get; set; }

        /// <summary>
        /// Display names here label the fields in generated labels and validation messages; the
        /// remaining new fields carry no validation.
        /// </summary>
        [Display(Name = "Acquirer Id")]
        public string AcquirerId { get; set; }
        [Display(Name = "Contact Person Phone")]
        public string ContactPersonPhone { get; set; }
    }

    public class UserViewModel
    {
        public UserProfile Profile { get; set; }
        public List<SelectListItem> UserStatus { get; set; }
    }

    public class LocalPasswordViewModel
    {
        [Display(Name = "User Id")]
        public int UserId { get; set; }
        public string UserRole { get; set; }
    }
}

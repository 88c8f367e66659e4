/*
 * Builds the option lists a merchant form needs and stores them on a MerchantViewModel, mostly by
 * fetching lookup data through SecureExecute with LookupManagementHelper, sorting it by display
 * name, adding a "Select..." item with an empty value where the code does so, and preselecting
 * entries from values already on the model. The method also writes defaults back into the model:
 * the merchant country, the settlement country and, for bank users, the bank. Later lookups read
 * those written values, so the order of steps matters. The merchant's state list uses the country
 * that may have just been defaulted, and the Tahweel scheme lookup uses the bank that may have
 * just been overridden. It ends by deriving display names for the wallet account fields and
 * HTML-decoding the terms text.
 */
using CommunicationHelper;
using CTMS.Constants;
using Common.Message.ConfParamaterMessages;
using Common.Message.LookupMessages;
using Framework.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Common.DbPropertyLayer;
using Common.Constants;
using Portal.Base;
using Portal.Areas.MerchantManagement.ViewModels;
using Portal.Models;

namespace Portal.Areas.MerchantManagement.Controllers
{
    public partial class MerchantsController : BaseController
    {
        #region Methods
        /// <summary>
        /// model.Merchant and model.MerchantSettlementAccount are dereferenced without null checks,
        /// so both must exist before the call. model.WalletAccount may be null; every wallet-based
        /// step checks for that first.
        /// </summary>
        private void FillLookUps(MerchantViewModel model)
        {
            model.NotificationMethod = new List<SelectListItem>();
            // Each entry's key becomes the option value through ToString, and its value becomes
            // the visible text.
            foreach (var method in CTMS.Constants.NotificationMethod.MethodData)
            {
                model.NotificationMethod.Add(new SelectListItem() { Text = method.Value, Value =method.Key.ToString() });
            }
            List<Lookup> lstBank = new List<Lookup>();
            FetchLookupReq objReq = new FetchLookupReq();
            objReq.Entity = LookupEntities.Banks;
            // When the response carries no Lookup list, lstBank stays empty, so the bank list
            // holds only the placeholder.
            FetchLookupRes objRes = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq);
            if (objRes.Lookup != null)
            {
                lstBank = objRes.Lookup.OrderBy(l => l.DisplayName).ToList();
            }
            // The placeholder is inserted after sorting, so it stays first rather than being
            // sorted among the banks.
            lstBank.Insert(0, new Lookup { DisplayName = "Select...", Value = "" });
            model.BankList = new SelectList(lstBank, "Value", "DisplayName");
            

            // This call passes the entity directly with includeInConfig instead of going through
            // SecureExecute. The same result feeds both terminal type lists below, and each list
            // gets its own SelectListItem objects from its own ConvertAll.
            var itemsMDRExp = LookupManagementHelper.Instance.GetLookup(LookupEntities.TerminalTypes, includeInConfig: true);
            // Values are ordered as strings, not as numbers, so "103" sorts before "99".
            itemsMDRExp = itemsMDRExp.OrderBy(x => x.Value).ToList();
            model.TerminalTypeListMDRExp = new List<SelectListItem>();
            // An item is marked selected if it matches TerminalTypeIdMDRExp or if its value is
            // "103". When the model id is something else, two items can carry Selected = true.
            model.TerminalTypeListMDRExp.AddRange(itemsMDRExp.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value, Selected = (x.Value == Convert.ToString(model.TerminalTypeIdMDRExp)) || x.Value == "103" }));
            var vpos_v2_pres = model.TerminalTypeListMDRExp.FirstOrDefault(x => x.Value == "105");
            // Both sides are upper-cased, so the environment match ignores case. In CTMS the "105"
            // item is relabelled and a "106" item is appended after the sorted items. Elsewhere
            // the "105" item is removed. If "105" is absent, CTMS gets no "106" either.
            if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.CTMS.ToString().ToUpper()) // add vpos_v2_pres_not for CTMS only 
            {
                if (vpos_v2_pres != null)
                {
                    vpos_v2_pres.Text = "VPOS Card Present";
                    model.TerminalTypeListMDRExp.Add(new SelectListItem { Text = "VPOS Card Not Present", Value = "106" });
                }
            }
            else { if (vpos_v2_pres != null) { model.TerminalTypeListMDRExp.Remove(vpos_v2_pres); } }

            // This repeats the rules above for the MDR list, using TerminalTypeIdMDR. Because the
            // items are separate objects, relabelling or removing in one list leaves the other
            // list untouched.
            model.TerminalTypeListMDR = new List<SelectListItem>();
            model.TerminalTypeListMDR.AddRange(itemsMDRExp.ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value, Selected = (x.Value == Convert.ToString(model.TerminalTypeIdMDR)) || x.Value == "103" }));
            var vpos_v2_pres1 = model.TerminalTypeListMDR.FirstOrDefault(x=> x.Value == "105");
            if (Resources.PortalResource.Environment.ToUpper() == EnvironmentName.CTMS.ToString().ToUpper()) // add vpos_v2_pres_not for CTMS only 
            {
                if (vpos_v2_pres1 != null)
                {
                    vpos_v2_pres1.Text = "VPOS Card Present";
                    model.TerminalTypeListMDR.Add(new SelectListItem { Text = "VPOS Card Not Present", Value = "106" });
                }
            }
            else { if (vpos_v2_pres1 != null) { model.TerminalTypeListMDR.Remove(vpos_v2_pres1); } }


            List<Lookup> pmltmt = new List<Lookup>();
            FetchLookupReq objReq1 = new FetchLookupReq();
            objReq1.Entity = LookupEntities.PmltmtList;
            // A merchant with no bank is sent as bank id 0. This runs before the bank-user
            // override further down, so it uses the bank already on the model.
            objReq1.BankId = model.Merchant.BankId == null ? 0 : model.Merchant.BankId.Value;
            FetchLookupRes objRes1 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq1);
            if (objRes1.Lookup != null)
            {
                pmltmt = objRes1.Lookup.OrderBy(l => l.DisplayName).ToList();
            }
            pmltmt.Insert(0, new Lookup { DisplayName = "Select...", Value = "" });
            // No selected value is passed, so nothing in this list is preselected here.
            model.BankMDRTemplateList = new SelectList(pmltmt, "Value", "DisplayName");

            // The category code list has no placeholder. An empty response yields an empty
            // required combo box.
            List<Lookup> categoryCodeLookups = new List<Lookup>();
            FetchLookupReq objReq2 = new FetchLookupReq();
            objReq2.Entity = LookupEntities.CategoryCodeList;
            FetchLookupRes objRes2 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq2);
            if (objRes2.Lookup != null)
            {
                categoryCodeLookups = objRes2.Lookup.OrderBy(l => l.DisplayName).ToList();
            }

            ComboBoxModel categoryCodeComboBoxModel = new ComboBoxModel();
            categoryCodeComboBoxModel.ControlId = ControlPropertyConstants.CategoryCodeId;
            categoryCodeComboBoxModel.Label = ControlPropertyConstants.CategoryCodeLabel;
            categoryCodeComboBoxModel.PlaceHolder = ControlPropertyConstants.CategoryCode;
            categoryCodeComboBoxModel.ControlName = ControlPropertyConstants.CategoryCode;
            categoryCodeComboBoxModel.IsRequired = true;
            // SelectList marks as selected the item whose value equals the string form of
            // CategoryCodeId. A null id selects nothing.
            var list = new SelectList(categoryCodeLookups, "Value", "DisplayName", model.Merchant.CategoryCodeId);
            categoryCodeComboBoxModel.Items = list.ToList();
            model.CodeCategoryList = categoryCodeComboBoxModel;

            List<Lookup> countryLookups = new List<Lookup>();
            FetchLookupReq objReq3 = new FetchLookupReq();
            objReq3.Entity = LookupEntities.Country;
            FetchLookupRes objRes3 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq3);
            if (objRes3.Lookup != null)
            {
                countryLookups = objRes3.Lookup.OrderBy(l => l.DisplayName).ToList();
            }
            ComboBoxModel countryComboBoxModel = new ComboBoxModel();
            countryComboBoxModel.ControlId = ControlPropertyConstants.MerchantCountryId;
            countryComboBoxModel.Label = ControlPropertyConstants.MerchantCountryLabel;
            countryComboBoxModel.PlaceHolder = ControlPropertyConstants.MerchantCountry;
            countryComboBoxModel.ControlName = ControlPropertyConstants.MerchantCountry;
            countryComboBoxModel.IsRequired = true;

            SelectList countriesList = null;

            // A stored positive country id wins. Otherwise a default country is chosen by exact
            // display name. IsLibya is lower-cased first, so "True" and "TRUE" both pick the Libya
            // default.
            if (model.Merchant.CountryId != null && model.Merchant.CountryId > 0)
            {
                countriesList = new SelectList(countryLookups, "Value", "DisplayName", model.Merchant.CountryId);
            }
            else
            {
                Lookup countryLookup;
                if (Resources.PortalResource.IsLibya.ToLower() == "true")
                    countryLookup = countryLookups.FirstOrDefault(w => w.DisplayName == PortalConstants.LibyaDefaultCountry);

                else countryLookup = countryLookups.FirstOrDefault(w => w.DisplayName == PortalConstants.DefaultCountry);
                if (countryLookup != null)
                {
                    // The chosen default is written back to the model, so the state lookup further
                    // down runs for this country. Convert.ToInt32 throws a FormatException if the
                    // lookup value is not an integer string.
                    model.Merchant.CountryId = Convert.ToInt32(countryLookup.Value);
                    countriesList = new SelectList(countryLookups, "Value", "DisplayName", countryLookup.Value);
                }
                else
                {
                    // When no lookup has the default display name, nothing is preselected and
                    // CountryId keeps its null or non-positive value.
                    countriesList = new SelectList(countryLookups, "Value", "DisplayName");
                }
            }
            countryComboBoxModel.Items = countriesList.ToList();
            model.CountryList = countryComboBoxModel;


            List<Lookup> lstGovermate = new List<Lookup>();
            FetchLookupReq objReq4 = new FetchLookupReq();
            objReq4.Entity = LookupEntities.GovernorateList;
            FetchLookupRes objRes4 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq4);
            if (objRes4.Lookup != null)
            {
                lstGovermate = objRes4.Lookup.OrderBy(l => l.DisplayName).ToList();
            }
            ComboBoxModel gomernetComboBoxModel = new ComboBoxModel();
            gomernetComboBoxModel.ControlId = ControlPropertyConstants.WalletAccountGovernorateId;
            gomernetComboBoxModel.Label = ControlPropertyConstants.WalletAccountGovernorateLabel;
            gomernetComboBoxModel.PlaceHolder = ControlPropertyConstants.WalletAccountGovernorate;
            gomernetComboBoxModel.ControlName = ControlPropertyConstants.WalletAccountGovernorate;
            gomernetComboBoxModel.IsRequired = true;


            SelectList governorateList;

            // Only a positive governorate id is preselected. A null wallet account, a null id or
            // an id of 0 leaves the list unselected.
            if (model.WalletAccount != null && model.WalletAccount.GovernorateId != null && model.WalletAccount.GovernorateId >0)
            {
                governorateList = new SelectList(lstGovermate, "Value", "DisplayName", model.WalletAccount.GovernorateId);                
            }

            else
            {
                governorateList = new SelectList(lstGovermate, "Value", "DisplayName");
            }
            gomernetComboBoxModel.Items = governorateList.ToList();
            model.GovernorateList = gomernetComboBoxModel;




            List<Lookup> cityLookups = new List<Lookup>();
            // Offices are fetched for any non-null governorate id, including 0, which does not
            // preselect a governorate above. With no wallet account or no governorate, the
            // required office combo box is empty.
            if (model.WalletAccount != null && model.WalletAccount.GovernorateId != null)
            {
                FetchLookupReq objReq5 = new FetchLookupReq();
                objReq5.Entity = LookupEntities.StateByCountry;
                objReq5.GovernorateId = model.WalletAccount.GovernorateId.Value;
                FetchLookupRes objRes5 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq5);
                if (objRes5.Lookup != null)
                {
                    cityLookups = objRes5.Lookup.OrderBy(l => l.DisplayName).ToList();
                }
            }

            ComboBoxModel issuancePlaceOfficeComboBoxModel = new ComboBoxModel();
            issuancePlaceOfficeComboBoxModel.ControlId = ControlPropertyConstants.WalletAccountIssuancePlaceOfficeId;
            issuancePlaceOfficeComboBoxModel.Label = ControlPropertyConstants.WalletAccountIssuancePlaceOfficeLabel;
            issuancePlaceOfficeComboBoxModel.PlaceHolder = ControlPropertyConstants.WalletAccountIssuancePlaceOffice;
            issuancePlaceOfficeComboBoxModel.ControlName = ControlPropertyConstants.WalletAccountIssuancePlaceOffice;
            issuancePlaceOfficeComboBoxModel.IsRequired = true;
            // The cast to object lets both branches of the conditional share one type. A null
            // selected value means nothing is preselected.
            var issuancePlaceOfficeList = new SelectList(cityLookups, "Value", "DisplayName", model.WalletAccount != null ? (object)model.WalletAccount.IssuancePlaceOfficeId : null);
            issuancePlaceOfficeComboBoxModel.Items = issuancePlaceOfficeList.ToList();
            model.IssuancePlaceOfficeList = issuancePlaceOfficeComboBoxModel;



            // Unlike the other combo boxes built here, IsRequired is not set for the settlement
            // country.
            ComboBoxModel settCountryModel = new ComboBoxModel();
            settCountryModel.ControlId = ControlPropertyConstants.SettCountryId;
            settCountryModel.Label = ControlPropertyConstants.SettCountryLabel;
            settCountryModel.PlaceHolder = ControlPropertyConstants.SettCountry;
            settCountryModel.ControlName = ControlPropertyConstants.SettCountry;


            // This always uses PortalConstants.DefaultCountry, even when IsLibya is true, unlike
            // the merchant country default above.
            var defaultCountry = countryLookups.FirstOrDefault(s => s.DisplayName == PortalConstants.DefaultCountry);
            // A settlement country is written into the model only when it is blank and the default
            // was found. An existing value, even one missing from the list, is kept.
            if (string.IsNullOrWhiteSpace(model.MerchantSettlementAccount.SettCountry) && defaultCountry != null)
            {
                model.MerchantSettlementAccount.SettCountry = defaultCountry.Value;
            }

            var settCountryList = new SelectList(countryLookups, "Value", "DisplayName", model.MerchantSettlementAccount.SettCountry);
            settCountryModel.Items = settCountryList.ToList();
            model.SettCountryList = settCountryModel;



            List<Lookup> merchantStateLookups = new List<Lookup>();
            // This lookup reads CountryId after the defaulting above. For a new merchant whose
            // default country was found, that means the default country's states are loaded.
            if (model.Merchant.CountryId != null)
            {
                FetchLookupReq objReq6 = new FetchLookupReq();
                objReq6.Entity = LookupEntities.State;
                objReq6.CountryId = model.Merchant.CountryId.Value;
                FetchLookupRes objRes6 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq6);
                if (objRes6.Lookup != null)
                {
                    merchantStateLookups = objRes6.Lookup.OrderBy(l => l.DisplayName).ToList();
                }
            }

            ComboBoxModel cityComboBoxModel = new ComboBoxModel();
            cityComboBoxModel.ControlId = ControlPropertyConstants.MerchantCityId;
            cityComboBoxModel.Label = ControlPropertyConstants.MerchantCityLabel;
            cityComboBoxModel.PlaceHolder = ControlPropertyConstants.MerchantCity;
            cityComboBoxModel.ControlName = ControlPropertyConstants.MerchantCity;
            cityComboBoxModel.IsRequired = true;
            // This combo box is labelled as a city, but its items come from the state lookup, and
            // StateId selects among them.
            var cityList = new SelectList(merchantStateLookups, "Value", "DisplayName", model.Merchant.StateId);
            cityComboBoxModel.Items = cityList.ToList();
            model.CityList = cityComboBoxModel;


            model.Currencies = new List<SelectListItem>();
            FetchLookupReq currencyRequest = new FetchLookupReq()
            {
                Entity = LookupEntities.CurrencyList
            };
            FetchLookupRes currencyResponse = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, currencyRequest);
            if (currencyResponse.Lookup != null)
            {
                // When the currency lookup returns nothing, Currencies stays an empty list without
                // a placeholder, and none of the default selection below runs.
                model.Currencies = (from l in currencyResponse.Lookup
                                    orderby l.DisplayName
                                    select l).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
                model.Currencies.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
                SelectListItem selectListItem = new SelectListItem();
                // The first default is found by matching the visible currency text, and it depends
                // on the same IsLibya flag as the country default.
                if (Resources.PortalResource.IsLibya.ToLower() == "true")
                    selectListItem = model.Currencies.FirstOrDefault(s => s.Text == PortalConstants.LibyaDefaultSettlementCurrency);
                else
                    selectListItem = model.Currencies.FirstOrDefault(s => s.Text == PortalConstants.DefaultSettlementCurrency);

                // Get Default Currency Code from cfg in CTMS
                if (Resources.PortalResource.Environment.Equals(EnvironmentName.CTMS.ToString()) && !(CurrentUser.UserType==SystemUserType.Merchant))
                {
                    // In CTMS, for users who are not merchant users, a bank-level configuration
                    // parameter overrides the default. Here the environment match is an exact,
                    // case-sensitive Equals. DisplayLength int.MaxValue asks for every match in
                    // one page, and only the first one is used.
                    var request = new SearchConfParamReq
                    {
                        BankId = CurrentUser.Profile.BankId.GetValueOrDefault(),
                        ParamKey = ApplicationConstants.DefaultCurrencyCode,
                        SystemConfig = false,
                        DisplayLength = int.MaxValue,
                        DisplayStart = 0
                    };

                    var response = this.SecureExecute(ConfParamaterManagementHelper.Instance.SearchConfParamater, request);
                    if (response != null)
                    {
                        var confParamCTMS = response.ConfParams.FirstOrDefault();
                        if (confParamCTMS != null)
                        {
                            var currenyCTMS = confParamCTMS.ParamValue;
                            // This match is on the option value, not the text. If the parameter
                            // exists but no currency has that value, selectListItem becomes null
                            // and the text-based default is dropped.
                            selectListItem = model.Currencies.FirstOrDefault(x => x.Value == currenyCTMS);
                        }
                    }
                }
                // At most one currency is marked selected, and this flag is the only selection
                // mechanism for this plain list.
                if (selectListItem != null)
                {
                    selectListItem.Selected = true;
                }
            }


            model.AggregatorTypes = new List<SelectListItem>();
            FetchLookupReq aggregatorTypeRequest = new FetchLookupReq()
            {
                Entity = LookupEntities.AggregatorType
            };
            FetchLookupRes aggregatorTypesResponse = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, aggregatorTypeRequest);
            if (aggregatorTypesResponse.Lookup != null)
            {
                // These are sorted and converted the same way as the currencies. An empty response
                // leaves the list empty without a placeholder, and nothing is preselected.
                model.AggregatorTypes = (from l in aggregatorTypesResponse.Lookup
                                         orderby l.DisplayName
                                         select l).ToList().ConvertAll(x => new SelectListItem { Text = x.DisplayName, Value = x.Value });
                model.AggregatorTypes.Insert(0, new SelectListItem { Text = "Select...", Value = "" });
            }

            // The placeholder plus the values 1 to 60 give 61 items, with matching text and value.
            model.SettlementDurations = new List<SelectListItem>();
            model.SettlementDurations.Add(new SelectListItem { Text = "Select...", Value = "" });
            for (int i = 1; i <= 60; i++)
            {
                model.SettlementDurations.Add(new SelectListItem { Text = i.ToString(), Value = i.ToString() });
            }
            //set default bank if the current user is a bank user
            if (CurrentUser.Profile.BankId != null)
            {
                // For a user whose profile has a bank, that bank replaces any bank already on the
                // merchant. The Tahweel scheme lookup below sees the replaced value, but the MDR
                // template lookup above does not.
                model.Merchant.BankId = CurrentUser.Profile.BankId;
            }
            // These two calls run after the bank override, so they receive the model with the
            // overridden BankId.
            FillParentMerchantLookup(model);
            FillAggregatorMerchantLookup(model);

            // The parameter value is a comma-separated list. "A,B" adds two options, "A" and "B".
            // Split does not trim, so "A, B" gives " B", and "A,,B" adds an empty option.
            ConfParameter confParam = GetConfParam(ConfParameterConstants.MerchantTerminalGroups);
            model.MerchantGroups = new List<SelectListItem>();
            model.MerchantGroups.Add(new SelectListItem { Text = "Select...", Value = "" });
            if (confParam != null)
            {
                if (!string.IsNullOrWhiteSpace(confParam.ParamValue))
                {
                    if (confParam.ParamValue.Contains(","))
                    {
                        string[] merchantGroups = confParam.ParamValue.Split(',');
                        foreach (var group in merchantGroups)
                        {
                            model.MerchantGroups.Add(new SelectListItem { Text = group, Value = group });
                        }
                    }
                    else
                    {
                        // A value with no comma becomes one option, the same result Split would
                        // give.
                        model.MerchantGroups.Add(new SelectListItem { Text = confParam.ParamValue, Value = confParam.ParamValue });
                    }
                }
            }


            // The values 1 to 5 are matched later against WalletAccount.IdentificationType in its
            // string form.
            model.IdentificationTypeList = new List<SelectListItem>();
            model.IdentificationTypeList.Add(new SelectListItem { Text = "Select...", Value = "" });
            model.IdentificationTypeList.Add(new SelectListItem { Text = "Commercial Registration", Value = "1" });
            model.IdentificationTypeList.Add(new SelectListItem { Text = "Service License Number", Value = "2" });
            model.IdentificationTypeList.Add(new SelectListItem { Text = "Sole Proprietorship License", Value = "3" });
            model.IdentificationTypeList.Add(new SelectListItem { Text = "National ID", Value = "4" });
            model.IdentificationTypeList.Add(new SelectListItem { Text = "GovernmentalEntity", Value = "5" });


            model.MerchantSettlementAccountTypes = new List<SelectListItem>();
            model.MerchantSettlementAccountTypes.Add(new SelectListItem { Text = "Select...", Value = "" });
            model.MerchantSettlementAccountTypes.Add(new SelectListItem { Text = "Bank", Value = "1" });
            // Card and Wallet are left out for IntegratedPortals, so the values there run 1 then
            // 4, not 1 to 4 in sequence.
            if (Resources.PortalResource.Environment != EnvironmentName.IntegratedPortals.ToString())
            {
                model.MerchantSettlementAccountTypes.Add(new SelectListItem { Text = "Card", Value = "2" });
                model.MerchantSettlementAccountTypes.Add(new SelectListItem { Text = "Wallet", Value = "3" });
            }
            model.MerchantSettlementAccountTypes.Add(new SelectListItem { Text = "SVA", Value = "4" });

            model.MerchantUserNameType = new List<SelectListItem>();
            model.MerchantUserNameType.Add(new SelectListItem { Text = "Contact Person Mobile Number", Value = "1" });
            // The label for value 2 comes from the resource file, so it follows the portal's
            // localisation.
            model.MerchantUserNameType.Add(new SelectListItem { Text = Resources.PortalResource.MerchantID, Value = "2" });

            model.TokenizationTypeList = new List<SelectListItem>();
            model.TokenizationTypeList.Add(new SelectListItem { Text = "Select...", Value = "" });
            // Each option shows the enum member name and uses its integer value as a string.
            model.TokenizationTypeList.Add(new SelectListItem { Text = TokenizationType.InternalTokn.ToString(), Value = Convert.ToString((int)TokenizationType.InternalTokn) });
            model.TokenizationTypeList.Add(new SelectListItem { Text = TokenizationType.GroupTokn.ToString(), Value = Convert.ToString((int)TokenizationType.GroupTokn) });


            //get tahweel scheme
            List<Lookup> tahweelSchemeLookups = new List<Lookup>();
            // BankId may have been set from the current user above. With no bank, the scheme list
            // is empty.
            if (model.Merchant.BankId != null)
            {
                FetchLookupReq objReq7 = new FetchLookupReq();
                objReq7.Entity = LookupEntities.TahweelScheme;
                objReq7.BankId = model.Merchant.BankId.Value;
                FetchLookupRes objRes7 = this.SecureExecute(LookupManagementHelper.Instance.GetLookup, objReq7);
                if (objRes7.Lookup != null)
                {
                    tahweelSchemeLookups = objRes7.Lookup.OrderBy(l => l.DisplayName).ToList();
                }
            }
            // No placeholder and no preselection are added here.
            var tahweelSchemeSelectList = new SelectList(tahweelSchemeLookups, "Value", "DisplayName");
            model.TahweelSchemeList = tahweelSchemeSelectList;


            #region PMS Edit Functionality
            //Fill identification type, governorate, issuance place office and Tahweel scheme names when editing a Merchant
            if(model.WalletAccount != null)
            {
                // The scheme name is taken from the first scheme after sorting by display name. It
                // is not matched against any id stored on the wallet account.
                var tahweelScheme = model.TahweelSchemeList.FirstOrDefault();
                if (tahweelScheme != null)
                {
                    model.TahweelSchemeName = tahweelScheme.Text;
                }

                // The string form of IdentificationType must equal one of "1" to "5". Otherwise
                // IdentificationTypeName is left unchanged.
                var identification =  model.IdentificationTypeList.FirstOrDefault(f => f.Value == model.WalletAccount.IdentificationType.ToString());
                if (identification != null)
                {
                    model.IdentificationTypeName = identification.Text;
                }

              
                if(model.WalletAccount!= null && model.WalletAccount.GovernorateId != null)
                {
                    // Names are looked up in the combo items built above. When the stored id is
                    // missing from the fetched list, the name is left unchanged.
                    var governorate = model.GovernorateList.Items.FirstOrDefault(f => f.Value == model.WalletAccount.GovernorateId.ToString());
                    if (governorate != null)
                    {
                        model.GovernorateName = governorate.Text;
                    }
                    // A null IssuancePlaceOfficeId turns into an empty string here, so it matches
                    // only an item whose value is empty.
                    var issuancePlaceOffice = model.IssuancePlaceOfficeList.Items.FirstOrDefault(f => f.Value == model.WalletAccount.IssuancePlaceOfficeId.ToString());
                    if (issuancePlaceOffice != null)
                    {
                        model.IssuancePlaceOfficeName = issuancePlaceOffice.Text;
                    }

                }

                    
            }
            #endregion
            if (model.Merchant.TermsAndConditionsEnabled)
            {
                // The decode runs on every call. Calling this method twice on the same model
                // decodes twice, turning "&amp;lt;" first into "&lt;" and then into "<".
                model.Merchant.TermsAndConditions = HttpUtility.HtmlDecode(model.Merchant.TermsAndConditions);
            }
        }
        #endregion
    }
}

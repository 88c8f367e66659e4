/*
 * Looks up a biller by merchant id and fills the response with its localized names, integration
 * flow, services with their ordered input fields, accepted payment methods and the id of the
 * account-number field. Names and placeholders are Arabic when RequestLanguage is Ar and default
 * text otherwise. A bad merchant id or an unknown biller raises an InvoiceCloudException before
 * the response is touched. The account field id is derived last, from the Services list built
 * earlier in the same call, so that list must be filled first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using INVCHost.Messages;
using Common.Constants;

namespace INVCHost.Services
{
    public class FetchBillerService : ServiceBase<FetchBillerReq, FetchBillerRes>
    {
        protected override void Execute(FetchBillerReq request, FetchBillerRes response)
        {
            // Zero or negative merchant ids are rejected before any database work is done.
            if (request.MerchantId <= 0)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.InvalidRequest);
            }

            var context = new DAL.InvoiceCloudEntities();
            // Only the first biller with this merchant id is used; when there is none, it is
            // reported as unregistered.
            var selectedBiller = context.Billers.FirstOrDefault(m => m.MerchantId == request.MerchantId);
            if (selectedBiller == null)
            {
                throw new InvoiceCloudException(ErrorMessagesEnum.UnRegisteredBiller);
            }

            if (RequestLanguage == INVLang.Ar)
            {
                response.BillerName = selectedBiller.NameAr;
                response.CategoryName = selectedBiller.BillerCategory.NameAr;
            }
            else
            {
                response.BillerName = selectedBiller.Name;
                response.CategoryName = selectedBiller.BillerCategory.Name;
            }

            // Only the first configuration is read; when the biller has none, FlowMask is left
            // unset.
            var selectedBillerConfiguration = selectedBiller.BillerConfigurations.FirstOrDefault();
            
            if (selectedBillerConfiguration != null)
            {
                // The numeric integration type is sent as text, so a value of 2 becomes "2".
                response.FlowMask = selectedBillerConfiguration.IntegrationType.ToString();
            }

            if (selectedBiller.Services.Any())
            {
                // Each service's fields are sorted by OrderId before projection; in-memory OrderBy
                // puts fields with no OrderId first, and those report Order 0. Required is the
                // inverse of IsOptional.
                response.Services = selectedBiller.Services.Select(billerService =>
                                                                                new
                                                                                {
                                                                                    billerService,
                                                                                    serviceFields = billerService.ServiceFields.OrderBy(sf => sf.OrderId).ToList()
                                                                                }).                                          
                                                            Select(a => new ServiceData
                                                                        {
                                                                            Name = RequestLanguage == INVLang.Ar ? a.billerService.NameAr : a.billerService.Name,
                                                                            Id = a.billerService.Id,
                                                                            ParentId = a.billerService.ParentServiceId,
                                                                            
                                                                            Fileds = a.serviceFields.Select(dbServiceField =>
                                                                                new FieldData
                                                                                {
                                                                                    FieldName = dbServiceField.Field.Name,
                                                                                    Id = dbServiceField.Field.Id,
                                                                                    DataType = dbServiceField.Field.DataType,
                                                                                    SubType = dbServiceField.Field.SubType,
                                                                                    Required = (dbServiceField.IsOptional ? false : true),
                                                                                    Order = dbServiceField.OrderId.HasValue ? (int)dbServiceField.OrderId : 0,
                                                                                    PlaceHolder = RequestLanguage == INVLang.Ar ? dbServiceField.Field.PlaceHolderAr : dbServiceField.Field.PlaceHolder,
                                                                                }
                                                                            ).ToList()
                                                                        }).ToList();
            }
            else
            {
                // An empty list is returned instead of null when the biller has no services, so
                // callers can enumerate it directly.
                response.Services = new List<ServiceData>();
            }

            if (selectedBiller.BillerPayments.Any())
            {
                // Each biller payment row is matched to its payment method by id; Id carries the
                // method's Type, and Method is the message looked up by that type's
                // InvoicePaymentMethod name.
                response.Payments = (from billerPayment in selectedBiller.BillerPayments
                                     join payment in context.PaymentMethods
                                     on billerPayment.PaymentMethodId equals payment.Id
                                     where billerPayment.BillerId == selectedBiller.Id
                                     select new PaymentMethodData
                                     {
                                         Id = payment.Type,
                                         Method = InvoiceNotificationMessages.Get(((InvoicePaymentMethod)payment.Type).ToString())
                                     }).ToList();
            }
            else
            {
                response.Payments = new List<PaymentMethodData>();
            }

            
            if (response.Services != null && response.Services.Any())
            {
                var strFieldName = FieldsEnum.ReferenceNumber1.ToString();
                // The first service that contains a field named after ReferenceNumber1 supplies
                // that field's Id. Find cannot return null here because Any already matched the
                // same predicate. If no service has such a field, AccountFieldId keeps its
                // default.
                var service = response.Services.FirstOrDefault(s => s.Fileds.Any(f => f.FieldName == strFieldName));
                if (service != null)
                {
                    response.AccountFieldId = service.Fileds.Find(f => f.FieldName == strFieldName).Id;
                }
            }
        }
    }
}

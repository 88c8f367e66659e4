/*
 * Builds the outgoing request for a delivery service call by choosing one of five request shapes
 * according to TransactionTypeId and copying the matching fields from the
 * YellowBirdDeliveryInternalReq held in AdditionalData. Each branch copies only the fields its
 * request type carries, and any id outside 0 to 4 yields null.
 */
using System;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using Common.Message.IntegrationMessages.YellowBirdDelivery;

namespace SOLRANEX.Adapters
{
    public class YellowBirdDeliveryAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// The result depends only on TransactionTypeId and AdditionalData; a null AdditionalData
        /// gives a default-constructed source whose fields are copied as they stand.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // Object Initialization
            YellowBirdDeliveryInternalReq UglyObject = AdditionalData != null ? (YellowBirdDeliveryInternalReq)AdditionalData : new YellowBirdDeliveryInternalReq();

            // Id 0 sends both the drop-off and pick-up contact info, while id 1 sends origin and
            // destination instead.
            if (TransactionTypeId == 0)
            {
                DeliveryReq req = new DeliveryReq()
                {
                    action = UglyObject.action,
                    countryCode = UglyObject.CountryCode,
                    dropOffContactInfo = UglyObject.DropOffContactInfo,
                    pickUpContactInfo = UglyObject.PickUpContactInfo,
                    vehicleType = UglyObject.VehicleType,

                };
                return req;
            }

            if (TransactionTypeId == 1)
            {
                PriceEstimationReq req = new PriceEstimationReq()
                {
                    action = UglyObject.action,
                    countryCode = UglyObject.CountryCode,
                    destination = UglyObject.Destination,
                    origin = UglyObject.Origin,
                    vehicleType = UglyObject.VehicleType
                };
                return req;
            }

            // Id 2 asks about a single position rather than a route.
            if (TransactionTypeId == 2)
            {
                NearestDriverDistanceReq req = new NearestDriverDistanceReq()
                {
                    action = UglyObject.action,
                    countryCode = UglyObject.CountryCode,
                    position = UglyObject.Position,
                    vehicleType = UglyObject.VehicleType
                };
                return req;
            }
            // Ids 3 and 4 refer to an existing request by RequestID and send no country code or
            // vehicle type.
            if (TransactionTypeId == 3)
            {
                CurrentRequestStatusReq req = new CurrentRequestStatusReq()
                {
                    action = UglyObject.action,
                    requestID = UglyObject.RequestID,
                };
                return req;
            }
            if (TransactionTypeId == 4)
            {
                DriverLocationCallReq req = new DriverLocationCallReq()
                {
                    action = UglyObject.action,
                    requestID = UglyObject.RequestID
                };
                return req;
            }
            // Callers receive null for an unrecognised TransactionTypeId, for example 5 or -1.
            return null;
        }
    }
}

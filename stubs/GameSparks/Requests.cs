// Stand-in for the GameSparks SDK's typed requests (GSTypedRequest and each request class src sends).
using System;
using System.Collections.Generic;
using System.Linq;
using GameSparks.Api.Responses;
using UnityEngine;

namespace GameSparks.Core
{
    public abstract class GSTypedRequest<IN, OUT> where IN : GSTypedRequest<IN, OUT> where OUT : GSTypedResponse
    {
        readonly Dictionary<string, object> request = new Dictionary<string, object>();
        bool durable;

        protected GSTypedRequest(string requestClass)
        {
            request["@class"] = requestClass;
        }

        // The live request dictionary that Send passes on.
        public IDictionary<string, object> JSONData { get { return request; } }

        protected IN Set(string key, object value)
        {
            request[key] = value;
            return (IN)this;
        }

        public IN SetDurable(bool durable)
        {
            this.durable = durable;
            return (IN)this;
        }

        public void Send(Action<OUT> callback)
        {
            GS.Send(request, durable, response =>
            {
                if (callback != null)
                {
                    callback((OUT)Activator.CreateInstance(typeof(OUT), response));
                }
            });
        }
    }
}

namespace GameSparks.Api.Requests
{
    using GameSparks.Core;

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        public LogEventRequest() : base(".LogEventRequest") { }

        public LogEventRequest SetEventKey(string eventKey) { return Set("eventKey", eventKey); }

        public LogEventRequest SetEventAttribute(string key, string value) { return Set(key, value); }

        public LogEventRequest SetEventAttribute(string key, int value) { return Set(key, (double)value); }

        public LogEventRequest SetEventAttribute(string key, List<int> value) { return Set(key, value.Select(x => (object)(double)x).ToList()); }
    }

    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
        {
            // This stub fills the device fields in its constructor and offers no setters for them,
            // whereas the GameSparks SDK request leaves them to the caller through setters such as
            // SetDeviceId and SetDeviceOS.
            Set("deviceId", SystemInfo.deviceUniqueIdentifier);
            Set("deviceOS", "UNITY");
            Set("deviceType", "Desktop");
            Set("operatingSystem", SystemInfo.operatingSystem);
        }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        public FacebookConnectRequest() : base(".FacebookConnectRequest") { }

        public FacebookConnectRequest SetAccessToken(string accessToken) { return Set("accessToken", accessToken); }

        public FacebookConnectRequest SetDoNotLinkToCurrentPlayer(bool doNotLinkToCurrentPlayer) { return Set("doNotLinkToCurrentPlayer", doNotLinkToCurrentPlayer); }

        public FacebookConnectRequest SetSwitchIfPossible(bool switchIfPossible) { return Set("switchIfPossible", switchIfPossible); }
    }

    public class ChangeUserDetailsRequest : GSTypedRequest<ChangeUserDetailsRequest, ChangeUserDetailsResponse>
    {
        public ChangeUserDetailsRequest() : base(".ChangeUserDetailsRequest") { }

        public ChangeUserDetailsRequest SetDisplayName(string displayName) { return Set("displayName", displayName); }
    }

    public class GetPropertyRequest : GSTypedRequest<GetPropertyRequest, GetPropertyResponse>
    {
        public GetPropertyRequest() : base(".GetPropertyRequest") { }

        public GetPropertyRequest SetPropertyShortCode(string propertyShortCode) { return Set("propertyShortCode", propertyShortCode); }
    }

    public class GetPropertySetRequest : GSTypedRequest<GetPropertySetRequest, GetPropertySetResponse>
    {
        public GetPropertySetRequest() : base(".GetPropertySetRequest") { }

        public GetPropertySetRequest SetPropertySetShortCode(string propertySetShortCode) { return Set("propertySetShortCode", propertySetShortCode); }
    }

    public class ListAchievementsRequest : GSTypedRequest<ListAchievementsRequest, ListAchievementsResponse>
    {
        public ListAchievementsRequest() : base(".ListAchievementsRequest") { }
    }

    public class ListVirtualGoodsRequest : GSTypedRequest<ListVirtualGoodsRequest, ListVirtualGoodsResponse>
    {
        public ListVirtualGoodsRequest() : base(".ListVirtualGoodsRequest") { }
    }

    public class GooglePlayBuyGoodsRequest : GSTypedRequest<GooglePlayBuyGoodsRequest, BuyVirtualGoodResponse>
    {
        public GooglePlayBuyGoodsRequest() : base(".GooglePlayBuyGoodsRequest") { }

        public GooglePlayBuyGoodsRequest SetSignature(string signature) { return Set("signature", signature); }

        public GooglePlayBuyGoodsRequest SetSignedData(string signedData) { return Set("signedData", signedData); }
    }
}

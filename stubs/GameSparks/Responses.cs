// Stand-in for the GameSparks SDK's typed responses and messages (GSTypedResponse, each response src reads, AchievementEarnedMessage).
using System;
using System.Linq;
using GameSparks.Core;

namespace GameSparks.Core
{
    public abstract class GSTypedResponse
    {
        readonly GSData response;

        protected GSTypedResponse(GSData response)
        {
            this.response = response;
        }

        public GSData BaseData { get { return response; } }

        public string JSONString { get { return response.JSON; } }

        public GSData ScriptData { get { return response.GetGSData("scriptData"); } }

        public bool HasErrors { get { return response.ContainsKey("error"); } }
    }
}

namespace GameSparks.Api.Responses
{
    public class LogEventResponse : GSTypedResponse
    {
        public LogEventResponse(GSData data) : base(data) { }
    }

    public class AuthenticationResponse : GSTypedResponse
    {
        public AuthenticationResponse(GSData data) : base(data) { }

        public string UserId { get { return BaseData.GetString("userId"); } }

        public string DisplayName { get { return BaseData.GetString("displayName"); } }
    }

    public class ChangeUserDetailsResponse : GSTypedResponse
    {
        public ChangeUserDetailsResponse(GSData data) : base(data) { }
    }

    public class GetPropertyResponse : GSTypedResponse
    {
        public GetPropertyResponse(GSData data) : base(data) { }

        public GSData Property { get { return BaseData.GetGSData("property"); } }
    }

    public class GetPropertySetResponse : GSTypedResponse
    {
        public GetPropertySetResponse(GSData data) : base(data) { }

        public GSData PropertySet { get { return BaseData.GetGSData("propertySet"); } }
    }

    public class ListAchievementsResponse : GSTypedResponse
    {
        public ListAchievementsResponse(GSData data) : base(data) { }
    }

    public class ListVirtualGoodsResponse : GSTypedResponse
    {
        public ListVirtualGoodsResponse(GSData data) : base(data) { }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        public BuyVirtualGoodResponse(GSData data) : base(data) { }

        public GSData CurrenciesAdded { get { return BaseData.GetGSData("currenciesAdded"); } }

        public GSEnumerable<_Boughtitem> BoughtItems
        {
            get
            {
                var items = BaseData.GetGSDataList("boughtItems");
                return new GSEnumerable<_Boughtitem>(items == null ? Enumerable.Empty<_Boughtitem>() : items.Select(x => new _Boughtitem(x)));
            }
        }

        public class _Boughtitem : GSTypedResponse
        {
            public _Boughtitem(GSData data) : base(data) { }

            public string ShortCode { get { return BaseData.GetString("shortCode"); } }
        }
    }
}

namespace GameSparks.Api.Messages
{
    public abstract class GSMessage : GSTypedResponse
    {
        protected GSMessage(GSData data) : base(data) { }
    }

    public class AchievementEarnedMessage : GSMessage
    {
        public AchievementEarnedMessage(GSData data) : base(data) { }

        public static Action<AchievementEarnedMessage> Listener;
    }
}

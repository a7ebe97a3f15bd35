// Stand-in for the game's web service: the rules of the background services (attribution, referral, statistics).
#region Using Directives
using System.Collections.Generic;
using Assets.Scripts.Web_Service.ServerObjects;
using Newtonsoft.Json.Linq;
#endregion

namespace GameServer
{
    public partial class PlayerStore
    {
        #region Variables

        /// <summary>The install attribution each player's client sent (by UID), given back at each login.</summary>
        private readonly Dictionary<string, List<DynamicParameter>> _attribution = new Dictionary<string, List<DynamicParameter>>();

        #endregion

        #region Private Functions

        partial void AddServiceRules()
        {
            AddRule("v3.3/change/attributiondata", SetAttributionData);
            AddRule("v3.2/change/referral", SetReferral);
            AddRule("v3.2/stats/get", GetStatistics);
        }

        /// <summary>
        /// The login's dynamic parameters: the analytics senders this server enables (Mixpanel, CloudFront, an SQS
        /// queue and a Kinesis stream on this machine) and the season's decal bundle.
        /// </summary>
        private static DynamicParameter[] NewDynamicParameters()
        {
            return new[]
            {
                new DynamicParameter { Name = DynamicParameterStrings.IS_MIXPANEL_ENABLED, Value = "1" },
                new DynamicParameter { Name = DynamicParameterStrings.IS_CLOUDFRONT_ENABLED, Value = "1" },
                new DynamicParameter { Name = DynamicParameterStrings.SQS_TRACKING_URL, Value = "http://localhost/sqs/analytics" },
                new DynamicParameter { Name = DynamicParameterStrings.KINESIS_TRACKING_STREAM, Value = "analytics" },
                new DynamicParameter { Name = DynamicParameterStrings.KINESIS_ACCESS_KEY, Value = "local-access-key" },
                new DynamicParameter { Name = DynamicParameterStrings.KINESIS_SECRET_KEY, Value = "local-secret-key" },
                new DynamicParameter { Name = DynamicParameterStrings.DECAL_BUNDLE_NAME, Value = "winter" },
                new DynamicParameter { Name = DynamicParameterStrings.DECAL_BUNDLE_VERSION, Value = "2" }
            };
        }

        /// <summary>The attribution the player's client sent, or none (an organic install).</summary>
        private DynamicParameter[] AttributionOf(PlayerRecord record)
        {
            List<DynamicParameter> attribution;
            return _attribution.TryGetValue(record.Uid, out attribution) ? attribution.ToArray() : new DynamicParameter[0];
        }

        /// <summary>"v3.3/change/attributiondata": keeps the raw conversion data and the AppsFlyer id.</summary>
        private BaseServerResponse SetAttributionData(JObject request, string path)
        {
            return WithAttribution(request, new SetAttributionDataResponse(),
                "AppsFlyerID", "RawAttributionData");
        }

        /// <summary>"v3.2/change/referral": keeps the referral (the media source), deep link and sub-publisher.</summary>
        private BaseServerResponse SetReferral(JObject request, string path)
        {
            return WithAttribution(request, new BaseServerResponse(), "Referral", "DeepLink", "SubPublisher");
        }

        /// <summary>Stores those fields of the request as the player's attribution and answers his state.</summary>
        private BaseServerResponse WithAttribution(JObject request, BaseServerResponse response, params string[] names)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            response.ErrorCode = error;
            if (record == null)
            {
                return response;
            }
            List<DynamicParameter> attribution;
            if (!_attribution.TryGetValue(record.Uid, out attribution))
            {
                _attribution[record.Uid] = attribution = new List<DynamicParameter>();
            }
            foreach (string name in names)
            {
                attribution.RemoveAll(p => p.Name == name);
                attribution.Add(new DynamicParameter { Name = name, Value = GetString(request, name) });
            }
            FillState(response, record);
            return response;
        }

        /// <summary>"v3.2/stats/get": the player's statistics.</summary>
        private BaseServerResponse GetStatistics(JObject request, string path)
        {
            ErrorCodeType error;
            PlayerRecord record = Authenticate(request, out error);
            var response = new GetStatisticsResponse { ErrorCode = error };
            if (record != null)
            {
                response.Statistics = record.Statistics;
                FillState(response, record);
            }
            return response;
        }

        #endregion
    }
}

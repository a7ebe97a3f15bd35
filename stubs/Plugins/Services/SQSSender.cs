// Stand-in for the SQS queue the game's error reports are posted to; what it would post goes to its log file.
using System.Collections;
using System.Collections.Generic;

namespace Assets.Scripts.Client.Communication
{
    /// <summary>
    /// Posts a report to an SQS queue: written as one JSON line (queue address, message type, the report's
    /// public fields) to <c>&lt;persistentDataPath&gt;/services/sqs-reports.log</c>.
    /// </summary>
    public static class SQSSender
    {
        private const string Service = "sqs-reports";

        #region Methods

        /// <summary>A coroutine that posts the report to the queue.</summary>
        public static IEnumerator PostReport(string queueUrl, object report, string messageType)
        {
            ServiceLog.Write(Service, "post", new Dictionary<string, object>
            {
                { "queue", queueUrl },
                { "type", messageType },
                { "report", report }
            });
            yield break;
        }

        #endregion
    }
}

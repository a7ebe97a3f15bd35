using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Scripts.Web_Service;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The rules every server call rests on: the URL, the retry of a failed call, the timeout and the final
    /// connection failure (SimpleRetryCommunicator over ServerCommunicator).
    /// </summary>
    public class ServerCommunicatorTests : IDisposable
    {
        private readonly FakeWebService _service = new FakeWebService();
        private readonly Runner _runner;
        private int _timeouts;
        private int _failures;

        public ServerCommunicatorTests()
        {
            Engine.Reset();
            _runner = new GameObject("runner").AddComponent<Runner>();
        }

        public void Dispose()
        {
            _service.Dispose();
            Engine.Reset();
        }

        private ExposedCommunicator Communicator(int maxRetries, float requestTimeout)
        {
            // The 0.1 s minimum retry delay keeps retries quick, and the timeout and failure
            // callbacks only count into the fields that the tests read. No out-of-sync callback is
            // passed.
            return new ExposedCommunicator(_runner.gameObject, _runner.StartCoroutine, maxRetries, _service.BaseAddress,
                0.1f, requestTimeout, () => _timeouts++, () => _failures++, null);
        }

        private BaseServerResponse Call(ServerCommunicator communicator, float seconds)
        {
            BaseServerResponse answer = null;
            var callbacks = new List<Action<BaseServerResponse>> { r => answer = r };
            // The body is the ASCII bytes of an empty JSON object.
            _runner.StartCoroutine(communicator.WebServiceCall("v3.2/stats/get", Encoding.ASCII.GetBytes("{}"), callbacks, 0));
            DateTime end = DateTime.UtcNow.AddSeconds(seconds);
            // This returns null if no callback runs before the deadline. The out-of-sync test
            // relies on that null.
            while (answer == null && DateTime.UtcNow < end)
            {
                // Each frame drives the coroutines, and the sleep lets wall-clock time pass so
                // request timeouts can elapse and the listener thread can answer.
                Engine.Frame();
                Thread.Sleep(5);
            }
            return answer;
        }

        [Fact]
        public void BuildURLJoinsBaseFunctionAndParametersAndStampsTheTime()
        {
            var communicator = Communicator(2, 5f);

            // Each parameter follows its own slash and is escaped, so "CODE 1" becomes "CODE%201".
            string withParameters = communicator.Url("promo/use", "KEY", "CODE 1");
            string bare = communicator.Url("v3.4/login");

            Assert.StartsWith(_service.BaseAddress + "/promo/use/KEY/CODE%201?", withParameters);
            // Even without parameters, the function ends in a slash before the "?".
            Assert.StartsWith(_service.BaseAddress + "/v3.4/login/?", bare);
            // The stamp after the "?" is an OLE Automation date parsed with the invariant culture.
            // It is compared with local time, within a minute either way.
            double stamp = double.Parse(bare.Substring(bare.IndexOf('?') + 1), System.Globalization.CultureInfo.InvariantCulture);
            Assert.InRange(DateTime.FromOADate(stamp), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void AFailedCallIsSentAgainAndItsAnswerReachesTheCallback()
        {
            // The null makes the first request get a 500, so only the retry gets the JSON answer.
            _service.Answers.Enqueue(null);
            _service.Answers.Enqueue("{\"ErrorCode\":100,\"NextSpinClaimSeconds\":7}");

            BaseServerResponse answer = Call(Communicator(3, 5f), 10f);

            Assert.NotNull(answer);
            Assert.False(answer.IsConnectionFailure);
            Assert.Equal(7, answer.NextSpinClaimSeconds);
            // With maxRetries 3 there is one failed request and one successful retry. The failure
            // callback never runs, because the retry succeeded.
            Assert.Equal(2, _service.Requests);
            Assert.Equal(0, _failures);
        }

        [Fact]
        public void AfterMaxRetriesTheCallEndsInAConnectionFailure()
        {
            // Five 500s are queued, more than the tries allowed, so only maxRetries can end the
            // call.
            for (int i = 0; i < 5; i++)
            {
                _service.Answers.Enqueue(null);
            }

            BaseServerResponse answer = Call(Communicator(2, 5f), 10f);

            Assert.NotNull(answer);
            Assert.True(answer.IsConnectionFailure);
            // With maxRetries 2 exactly two requests go out, so maxRetries counts every attempt,
            // the first one included.
            Assert.Equal(2, _service.Requests);
            // The failure callback runs once per call, not once per failed attempt.
            Assert.Equal(1, _failures);
        }

        [Fact]
        public void ACallWithNoAnswerTimesOutAndIsRetried()
        {
            // The service counts each request but never answers, so only the 0.3 s timeout ends an
            // attempt.
            _service.Silent = true;

            BaseServerResponse answer = Call(Communicator(2, 0.3f), 10f);

            Assert.True(answer.IsConnectionFailure);
            // The test needs at least one timeout; it does not pin the count per attempt.
            Assert.True(_timeouts >= 1);
            Assert.Equal(2, _service.Requests);
        }

        [Fact]
        public void AnOutOfSyncAnswerRaisesOutOfSyncAndNotTheCallback()
        {
            int outOfSync = 0;
            _service.Answers.Enqueue("{\"ErrorCode\":" + (int)ErrorCodeType.ClientOutOfSync + "}");
            var communicator = new ExposedCommunicator(_runner.gameObject, _runner.StartCoroutine, 2, _service.BaseAddress,
                0.1f, 5f, null, null, () => outOfSync++);

            // The wait is short because the callback is expected never to run.
            BaseServerResponse answer = Call(communicator, 2f);

            Assert.Null(answer);
            Assert.Equal(1, outOfSync);
        }

        public class Runner : MonoBehaviour
        {
        }

        /// <summary>
        /// This subclass exists so the tests can reach BuildURL through Url.
        /// </summary>
        private class ExposedCommunicator : SimpleRetryCommunicator
        {
            public ExposedCommunicator(GameObject owner, Func<IEnumerator, Coroutine> starter, int maxRetries, string baseAddress,
                float retryMinDelay, float requestTimeout, Action onTimeout, Action onFailure, Action onOutOfSync)
                : base(owner, starter, maxRetries, baseAddress, retryMinDelay, requestTimeout, onTimeout, onFailure, onOutOfSync)
            {
            }

            public string Url(string function, params string[] parameters)
            {
                return BuildURL(function, parameters);
            }
        }

        /// <summary>A web service on a free local port: answers the queued texts in turn (null: a 500), or never.</summary>
        private sealed class FakeWebService : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private int _requests;

            public readonly Queue<string> Answers = new Queue<string>();
            public volatile bool Silent;
            public readonly string BaseAddress;

            public int Requests { get { return _requests; } }

            public FakeWebService()
            {
                // Port 0 lets the OS choose a free port. The probe is stopped so that HttpListener
                // can bind that port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                BaseAddress = "http://localhost:" + port + "/ckservice.svc";
                // HttpListener prefixes must end in "/".
                _listener.Prefixes.Add(BaseAddress + "/");
                _listener.Start();
                // A background thread does not keep the test process alive.
                new Thread(Serve) { IsBackground = true }.Start();
            }

            private void Serve()
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        // This blocks until a request arrives. Close in Dispose makes it throw,
                        // which ends the thread.
                        context = _listener.GetContext();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    // The count is taken before the Silent check, so unanswered requests still
                    // count as sent.
                    Interlocked.Increment(ref _requests);
                    if (Silent)
                    {
                        // The response is never closed, so the client waits until its own timeout.
                        continue;
                    }
                    string answer;
                    lock (Answers)
                    {
                        // An empty queue gives null, so every request beyond the queued answers
                        // gets a 500 with an empty body.
                        answer = Answers.Count > 0 ? Answers.Dequeue() : null;
                    }
                    context.Response.StatusCode = answer == null ? 500 : 200;
                    byte[] body = Encoding.ASCII.GetBytes(answer ?? "");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                _listener.Close();
            }
        }
    }
}

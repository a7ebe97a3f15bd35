// Stand-in for the game's web service: the HTTP listener, its request loop and the routing of the client's calls.
#region Using Directives

using System;
using System.IO;
using System.Net;
using System.Text;

using Assets.Scripts.Web_Service.ServerObjects;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#endregion

namespace GameServer
{
    /// <summary>
    /// Listens on the client's local server address (or the prefix given as first argument or in
    /// GAME_SERVER_PREFIX) and answers each call in JSON, one at a time, logging its path and a summary.
    /// </summary>
    public static class Program
    {
        #region Constants

        /// <summary>
        /// CKMClient's address for ServerType.Local.
        /// </summary>
        public const string DefaultPrefix = "http://localhost:81/ckservice.svc/";

        #endregion

        #region Variables

        private static readonly JsonSerializerSettings _jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        #endregion

        #region Public Functions

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PREFIX");
            if (string.IsNullOrEmpty(prefix))
            {
                prefix = DefaultPrefix;
            }
            if (!prefix.EndsWith("/"))
            {
                prefix += "/";
            }
            string basePath = new Uri(prefix.Replace("://*", "://localhost").Replace("://+", "://localhost")).AbsolutePath;

            var store = new PlayerStore();
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Game server stand-in listening on " + prefix);

            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context, basePath, store);
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // The client went away before its answer was written (an app closed mid-call): serve the next one.
                    Console.WriteLine("{0:HH:mm:ss} answer not delivered: {1}", DateTime.Now, e.Message);
                }
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Answers one call. The client builds its URLs as base + "/" + endpoint + "/?" + time, so the path is
        /// read without empty segments (the local base address already ends in '/').
        /// </summary>
        private static void Handle(HttpListenerContext context, string basePath, PlayerStore store)
        {
            string path = context.Request.Url.AbsolutePath;
            if (path.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                path = path.Substring(basePath.Length);
            }
            path = string.Join("/", path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries));

            byte[] image = store.GetImage(path);
            if (image != null)
            {
                Console.WriteLine("{0:HH:mm:ss} {1} {2} -> image", DateTime.Now, context.Request.HttpMethod, path);
                context.Response.ContentType = "image/png";
                context.Response.OutputStream.Write(image, 0, image.Length);
                context.Response.Close();
                return;
            }

            string summary;
            int status = 200;
            string json;
            try
            {
                JObject request = ReadBody(context.Request);
                object answer;
                if (string.Equals(path, "prelogin", StringComparison.OrdinalIgnoreCase))
                {
                    PreloginData data = store.GetPreloginData();
                    answer = data;
                    summary = string.Format("prelogin data (log level {0}, trace log size {1})", data.LogLevel, data.TraceLogSize);
                }
                else if (string.Equals(path, "v3.4/login", StringComparison.OrdinalIgnoreCase))
                {
                    LoginResponse login = store.Login(request, context.Request.RemoteEndPoint.Address.ToString());
                    answer = login;
                    summary = Summarize(login) + (login.IsValid
                        ? string.Format(", name '{0}', session {1}", login.PlayerMetaData.Name, login.SessionNumber)
                        : string.Empty);
                }
                else
                {
                    PlayerStore.Rule rule = store.FindRule(path);
                    BaseServerResponse response = rule != null ? rule(request, path) : store.GetState(request);
                    answer = response;
                    summary = (rule != null ? string.Empty : "no rule yet, player state: ") + Summarize(response);
                }
                json = JsonConvert.SerializeObject(answer, _jsonSettings);
            }
            catch (Exception e)
            {
                status = 500;
                json = "{}";
                summary = "failed: " + e;
            }

            Console.WriteLine("{0:HH:mm:ss} {1} {2} -> {3}", DateTime.Now, context.Request.HttpMethod, path, summary);

            byte[] bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>
        /// The request's JSON body (the client sends it as ASCII, whatever the content type says), or null.
        /// </summary>
        private static JObject ReadBody(HttpListenerRequest request)
        {
            if (!request.HasEntityBody)
            {
                return null;
            }
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            try
            {
                return JObject.Parse(body);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static string Summarize(BaseServerResponse response)
        {
            if (!response.IsValid)
            {
                return response.ErrorCode.ToString();
            }
            return string.Format("{0}, {1}island {2}", response.ErrorCode, response.PlayerState,
                response.Island == null ? "-" : response.Island.Level.ToString());
        }

        #endregion
    }
}

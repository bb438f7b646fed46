// Stands in for the game's server (the backend the code calls "Lucy") and its asset-bundle CDN.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using carnage.common.services.players;
using common.x.tinyjson;
using GARLETOR;
using online.common;
using online.common.services.accounts;
using online.common.services.healthcheck;
using online.common.services.social;
using Rules;

namespace Server
{
    /// <summary>
    /// Stands in for the game's server and its asset-bundle CDN: an HttpListener on 127.0.0.1 that
    /// answers each route the game calls (the path of its request class's RhRoute attribute) with
    /// JSON written by the game's own DTO classes and tinyjson codec, computed from the request,
    /// the per-user state kept in memory and the game data (through RulesManager). Requests
    /// are answered one at a time on the server's own thread. Every answer carries the server
    /// version the health check names (X-Server-Version). A route marked RhAuthenticated takes the
    /// session token of a login, or, where it allows external authentication, the account secret
    /// as the Carnage uid. Game-level refusals are answers in the body; an HTTP error means the
    /// call itself was wrong.
    /// </summary>
    public partial class GameServer : IDisposable
    {
        public const int ServerBuildNumber = 1;
        public const int AssetBundleVersion = 1;
        public const int DataBundleVersion = 1;

        /// <summary>
        /// The rules-data bundle that start-up asks the CDN for beside the game's initial bundles.
        /// </summary>
        const string XmlDataBundle = "XMLData";

        static readonly TimeSpan SessionLifetime = TimeSpan.FromDays(1);

        /// <summary>
        /// One route: the request class it reads, what its RhAuthenticated asks, and its handler.
        /// </summary>
        class Route
        {
            public Type type;
            public RhAuthenticatedAttribute auth;
            public Func<Call, object, object> handler;
        }

        /// <summary>
        /// What a handler knows of the call besides its body: the user it is for (null on an
        /// unauthenticated route) and the value of the route's {token}.
        /// </summary>
        class Call
        {
            public Account user;
            public string token;
        }

        /// <summary>
        /// A refusal told through the HTTP status and the X-Http-Error headers.
        /// </summary>
        class HttpError : Exception
        {
            public readonly int status;
            public readonly ApplicationCode code;

            public HttpError(int status, ApplicationCode code, string description) : base(description)
            {
                this.status = status;
                this.code = code;
            }
        }

        readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();
        readonly Dictionary<long, Account> accounts = new Dictionary<long, Account>();
        readonly Dictionary<string, Account> sessions = new Dictionary<string, Account>();
        readonly GARLETORRandom random = new GARLETORRandom(Environment.TickCount);
        readonly DateTime startTime = DateTime.UtcNow;
        readonly List<BundleInfo> bundles = new List<BundleInfo>();
        HttpListener listener;
        Thread thread;
        int port;
        long lastId = 9999;

        /// <summary>
        /// A server for the given loopback port; 0 takes a free one when started.
        /// </summary>
        public GameServer(int port)
        {
            this.port = port;
            AddAccountRoutes();
            AddPlayerRoutes();
            AddMatchRoutes();
            AddSocialRoutes();
        }

        /// <summary>
        /// The base URL of the game's routes (GAME_SERVER_URL).
        /// </summary>
        public string Url
        {
            get { return "http://127.0.0.1:" + port + "/"; }
        }

        /// <summary>
        /// The base URL of the asset bundles (GAME_CDN_URL).
        /// </summary>
        public string CdnUrl
        {
            get { return Url + "assetbundles/"; }
        }

        /// <summary>
        /// Listens. The game data is read from RulesManager as the game's start-up (or a test)
        /// has read it; the first route that needs it is the player start.
        /// </summary>
        public GameServer Start()
        {
            bundles.AddRange(new CarnageAssetBundleManager().InitialBundles);
            bundles.Add(new BundleInfo(XmlDataBundle, BundleInfo.Type.PREFAB, 0, 0));
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
            return this;
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                thread.Join();
                listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // closed by Stop
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    // closed by Stop while answering
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            response.Headers[Headers.XServerVersion] = ServerBuildNumber.ToString();
            byte[] body;
            try
            {
                string path = context.Request.Url.AbsolutePath;
                body = path.StartsWith("/assetbundles/") ? AnswerCdn(path) : Encoding.UTF8.GetBytes(AnswerRoute(context.Request, path));
                response.ContentType = "application/json";
            }
            catch (Exception e)
            {
                HttpError error = e as HttpError ?? new HttpError(500, ApplicationCode.HttpServerInternalError, e.ToString());
                response.StatusCode = error.status;
                response.Headers[Headers.XHttpErrorStatus] = error.status.ToString();
                response.Headers[Headers.XHttpErrorReason] = ((int)error.code).ToString();
                response.Headers[Headers.XHttpErrorDescription] = error.Message.Split('\n')[0];
                body = Encoding.UTF8.GetBytes(error.Message);
            }
            try
            {
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                // the caller went away
            }
        }

        string AnswerRoute(HttpListenerRequest request, string path)
        {
            Call call = new Call();
            Route route;
            if (!routes.TryGetValue(path, out route))
            {
                string key = routes.Keys.FirstOrDefault(x => x.Contains("{") && path.StartsWith(x.Substring(0, x.IndexOf('{'))));
                if (key == null)
                {
                    throw new HttpError(404, ApplicationCode.HttpNotFound, "no route " + path);
                }
                route = routes[key];
                call.token = Uri.UnescapeDataString(path.Substring(key.IndexOf('{')));
            }
            if (route.auth != null)
            {
                call.user = Authenticate(request, route.auth);
            }
            string text;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }
            object body = string.IsNullOrWhiteSpace(text) ? Activator.CreateInstance(route.type) : Json.FromJson(text, route.type);
            object answer = route.handler(call, body);
            return answer == null ? "{}" : Json.ToJson(answer);
        }

        Account Authenticate(HttpListenerRequest request, RhAuthenticatedAttribute auth)
        {
            Account user;
            string token = request.Headers[Headers.XSessionToken];
            if (token != null && sessions.TryGetValue(token, out user))
            {
                return user;
            }
            if (auth.AllowExternalAuth && request.Headers[Headers.XExtAuthProvider] == Headers.ExternalAuthProvider.Carnage.ToString())
            {
                user = accounts.Values.FirstOrDefault(x => x.secret == request.Headers[Headers.XExtAuthUid]);
                if (user != null)
                {
                    return user;
                }
            }
            throw token == null
                ? new HttpError(401, ApplicationCode.SessionTokenRequired, "a session token is needed")
                : new HttpError(401, ApplicationCode.SessionTokenInvalid, "unknown session token");
        }

        /// <summary>
        /// Adds the route of TReq's RhRoute attribute.
        /// </summary>
        void On<TReq>(Func<Call, TReq, object> handler)
        {
            RhRouteAttribute route = (RhRouteAttribute)Attribute.GetCustomAttribute(typeof(TReq), typeof(RhRouteAttribute));
            routes[route.Path] = new Route
            {
                type = typeof(TReq),
                auth = (RhAuthenticatedAttribute)Attribute.GetCustomAttribute(typeof(TReq), typeof(RhAuthenticatedAttribute)),
                handler = (call, body) => handler(call, (TReq)body)
            };
        }

        long NextId()
        {
            return ++lastId;
        }

        /// <summary>
        /// The versions file names each bundle of the game with CRC 0 (the CRC-32 of no bytes),
        /// and each bundle is a blank placeholder: bundles are art.
        /// </summary>
        byte[] AnswerCdn(string path)
        {
            string file = path.Substring(path.LastIndexOf('/') + 1);
            if (file.EndsWith(".unity3d"))
            {
                return new byte[0];
            }
            if (!file.Contains("_Versions_"))
            {
                throw new HttpError(404, ApplicationCode.HttpNotFound, "no file " + path);
            }
            Dictionary<string, object> versions = new Dictionary<string, object>();
            foreach (BundleInfo bundle in bundles)
            {
                versions[bundle.mName] = new Dictionary<string, object>
                {
                    { "mName", bundle.mName },
                    { "mType", bundle.mType.ToString() },
                    { "mCrC", 0 },
                    { "mBuildVersion", AssetBundleVersion }
                };
            }
            return Encoding.UTF8.GetBytes(Json.ToJson(versions, EncodeOptions.NoTypeHints));
        }

        #region Health check and accounts

        void AddAccountRoutes()
        {
            On<HealthCheckRequest>(HealthCheck);
            On<CreateUserRequest>(CreateUser);
            On<LoginRequest>(Login);
            On<LinkExternalIdentityRequest>(Link);
            On<UpdateMeRequest>((call, req) => UpdateMe(call.user, req));
            On<DownloadImageRequest>(DownloadImage);
        }

        /// <summary>
        /// Every client type is taken. A check for a user gives that user a new login salt.
        /// </summary>
        object HealthCheck(Call call, HealthCheckRequest req)
        {
            HealthCheckResponse resp = new HealthCheckResponse
            {
                serverTime = DateTime.UtcNow,
                serverBuildNumber = ServerBuildNumber,
                CDN = CdnUrl,
                yourClientType = req.clientType.ToString(),
                yourClientVersion = req.clientVersion,
                clientSupport = ClientSupport.Ok.ToString(),
                assetBundleVersion = AssetBundleVersion,
                dataBundleVersion = DataBundleVersion
            };
            Account user = FindUser(req.userId);
            if (user != null)
            {
                user.salt = resp.loginSalt = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            }
            return resp;
        }

        object CreateUser(Call call, CreateUserRequest req)
        {
            if (string.IsNullOrEmpty(req.accountSecret))
            {
                return new LoginResponse { result = LoginResponse.Result.FailureInvalidAccountSecret };
            }
            Account user = new Account { id = NextId(), secret = req.accountSecret, displayName = req.displayName };
            accounts[user.id] = user;
            return LoggedIn(user);
        }

        /// <summary>
        /// A login by user id sends Base64(SHA-256(salt + secret)) with the salt of the user's
        /// last health check (none before any); there are no email accounts.
        /// </summary>
        object Login(Call call, LoginRequest req)
        {
            Account user = FindUser(req.userId);
            if (user == null)
            {
                return new LoginResponse { result = LoginResponse.Result.FailureInvalidLogin };
            }
            string hash;
            using (SHA256 sha = SHA256.Create())
            {
                hash = Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(user.salt + user.secret)));
            }
            if (hash != req.secretHash)
            {
                return new LoginResponse { result = LoginResponse.Result.FailureInvalidAccountSecret };
            }
            return LoggedIn(user);
        }

        LoginResponse LoggedIn(Account user)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = user;
            return new LoginResponse
            {
                result = LoginResponse.Result.Success,
                sessionToken = token,
                relativeSessionTokenExpiry = SessionLifetime,
                sessionTokenExpiry = DateTime.UtcNow + SessionLifetime,
                user = user.User(),
                userId = user.id.ToString(),
                discovery = new UserDiscovery { externalIdentities = user.Identities() }
            };
        }

        UpdateMeResponse UpdateMe(Account user, UpdateMeRequest req)
        {
            if (req == null)
            {
                return null;
            }
            user.meta = req.meta;
            return new UpdateMeResponse { user = user.User() };
        }

        /// <summary>
        /// Nothing in the game uploads a picture: each user asked for has none.
        /// </summary>
        object DownloadImage(Call call, DownloadImageRequest req)
        {
            return new DownloadImageResponse
            {
                images = (req.userIds ?? new string[0]).Select(FindUser).Where(x => x != null)
                    .Select(x => new DownloadImageResponse.UserImage { id = x.id.ToString() }).ToArray()
            };
        }

        /// <summary>
        /// Links the platform identities the player signed in with to the user, who takes the name
        /// given (the player's name on the platform), and answers the user's identities. No
        /// platform is reachable to check an identity's auth token, so it is taken as given.
        /// </summary>
        object Link(Call call, LinkExternalIdentityRequest req)
        {
            Account user = call.user;
            user.displayName = req.displayName ?? user.displayName;
            foreach (ExternalAuthentication auth in req.externalAuthentications ?? new ExternalAuthentication[0])
            {
                if (!user.identities.Any(x => x.provider == auth.provider && x.id == auth.externalUserId))
                {
                    user.identities.Add(new ExternalIdentityLookup { provider = auth.provider, id = auth.externalUserId });
                }
            }
            return new LinkExternalIdentityResponse { externalIdentities = user.Identities() };
        }

        Account FindUser(string id)
        {
            long userId;
            return long.TryParse(id, out userId) ? FindUser(userId) : null;
        }

        Account FindUser(long id)
        {
            Account user;
            return accounts.TryGetValue(id, out user) ? user : null;
        }

        #endregion
    }
}

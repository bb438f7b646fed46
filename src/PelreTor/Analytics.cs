/*
 * Routes game analytics events through a lazily created singleton facade to a list of pluggable
 * engines. Initialize stores the user, creates a persistent Unity GameObject as a shared context,
 * and for each settings entry asks MakeEngine for an engine, starts it and keeps it. Each public
 * event method builds a payload dictionary and a hierarchy array, then the private PostEvent
 * stamps the payload with the days since the user joined and gives every engine its own copy. A
 * nested manager turns screen names into paired start and end events, and AnalyticsEngine holds a
 * static exchange-rate table shared by all engines plus helpers for web requests and hierarchy
 * formatting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace PelreTor
{
	public class Analytics {
        /// <summary>
        /// The private constructor means the only way to get an instance is through Instance.
        /// </summary>
        private Analytics() { }

        private static Analytics _instance = null;

	    public static bool Initialized
	    {
	        get { return Instance._initialized; }
	    }

	    /// <summary>
	    /// The instance is created on first access and reused afterwards. Reading Initialized goes
	    /// through here too, so that read also creates the instance.
	    /// </summary>
	    public static Analytics Instance
	    {
	        get
	        {
	            if(_instance == null)
	            {
	                _instance = new Analytics();
	            }
                return _instance;
	        }
	    }

        /// <summary>
        /// Filled by Initialize and walked by PostEvent. While it is empty, events are built but
        /// reach no engine.
        /// </summary>
        private List<AnalyticsEngine> _engines = new List<AnalyticsEngine>();
	    private User _user;
	    private GameObject _context;
	    private bool _initialized;

	    private ScreenEventManager _screenManager = new ScreenEventManager();

        public void Initialize(User user, EngineSettings[] engines)
        {
            // Passes an empty blacklist array.
            Initialize(new Blacklist[0], user, engines);
        }

        public void Initialize(Blacklist blacklist, User user, EngineSettings[] engines)
        {
            Initialize(new Blacklist[1] {blacklist}, user, engines);
        }
		public void Initialize(Blacklist[] blacklists, User user, EngineSettings[] engines) {
			_user = user;

			_context = new GameObject("AnalyticsContext");
			// DontDestroyOnLoad keeps the context object alive across scene loads.
			GameObject.DontDestroyOnLoad(_context);

			foreach (EngineSettings settings in engines) {
				// The check runs per entry inside the loop. An empty AppVersion on a later entry
				// destroys the context after earlier engines were already started and added, and
				// _initialized stays false.
				if (string.IsNullOrEmpty (settings.AppVersion)) {
					GameObject.Destroy (_context);
					throw new AnalyticsException ("AppVersion must not be null or empty.");
				}

				AnalyticsEngine engine = MakeEngine (settings);
				engine.Start();
				_engines.Add (engine);
			}

			// Set only after every entry has passed the check and been started.
			_initialized = true;
		}
        private AnalyticsEngine MakeEngine(EngineSettings settings)
        {
            throw new AnalyticsException("Unknown engine type.");
        }

	    public GameObject Context
	    {
            get { return _context; }
	    }

	    public User User
	    {
            get { return _user; }
	    }

        //Session
        public void SessionStart(Dictionary<string, object> payload = null)
        {
            // Only the session methods check Initialized. The other event methods post whether or
            // not Initialize has run.
            if (Initialized)
            {
                if (payload == null) { payload = new Dictionary<string, object>(); }

                PostEvent(AnalyticsEngine.Bucket.Session, new object[1] { "Start" }, payload);
                // PostEvent writes daysSinceAccountCreation into the dictionary it is given, so
                // that key is added to whatever dictionary User.Properties returns.
                PostEvent(AnalyticsEngine.Bucket.User, new object[0], User.Properties);
            }
        }

        public void SessionEnd(Dictionary<string, object> payload = null)
        {
            if (Initialized)
            {
                if (payload == null) { payload = new Dictionary<string, object>(); }

                PostEvent(AnalyticsEngine.Bucket.Session, new object[1] { "End" }, payload);
            }
        }

        //Design
        public void DesignEvent(object[] hierarchy, Dictionary<string, object> payload = null)
        {
            // A dictionary is needed here because PostEvent writes into the payload.
            if(payload == null) { payload = new Dictionary<string, object>(); }

            PostEvent(AnalyticsEngine.Bucket.Design, hierarchy, payload);
        }

        [Obsolete("Calls must be replaced with a PurchaseEvent that costs a RealCurrency and rewards a VirtualCurrency.", true)]
        public void BuyInEvent(RealCurrency hardCurrency, int cost, string rewardCurrency, int reward, string provider) { }

        [Obsolete("Calls must be replaced with a PurchaseEvent that costs a RealCurrency and rewards a VirtualCurrency.", true)]
        public void BuyInEvent(RealCurrency hardCurrency, int cost, string rewardCurrency, int reward, string provider, Dictionary<string, object> payload) { }

        [Obsolete("Calls must be replaced with a PurchaseEvent that costs a VirtualCurrency.", true)]
        public void PurchaseEvent(string item, int quantity, Currency currency, float cost, Dictionary<string, object> payload) { }

        /// <summary>
        /// Forwards with no extra purchase payload.
        /// </summary>
        public void PurchaseEvent(string sku, int quantity, CurrencyAmount currencyCost, CurrencyAmount[] currencyRewards = null)
        {
            PurchaseEvent(sku, quantity, currencyCost, currencyRewards, null);
        }

        public void PurchaseEvent(string sku, int quantity, CurrencyAmount currencyCost, CurrencyAmount[] currencyRewards, Dictionary<string, object> purchasePayload)
        {
            // An empty array means reward_currencies is never stored as null.
            if (currencyRewards == null) { currencyRewards = new CurrencyAmount[0]; }

            Dictionary<string, object> payload = new Dictionary<string, object> {{"sku", sku}, {"quantity", quantity}, {"currency_cost", currencyCost}, {"reward_currencies", currencyRewards}};

            PostEvent(AnalyticsEngine.Bucket.Purchase, new object[0], payload);

            // Only costs in a real currency count as purchases and produce the two Design events.
            // A virtual-currency cost only posts to the Purchase bucket.
            if (currencyCost.Currency.IsReal())
            {
                // The count is incremented before both Design events, so both report the same
                // number. For example, the user's first real purchase reports 1.
                _user.PurchaseCount++;

                //Design
                string cost = currencyCost.GetCorrectedName() + " " + currencyCost.GetCorrectedAmount();
                // Entries from purchasePayload are merged in after the built-in ones. A caller key
                // such as "cost" therefore replaces the computed value.
                payload = new Dictionary<string, object> {{"cost", cost}, {"currency", currencyCost.GetCorrectedName()}, {"purchaseNumber", _user.PurchaseCount}, {"quantity", quantity}};

                if (purchasePayload != null)
                {
                    foreach (var pair in purchasePayload)
                    {
                        payload[pair.Key] = pair.Value;
                    }
                }

                PostEvent(AnalyticsEngine.Bucket.Design, new object[2] { "ItemPurchase", sku }, payload);

                payload = new Dictionary<string, object> { { "cost", cost }, { "currency", currencyCost.GetCorrectedName() }, { "item", sku }, { "quantity", quantity } };

                if (purchasePayload != null)
                {
                    foreach (var pair in purchasePayload)
                    {
                        payload[pair.Key] = pair.Value;
                    }
                }

                // The hierarchy is keyed by purchase number. Stringify would render a count of 7
                // as "0007".
                PostEvent(AnalyticsEngine.Bucket.Design, new object[2] { "Purchase", _user.PurchaseCount }, payload);
            }
        }

        public void RewardEvent(string reason, string currency, int amount)
        {
            RewardEvent(reason, currency, amount, new Dictionary<string, object>());
        }

        /// <summary>
        /// The caller's dictionary is modified in place and reused for all four posts, so keys
        /// build up from one post to the next. PostEvent also adds its day count to it.
        /// </summary>
        public void RewardEvent(string reason, string currency, int amount, Dictionary<string, object> payload)
        {
            payload["given_currency"] = currency;
            payload["given_amount"] = amount;

            PostEvent(AnalyticsEngine.Bucket.Reward, new object[0], payload);

            // The reason is added after the Reward post, so only the three Design events carry it.
            payload["reason"] = reason;

            PostEvent(AnalyticsEngine.Bucket.Design, new object[3] { "Reward", "Currency", currency }, payload);
            PostEvent(AnalyticsEngine.Bucket.Design, new object[3] { "Reward", "Event", reason }, payload);
            PostEvent(AnalyticsEngine.Bucket.Design, new object[2] { "Reward", "Total" }, payload);
        }

        public void UserUpdateEvent(Dictionary<string, object> payload)
        {
            PostEvent(AnalyticsEngine.Bucket.User, new object [0], payload);
        }

        public void ScreenEvent(String screenName)
        {
            _screenManager.Transition(screenName);
        }

        //Core Posting
        private void PostEvent(AnalyticsEngine.Bucket bucket, object[] desc, Dictionary<string, object> payload) {
			// This is the local time minus JoinDate, truncated to whole days. For example, a join
			// 36 hours ago gives 1. It overwrites any caller value under the same key, and it
			// needs _user, which Initialize sets.
			payload ["daysSinceAccountCreation"] = ((int)(System.DateTime.Now - _user.JoinDate).Days);

            string json = JsonFx.Json.JsonWriter.Serialize(payload);
            string hierarchy = string.Join(".", desc.Select<object, string>(AnalyticsEngine.Stringify).ToArray());

            foreach (AnalyticsEngine engine in _engines)
			{
				// Each engine gets a shallow copy, so keys one engine adds do not reach the others
				// or the caller. Values such as arrays are still shared. No dimensions are passed.
				engine.PostEvent(bucket, desc, new Dictionary<string, object>(payload), null);
			}
		}

        public void SetExchangeRate(string currencyCode, float exchangeRate)
        {
            AnalyticsEngine.SetExchangeRate(currencyCode, exchangeRate);
        }

        /// <summary>
        /// Tracks the screen currently shown as a StartEndEvent, so each Transition closes the
        /// previous screen's event before opening the next.
        /// </summary>
        private class ScreenEventManager
        {
            private StartEndEvent _currentEvent;
            /// <summary>
            /// Starts empty, so the first screen reports an empty coming_from.
            /// </summary>
            private string _previousScreen = string.Empty;

            public ScreenEventManager()
            {
            }

            public void Transition(string screen)
            {
                // The current event ends before the new one starts, so its length covers the old
                // screen and leaving_for names the new one. For example, going from Menu to Shop
                // ends Screen.Menu with leaving_for Shop, then starts Screen.Shop with coming_from
                // Menu.
                EndCurrent(screen);
                StartNew(screen);
            }

            private void EndCurrent(string newScreen)
            {
                if (_currentEvent != null)
                {
                    var payload = new Dictionary<string, object>
                                  {
                                      {"length", _currentEvent.DurationInSeconds},
                                      {"leaving_for", newScreen}
                                  };

                    _currentEvent.End(payload);
                }
            }

            private void StartNew(string newScreen)
            {
                var payload = new Dictionary<string, object>()
                              {
                                  {"coming_from", _previousScreen},
                              };

                _currentEvent = new StartEndEvent(new object[] {"Screen", newScreen});
                _currentEvent.Start(payload);
                // Updated only after Start, so the payload above still carries the old screen
                // name.
                _previousScreen = newScreen;
            }
        }
    }

    /// <summary>
    /// Base class for analytics backends. Subclasses implement OnEngineStart and PostEvent and
    /// share the static exchange-rate table and the request helpers.
    /// </summary>
    public abstract class AnalyticsEngine
    {
        protected EngineSettings _settings;
        public enum Bucket {Session, Purchase, Reward, Design, Quality, Business, User};

        /// <summary>
        /// This table is static, so one set of rates is shared by every engine instance and every
        /// subclass.
        /// </summary>
        protected static Dictionary<string, float> _exchangeRates = new Dictionary<string, float>();

        public abstract void OnEngineStart();

        public abstract void PostEvent(Bucket bucket, object[] hierarchy, Dictionary<string, object> payload, List<string> dimensions);

        public AnalyticsEngine(EngineSettings settings)
        {
            _settings = settings;
        }

		/// <summary>
		/// Initialize calls this before adding the engine to its list.
		/// </summary>
		public void Start () {
            OnEngineStart();
		}

        /// <summary>
        /// Adds a new code or overwrites the rate already stored for that code.
        /// </summary>
        public static void SetExchangeRate(string currencyCode, float exchangeRate)
        {
            if(AnalyticsEngine._exchangeRates.ContainsKey(currencyCode))
            {
                AnalyticsEngine._exchangeRates[currencyCode] = exchangeRate;
            }
            else
            {
                AnalyticsEngine._exchangeRates.Add(currencyCode, exchangeRate);
            }
        }

        public static float GetExchangeRate(string currencyCode)
        {
            if (AnalyticsEngine._exchangeRates.ContainsKey(currencyCode))
            {
                return AnalyticsEngine._exchangeRates[currencyCode];
            }
            else
            {
                // -1 is returned for a code that was never set. Callers need to check for a
                // negative value before using the result as a rate.
                return -1.0f;
            }
        }

        public bool Debug
        {
            get
            {
                return _settings.Debug;
            }
        }

        public EngineSettings Settings
        {
            get
            {
                return _settings;
            }
        }

        public void Request(string url, WWWForm form)
        {
            // Sends without a callback. All four overloads request the json file type.
            Singleton<WWWCallHelper>.Instance.Call(url, null, form, WWWCallHelper.FileType.json, null);
        }

        public void Request(string url, WWWForm form, WWWCallHelper.CallResponse callback)
        {
            Singleton<WWWCallHelper>.Instance.Call(url, callback, form, WWWCallHelper.FileType.json, null);
        }

        public void Request(string url, byte[] data, Dictionary<string, string> headers)
        {
            Singleton<WWWCallHelper>.Instance.Call(url, null, data, headers, WWWCallHelper.FileType.json, null);
        }

        public void Request(string url, byte[] data, Dictionary<string, string> headers, WWWCallHelper.CallResponse callback)
        {
            Singleton<WWWCallHelper>.Instance.Call(url, callback, data, headers, WWWCallHelper.FileType.json, null);
        }
        
        /// <summary>
        /// Formats hierarchy parts. Only exact types match: an int 42 becomes "0042", 12345 stays
        /// "12345", and -5 becomes "-0005". A float 3.5 becomes "0003.50" using the current
        /// culture's decimal separator. Other types such as short or decimal use ToString, and a
        /// null argument fails at GetType.
        /// </summary>
        public static string Stringify(object o)
        {
            Type t = o.GetType();
            if (t == typeof (int) || t == typeof (uint) || t == typeof (long) || t == typeof (ulong))
            {
                return String.Format("{0:0000}", o);
            }
            else if (t == typeof(float) || t == typeof(double))
            {
                return String.Format("{0:0000.00}", o);
            }

            return o.ToString();
        }
    }
}

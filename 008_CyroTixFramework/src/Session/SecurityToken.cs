namespace CyroTix.Framework.Session
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using System.Threading;
    using CyroTix.Framework.Collection;
    using CyroTix.Framework.Currency;
    using CyroTix.Framework.Logging;
    using CyroTix.Framework.Serialization;
    using CyroTix.Framework.Unity;
    using CyroTix.Framework.Util;
    using NodaTime;
    using global::Unity;

    /// <summary>
    /// User identity object including all user - specific settings like active languages, currencies,...
    /// </summary>
        [LanronoSerializable]
    public class SecurityToken
    {
                /// <summary>
                /// This culture cache is static and shared by every token in the process, and the
                /// attribute marks it as not serialized.
                /// </summary>
                [LanronoNonSerialized]
        private static readonly ThreadSafeDictionary<string, CultureInfo> Cultures = new ThreadSafeDictionary<string, CultureInfo>();

        /// <summary>
        /// packed token with encoded information
        /// </summary>
        private string _token;

        /// <summary>
        /// id of the particular security token  (hash of the id that is invalidated during changes no matter which level)
        /// </summary>
                [LanronoNonSerialized]
        private string _id ;

        /// <summary>
        /// Identifier of the mandant
        /// </summary>
                [LanronoNonSerialized]
        private int _mandantId;

        /// <summary>
        /// Tenant Id
        /// </summary>
                [LanronoNonSerialized]
        private string _clientGroupId;

        /// <summary>
        /// Time zone id of current users!
        /// </summary>
                [LanronoNonSerialized]
        private string _timeZone;

        /// <summary>
        /// Username deducted from the token
        /// </summary>
                [LanronoNonSerialized]
        private string _username;

        /// <summary>
        /// Localecode deducted from the token
        /// </summary>
                [LanronoNonSerialized]
        private string _locale;

        /// <summary>
        /// Defworld deducted from the token
        /// </summary>
                [LanronoNonSerialized]
        private string _defWorldName;

        /// <summary>
        /// User type such as User or Supervisor etc
        /// </summary>
                [LanronoNonSerialized]
        private TokenType? _userType;

        /// <summary>
        /// buffered main working language field
        /// </summary>
                [LanronoNonSerialized]
        private string _mainLanguage;

        /// <summary>
        /// current ui culture
        /// </summary>
                [LanronoNonSerialized]
        private string _uiLocale; 
        
        /// <summary>
        /// buffered ui language field
        /// </summary>
                [LanronoNonSerialized]
        private string _uiLanguage;

        /// <summary>
        /// buffered creation datetime field
        /// </summary>
                [LanronoNonSerialized]
        private DateTime? _createdDateTime;

        /// <summary>
        /// token source field
        /// </summary>
                [LanronoNonSerialized]
        private TokenSource? _tokenSource;

        /// <summary>
        /// id of the installation that is currently running
        /// </summary>
                [LanronoNonSerialized]
        private string _installId;

        /// <summary>
        /// Secret of the security token
        /// </summary>
                [LanronoNonSerialized]
        private Guid? _secret;

        /// <summary>
        /// Thread valid token Thread safe as the thread is a single thread when created the execution is delayed 
        /// </summary>
        [ThreadStatic]
        private static SecurityToken _threadToken;

        /// <summary>
        /// Thread valid token Thread safe as the thread is a single thread when created the execution is delayed 
        /// </summary>
        [ThreadStatic]
        private static Guid? _securityId;

        /// <summary>
        /// client side token, takes precedence over the thread token
        /// </summary>
        public static SecurityToken ClientToken;

        /// <summary>
        /// indication whether the session may neither re-bind to threads nor be altered
        /// </summary>
                [LanronoNonSerialized]
        private bool _sessionInvalid;

        /// <summary>
        /// Holds dynamic growing list of tokens in format Guid, Token
        /// </summary>
        private static readonly ThreadSafeDictionary<Guid, SecurityToken> TokenList = new ThreadSafeDictionary<Guid, SecurityToken>();

        /// <summary>
        /// The count of currently bound threads
        /// </summary>
        private static readonly ThreadSafeDictionary<Guid, int> BoundList = new ThreadSafeDictionary<Guid, int>();

        /// <summary>
        /// Holds the CSRF tokens of this session
        /// </summary>
                [LanronoNonSerialized]
        private readonly ThreadSafeDictionary<string, string> CsrfList = new ThreadSafeDictionary<string, string>(); // key is the init, value the current set token, one entry at a time only !!

        /// <summary>
        /// payload inbetween
        /// </summary>
                [LanronoNonSerialized]
        private volatile ThreadSafeDictionary<PayloadTypes, ThreadSafeDictionary<string, object>> Payloads =
            new ThreadSafeDictionary<PayloadTypes, ThreadSafeDictionary<string, object>>();

        /// <summary>
        /// current mainCurrency from token
        /// </summary>
        [LanronoNonSerialized]
        private LHCurrencies? _mainCurrency;

        /// <summary>
        /// current ActiveCurrency from token
        /// </summary>
        [LanronoNonSerialized]
        private LHCurrencies? _activeCurrency;

        #region Constants

        /// <summary>
        /// Information Separator
        /// </summary>
        public const char InformationSeperator = '~';

        /// <summary>
        /// position of unique id
        /// </summary>
        internal const int IdPos = 0;

        /// <summary>
        /// position of username
        /// </summary>
        internal const int UserPos = 1;

        /// <summary>
        /// position of installid
        /// </summary>
        internal const int InstallIdPos = 2;

        /// <summary>
        /// position of the locale
        /// </summary>
        internal const int LocalePos = 3;

        /// <summary>
        /// position of the defworld
        /// </summary>
        internal const int DefWorldNamePos = 4;

        /// <summary>
        /// position of the mandant
        /// </summary>
        internal const int MandantPos = 5;

        /// <summary>
        /// position of the tokensource
        /// </summary>
        internal const int TokenSourcePos = 6;

        /// <summary>
        /// position of user type
        /// </summary>
        internal const int UserTypePos = 7;

        /// <summary>
        /// position of the working language
        /// </summary>
        internal const int MainLanguagePos = 8;

        /// <summary>
        /// position of User GUID
        /// </summary>
        internal const int DmUserIdPos = 9;

        /// <summary>
        /// position of the ui locale
        /// </summary>
        internal const int UiLocalePos = 10;

        /// <summary>
        /// position of the creation date time
        /// </summary>
        internal const int CreatedPos = 11;

        /// <summary>
        /// position of main currency
        /// </summary>
        internal const int MainCurrencyPos = 12;

        /// <summary>
        /// position of active currency
        /// </summary>
        internal const int ActiveCurrencyPos = 13;

        /// <summary>
        /// position of the client group id
        /// </summary>
        internal const int ClientGroupPos = 14;

        /// <summary>
        /// position of the time zone
        /// </summary>
        internal const int TimeZonePos = 15;
        #endregion

        #region Constructors

        /// <summary>
        /// initializes an empty SecurityToken object
        /// </summary>
        public SecurityToken()
        {
        }

        /// <summary>
        /// initializes a new SecurityToken object from the supplied token if possible
        /// </summary>
        /// <param name="token">the token to convert</param>
        private SecurityToken(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                // Empty strings are rejected here as well, with the same exception type.
                throw new NullReferenceException("token may never be null");
            }

            // IsValid only checks the field count, the guid, the mandant integer and the
            // two-letter language. The other fields are parsed on first access, so a bad enum or
            // date only fails when its property is read.
            if (!IsValid(token))
            {
                throw new ArgumentException("token has an invalid format");
            }

            // _token must be assigned before Secret is read on the next line, because Secret
            // parses position 0 of _token when _secret is unset.
            _token = token;
            TokenList[Secret] = this;
        }

        /// <summary>
        /// Initializes a new SecurityToken object from the supplied token if possible
        /// </summary>
        /// <param name="user">The username to bind the token with</param>
        /// <param name="installId"> id of the installation where the token is used</param>
        /// <param name="mandantId">current mandant</param>
        /// <param name="locale">The local of the provided token</param>
        /// <param name="source">the token source</param>
        /// <param name="uiLocale">the ui culture</param>
        /// <param name="userType">the user type</param>
        /// <param name="mainLanguage">the default working language</param>
        /// <param name="defWorld">The defworld</param>
        /// <param name="mainCurreny">the standard currency of the client</param>
        /// <param name="activCurrency">the currency currently selected for the session</param>
        /// <param name="clientGroupId">the id of the client group</param>
        /// <param name="timeZone">the timezone of the client</param>
        public SecurityToken(string user, string installId, int mandantId, string locale, string defWorld, TokenSource source, TokenType userType, string mainLanguage, string uiLocale, LHCurrencies mainCurreny, LHCurrencies activCurrency, string clientGroupId, string timeZone = "")
        {
            // The user name must be non-empty, at most 50 characters and free of '~'. '~' is the
            // field separator, so one inside a value would shift every later field and the string
            // would fail the 16-field check in IsValid.
            if (string.IsNullOrEmpty(user) || user.Contains('~') || user.Length > 50)
            {
                throw new ArgumentException("~ cannot be used within the user part");
            }

            // installId may be empty but not null. An empty value is stored as an empty field, and
            // InstallId reports it as null.
            if (installId == null || installId.Contains('~') || installId.Length > 50)
            {
                throw new ArgumentException("~ cannot be used within the installId part");
            }

            if (string.IsNullOrEmpty(locale) || locale.Contains('~') || locale.Length > UiLocalePos)
            {
                throw new ArgumentException("~ cannot be used within the locale part");
            }

            // The main language must be exactly two characters, the same rule IsValid applies to
            // position 8 when a token string is parsed.
            if (string.IsNullOrEmpty(mainLanguage) || mainLanguage.Contains('~') || mainLanguage.Length != 2)
            {
                throw new ArgumentException(string.Format("{0} main language is invalid", mainLanguage));
            }

            if (string.IsNullOrEmpty(uiLocale) || uiLocale.Length < 2)
            {
                throw new ArgumentException("ui locale may never be empty or smaller than 2");
            }

            // The registry is keyed by the fresh guid directly, because Secret would try to parse
            // _token, which is still null at this point.
            Guid guid = Guid.NewGuid();
            TokenList[guid] = this;
            _secret = guid;
            _tokenSource = source;
            // An empty or null defWorld is stored as "DEF".
            _defWorldName = string.IsNullOrEmpty(defWorld) ? "DEF" : defWorld;
            _mandantId = mandantId;
            _userType = userType;
            _username = user;
            _mainLanguage = mainLanguage;
            _installId = installId;

            _locale = locale;
            _uiLocale = string.IsNullOrEmpty(uiLocale) ? _locale : uiLocale;
            // Created is taken in UTC, and ToString writes it with the invariant culture.
            _createdDateTime = DateTime.UtcNow;
            _mainCurrency = mainCurreny;
            _activeCurrency = activCurrency;
            _clientGroupId = clientGroupId;
            // An empty time zone falls back to the system default zone id from the NodaTime TZDB
            // provider.
            _timeZone = string.IsNullOrEmpty(timeZone) ? DateTimeZoneProviders.Tzdb.GetSystemDefault().Id : timeZone;
        }

        /// <summary>
        /// Initializes a new Security Token object with standard Password in format
        /// </summary>
        /// <param name="dmUser">The username to bind the token with</param>
        /// <param name="locale">The locale of the provided token</param>
        /// <param name="defWorld">The defworld</param>
        /// <param name="source">the token source</param>
        /// <param name="userType">the user type</param>
        /// <param name="mainLanguage">the default working language</param>
        public SecurityToken(string dmUser, string locale, string defWorld, TokenSource source, TokenType userType, string mainLanguage) : this(
            "Supervisor", "", 1, locale, defWorld, source, userType, mainLanguage, mainLanguage, LHCurrencies.Euro, LHCurrencies.Euro, "-1")
        {
            // The chained constructor stores "Supervisor" first. _token is only built lazily in
            // ToString, so dmUser replaces it before any token string exists and lands at
            // positions 1 and 9.
            _username = dmUser;
        }

        #endregion

        #region Properties

        /// <summary>
        /// returns the last activity on the token
        /// </summary>
        public DateTime LastActivity
        {
            get
            {
                // While any thread is bound, the session counts as active now. Otherwise this is
                // the time of the last release, or of construction if it was never released.
                return BoundList.ContainsKey(Secret) ? DateTime.UtcNow : _lastActivity;
            }
        }

        /// <summary>
        /// returns the count of bound threads
        /// </summary>
        public int BoundCount
        {
            get
            {
                // This is 0 when no entry exists, which RemoveFromThread ensures once the last
                // thread is released.
                return BoundList.TryGetValueOrDefault(Secret, 0);
            }
        }        

        /// <summary>
        /// last time this security token was used
        /// </summary>
        private DateTime _lastActivity = DateTime.UtcNow;

        /// <summary>
        /// indication whether the session is currently used by any thread
        /// </summary>
        public bool IsActive
        {
            get
            {
                return BoundList.ContainsKey(Secret);
            }
        }

        /// <summary>
        /// indication whether the session has been invalidated
        /// </summary>
        public bool SessionInvalid
        {
            get
            {
                return _sessionInvalid;
            }
        }

        /// <summary>
        /// Username deducted from the token
        /// </summary>
        public string UserId
        {
            get
            {
                // Fields are filled directly by the public constructor. Only instances created
                // from a string parse _token, and each first access splits the whole string.
                return _username ?? (_username = _token.Split(InformationSeperator)[UserPos]);
            }
        }


        /// <summary>
        /// User type deducted from the token
        /// </summary>
        public TokenType UserType
        {
            get
            {
                // Enum.Parse throws on a name that TokenType does not define, unlike the currency
                // properties, which fall back to Euro.
                return _userType ?? (TokenType)(_userType = (TokenType)Enum.Parse(typeof(TokenType), _token.Split(InformationSeperator)[UserTypePos]));
            }
        }

        /// <summary>
        /// Returns the default working language
        /// </summary>
        public string MainLanguage
        {
            get
            {
                return _mainLanguage ?? (_mainLanguage = _token.Split(InformationSeperator)[MainLanguagePos]);
            }
        }

        /// <summary>
        /// Unique security id of the Session
        /// </summary>
        public string Id
        {
            get
            {
                if (_id != null)
                {
                    return _id;
                }

                // to free some computing power ;) no sync as we do not care !
                byte[] plainText = Sha256.Hash(Secret.ToByteArray());
                // we must not modify it !!
                _id = Convert.ToBase64String(plainText);

                // SHA-256 yields 32 bytes, so the Id is a 44-character Base64 string derived only
                // from the secret.
                return _id;
            }
        }

        /// <summary>
        /// Secret of the current security token, used for binding to threads instead of complete tokens
        /// </summary>
        public Guid Secret
        {
            get
            {
                // The secret comes from position 0 of the token string when it was not set by the
                // constructor.
                return _secret ?? (_secret = Guid.Parse(_token.Split(InformationSeperator)[IdPos])) ?? Guid.Empty;
            }
        }

        /// <summary>
        /// Id of the installation under which the session may run
        /// </summary>
        public string InstallId
        {
            get
            {
                var installId = _installId ?? (_installId = _token.Split(InformationSeperator)[InstallIdPos]);
                // An empty install id is reported as null, as with the empty value the chained
                // constructor passes.
                return string.IsNullOrEmpty(installId) ? null : installId;
            }
        }

        /// <summary>
        /// Is the current type of user typed as DatamanagementAdmin?
        /// </summary>
        public bool IsDataManagementAdmin
        {
            get { return UserType == TokenType.DatamanagementAdmin; }
        }
        /// <summary>
        /// Is the current type of user typed as DatamanagementAdmin or Customizer?
        /// </summary>
        public bool IsDatamanagement
        {
            get { return UserType == TokenType.DatamanagementAdmin || UserType == TokenType.Customizer; }
        }

        /// <summary>
        /// Is the current type of user typed as Customizer?
        /// </summary>
        public bool IsCustomizer
        {
            get { return UserType == TokenType.Customizer; }
        }

        /// <summary>
        /// Localecode deducted from the token
        /// </summary>
        public string Locale
        {
            get
            {
                return _locale ?? (_locale = _token.Split(InformationSeperator)[LocalePos]);
            }
        }

        /// <summary>
        /// Localecode deducted from the token
        /// </summary>
        public string UiLocale
        {
            get
            {
                return _uiLocale ?? (_uiLocale = _token.Split(InformationSeperator)[UiLocalePos]);
            }
        }

        /// <summary>
        /// two letter language name deduced from the ui locale
        /// </summary>
        public string UiLanguage
        {
            get
            {
                // This keeps the case of the locale, unlike TwoLetterIsoNameUi. Substring throws
                // when a parsed token carries a UI locale shorter than two characters.
                return _uiLanguage ?? (_uiLanguage = UiLocale.Substring(0, 2));
            }
        }

        /// <summary>
        /// two letter language name deduced from the locale
        /// </summary>
        public string TwoLetterIsoName
        {
            get
            {
                return Locale.Substring(0, 2).ToLower();
            }
        }

        /// <summary>
        /// two letter language name deduced from the ui locale
        /// </summary>
        public string TwoLetterIsoNameUi
        {
            get
            { 
                return UiLocale.Substring(0, 2).ToLower();
            }
        }

        /// <summary>
        /// deducts the token source from the token
        /// </summary>
        public TokenSource TokenSource
        {
            get
            {
                return _tokenSource ?? (TokenSource)(_tokenSource = (TokenSource)Enum.Parse(typeof(TokenSource), _token.Split(InformationSeperator)[TokenSourcePos]));
            }
        }

        /// <summary>
        /// gets the applicable culture info from the locale
        /// </summary>
        public CultureInfo CultureInfo
        {
            get
            {
                // The cache is static and keyed by locale, so all tokens with the same locale
                // share one instance. useUserOverride false keeps the result independent of
                // machine settings.
                return Cultures.TryGetValueOrCreate(Locale, () => new CultureInfo(Locale, false));
            }
        }

        /// <summary>
        /// deducts the defworld from the token
        /// </summary>
        public string DefWorld
        {
            get
            {
                return _defWorldName ?? (_defWorldName = _token.Split(InformationSeperator)[DefWorldNamePos]);
            }
        }

        /// <summary>
        /// deducts the creation datetime from the token
        /// </summary>
        public DateTime Created
        {
            get
            {
                // This parses with the invariant culture, mirroring the format ToString writes.
                // That format has whole seconds only, and the parsed value has an unspecified
                // Kind.
                return _createdDateTime ?? (DateTime)(_createdDateTime = DateTime.Parse(_token.Split(InformationSeperator)[CreatedPos], CultureInfo.InvariantCulture));
            }
        }

        /// <summary>
        /// deducts the mantandId from the token
        /// </summary>
        public int MandantId
        {
            get
            {
                // 0 serves as "not yet parsed", so a mandant of 0 is split out of the token string
                // again on every access.
                return _mandantId == 0 ? (_mandantId = int.Parse(_token.Split(InformationSeperator)[MandantPos])) : _mandantId;
            }
        }

        /// <summary>
        /// deducts the mantandId from the token
        /// </summary>
        public int ClientId
        {
            get { return MandantId; }
        }

        /// <summary>
        /// Tenant Id of the tenant
        /// </summary>
// ReSharper disable once InconsistentNaming
        public string ClientGroupId
        {
            get
            {
                // An empty value counts as "not yet parsed", so an empty client group is read from
                // the token string again on each access.
                if (string.IsNullOrEmpty(_clientGroupId))
                {
// ReSharper disable once SpecifyACultureInStringConversionExplicitly
                    _clientGroupId = _token.Split(InformationSeperator)[ClientGroupPos];
                }

                return _clientGroupId;
            }
        }

        /// <summary>
        /// the token string
        /// </summary>
        public string Token
        {
            get
            {
                return ToString();
            }
        }

        /// <summary>
        /// returns true whether the token session type is any web session
        /// </summary>
        public bool IsWebSession
        {
            get
            {
                // Only these three sources count as web sessions.
                if (TokenSource == TokenSource.WebApplication || TokenSource == TokenSource.WebClient || TokenSource == TokenSource.WebCustomPage)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// get the Main main currency from the token
        /// </summary>
        public LHCurrencies MainCurrency
        {
            get
            {
                if (_mainCurrency != null)
                {
                    return (LHCurrencies)_mainCurrency;
                }

                LHCurrencies tokenCurrency;
                // An unknown or empty currency name falls back to Euro instead of throwing.
                if (Enum.TryParse(_token.Split(InformationSeperator)[MainCurrencyPos], out tokenCurrency))
                {
                    _mainCurrency = tokenCurrency;
                }
                else
                {
                    _mainCurrency = LHCurrencies.Euro;
                }

                return (LHCurrencies)_mainCurrency;
            }
        }

        /// <summary>
        /// get the active currency from the token
        /// </summary>
        public LHCurrencies ActiveCurrency
        {
            get
            {
                if (_activeCurrency != null)
                {
                    return (LHCurrencies)_activeCurrency;
                }

                LHCurrencies tokenCurrency;
                // This uses the same Euro fallback as MainCurrency.
                if (Enum.TryParse(_token.Split(InformationSeperator)[ActiveCurrencyPos], out tokenCurrency))
                {
                    _activeCurrency = tokenCurrency;
                }
                else
                {
                    _activeCurrency = LHCurrencies.Euro;
                }

                return (LHCurrencies)_activeCurrency;
            }
        }

        /// <summary>
        /// deducts the time zone from the token
        /// </summary>
        public string TimeZone
        {
            get
            {
                // An empty time zone counts as "not yet parsed" and is read from position 15 on
                // each access.
                return string.IsNullOrEmpty(_timeZone) ? (_timeZone = _token.Split(InformationSeperator)[TimeZonePos]) : _timeZone;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// remove a single entry from the payload list
        /// </summary>
        public void RemovePayload(PayloadTypes type, string key)
        {
            // Removing from a missing type creates an empty dictionary for that type as a side
            // effect.
            Payloads.TryGetValueOrCreate(type, () => new ThreadSafeDictionary<string, object>())
                .RemoveSafe(key);
        }

        /// <summary>
        /// clears all entries from the payload list matching the given key prefix
        /// </summary>
        /// <param name="prefix">search prefix</param>
        public void ClearPayloads(PayloadTypes type, string prefix = null)
        {
            // whipe out all
            if (prefix == null)
            {
                // A null prefix drops the whole dictionary for the type. An empty prefix matches
                // every key but keeps the dictionary.
                Payloads.RemoveSafe(type);
                return;
            }

            // clear single entries
            ThreadSafeDictionary<string, object> typeDictionary = Payloads.TryGetValueOrCreate(type, () => new ThreadSafeDictionary<string, object>());
            // The keys are copied first, so removing entries does not disturb the enumeration.
            foreach (string key in typeDictionary.Keys.ToArray())
            {
                if (key.StartsWith(prefix))
                {
                    typeDictionary.RemoveSafe(key);
                }
            }

            return;
        }

        /// <summary>
        /// Adds a new object to the payload list of this security token
        /// </summary>
        public void SetPayload(PayloadTypes type, string key, object o)
        {
            // Payloads is not readonly and is recreated here if it is null.
            if (Payloads == null)
            {
                Payloads = new ThreadSafeDictionary<PayloadTypes, ThreadSafeDictionary<string, object>>();
            }
            Payloads.TryGetValueOrCreate(type, () => new ThreadSafeDictionary<string, object>())[key] = o;
        }

        /// <summary>
        /// retrieves the object from the bag for later user with the given key
        /// </summary>
        /// <param name="type">the type of the object that is to be retrieved</param>
        /// <param name="key">The key used to store the object with</param>
        public object GetPayload(PayloadTypes type, string key)
        {
            if (Payloads == null)
            {
                Payloads = new ThreadSafeDictionary<PayloadTypes, ThreadSafeDictionary<string, object>>();
            }

            object r;
            Payloads.TryGetValueOrCreate(type, () => new ThreadSafeDictionary<string, object>()).TryGetValue(key, out r);
            return r;
        }

        /// <summary>
        /// returns a payload or creates it via the supplied create delegate
        /// </summary>
        public object GetOrCreatePayload(PayloadTypes type, string key, Func<object> create)
        {
            if (Payloads == null)
            {
                Payloads = new ThreadSafeDictionary<PayloadTypes, ThreadSafeDictionary<string, object>>();
            }
            return Payloads.TryGetValueOrCreate(type, () => new ThreadSafeDictionary<string, object>()).TryGetValueOrCreate(key, () => create());
        }

        /// <summary>
        /// Initialize a new CSRF token
        /// </summary>
        public string InitWebCsrfToken()
        {
            // A guid's 16 bytes encode to 24 Base64 characters, the last two being "==".
            var newToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            // Key and value start out equal. The key keeps the initial token, and refreshes
            // replace only the value.
            CsrfList.Add(newToken, newToken);
            return newToken;
        }

        /// <summary>
        /// Checks a CSRF token
        /// </summary>
        public bool CheckWebCsrfToken(string csrfToken)
        {
            // The lookup matches the stored current value, so after a refresh only the newest
            // token passes and the initial one no longer does.
            var key = CsrfList.Where((k, v) => v == csrfToken).FirstOrDefault();
            if (!string.IsNullOrEmpty(key))
            {
                var value = string.Empty;
                if (CsrfList.TryGetValue(key, out value))
                {
                    if (csrfToken == value)
                    {
                        return true;
                    }
                    else
                    {
                        // CSRF NOT correct for given token!
                        LogWrapper.Write("CSRF check ((init found)): False", LogCategories.Security);
                        return false;
                    }
                }
            }

            // CSRF NOT correct for given token!
            LogWrapper.Write("CSRF check: False", LogCategories.Security);
            return false;
        }

        /// <summary>
        /// Replaces an already set Csrf Token, returns the new Token
        /// </summary>
        public string RefreshWebCsrfToken(string csrfToken)
        {
            var key = CsrfList.Where((k, v) => v == csrfToken).FirstOrDefault();
            if (!string.IsNullOrEmpty(key))
            {
                var newToken = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                var value = string.Empty;
                if (CsrfList.TryGetValue(key, out value))
                {
                    // The init key is kept and only its value is swapped, so RemoveWebCsrfToken
                    // still works with the initial token.
                    CsrfList.Replace(key, newToken);
                    return newToken;
                }
                else
                {
                    LogWrapper.Write("CSRF refresh ((init found)): False", LogCategories.Security);
                    // Something went worng here!
                    return string.Empty;
                }
            }

            LogWrapper.Write("CSRF refresh: failed", LogCategories.Security);

            return string.Empty;
        }

        /// <summary>
        /// Getter for the current CSRF Token
        /// </summary>
        public string GetCurrentCsrfToken()
        {
            // This relies on holding a single entry at a time. With no entry, the default pair
            // gives null.
            return CsrfList.FirstOrDefault().Value;
        }

        /// <summary>
        /// Remove a CSRF Token
        /// </summary>
        public void RemoveWebCsrfToken(string initCsrfToken)
        {
            LogWrapper.Write("CSRF remove", LogCategories.Security);
            // Removal is by the initial token, not by the current refreshed value.
            CsrfList.Remove(initCsrfToken);
        }

        /// <summary>
        /// removes this token from the list of valid tokens
        /// </summary>
        public void RemoveToken()
        {
            // This removes only the registry entry; bound count and payloads stay. A later
            // FromString with the same string builds a new instance.
            TokenList.RemoveSafe(Secret);
        }

        public override string ToString()
        {
            if (_token == null)
            {
                // The field order must match the *Pos constants, and the count must stay at 16 for
                // IsValid. Once built, the string is cached, so later Overwrite* calls change the
                // property values but not Token, Equals or GetHashCode.
                _token = string.Format(
                    "{0}~{1}~{2}~{3}~{4}~{5}~{6}~{7}~{8}~{9}~{10}~{11}~{12}~{13}~{14}~{15}",
                    _secret.Value, // 0
                    _username, // 1
                    _installId, // 2
                    _locale, // 3
                    _defWorldName, // 4
                    _mandantId, // 5
                    _tokenSource, // 6
                    _userType, // 7
                    _mainLanguage, // 8
                    _username, // 9 - not used 
                    _uiLocale, // 10 - ui Locale
                    _createdDateTime.Value.ToString(CultureInfo.InvariantCulture), // 11
                    MainCurrency, // 12
                    ActiveCurrency, // 13
                    ClientGroupId, // 14
                    TimeZone);
            }
            return _token;
        }

        /// <summary>
        /// overrides the install id on the security token, do not use within web applications
        /// where the correct installid is to be set by the infrastructure
        /// </summary>
        /// <param name="installId">the id of the target installation</param>
        public void OverwriteInstallId(string installId)
        {
            // This changes only the cached field. If ToString has already run, the token string
            // still carries the old install id.
            _installId = installId;
        }

        /// <summary>
        ///  overrides the locale on the security token, do not use within web applications
        /// where the correct installid is to be set by the infrastructure
        /// </summary>
        /// <param name="locale">the new locale</param>
        public void OverwriteLocale(string locale)
        {
            // As with the install id, the cached token string is not rebuilt, so Token keeps the
            // previous locale.
            _locale = locale;
        }

        /// <summary>
        /// Request the customizing main language and write it into the token if not done before
        /// </summary>
        /// <param name="mainLanguage">New Customizing main language</param>
        public void OverwriteMainLanguage(string mainLanguage)
        {
            _mainLanguage = mainLanguage;
        }

        /// <summary>
        /// stores the given token at the current thread in a threadsafe manner by creating a new session
        /// and binding it to the system threads
        /// </summary>
        public SecurityTokenThreadBinding Bind(bool secureBind = false)
        {
            return new SecurityTokenThreadBinding(this, secureBind);
        }

        /// <summary>
        /// server side functionality to execute functional requests on behalf of the user
        /// by carrying out binding requests of all tokens that are recieved during the call
        ///  
        /// otherwise we could not use services again due to the way thread bindings operate,
        /// this operation represents a way more stable way of operating a single request on behalf of the user                
        /// </summary>
        /// <param name="token">the token used for binding</param>
        /// <param name="createToken">standard behaviour to create a new token</param>        
        public static SecurityTokenThreadBinding BindSecure(ref SecurityToken token, Func<SecurityToken, SecurityToken> createToken)
        {
            try
            {
                // The first try binds the given token securely. A SecurityException means it was
                // invalidated.
                return new SecurityTokenThreadBinding(token, true);
            }
            catch (SecurityException) // token has already been bound to other threads and is invalid now
            {
                // create a new token based on a copy of the current one 

                try
                {
                    // The replacement is written back through ref, so the caller continues with
                    // the new token.
                    token = createToken(token);
                    return new SecurityTokenThreadBinding(token, true);
                }
                catch (SecurityException) // sth. went very wrong, just give up on this one
                {
                    // A second refusal returns null rather than throwing, so callers must check
                    // the result.
                    return null;
                }
            }
        }

        /// <summary>
        /// tries to invalidate a session so it can not be bound to threads,
        /// it will not renew itself until the last thread has been released from the session
        /// </summary>
        public bool Invalidate(bool force = false)
        {
            if (!force)
            {
                // Without force, the bound-count check and setting the flag happen under the
                // BoundList write lock, so no release can slip in between. A session that any
                // thread still holds is left valid, and false is returned.
                return BoundList.WriteLock(() =>
                {
                    if (BoundList.TryGetValueOrDefault(Secret, 0) > 0)
                    {
                        return false;
                    }
                    _sessionInvalid = true;
                    // Invalidation drops every payload type, including any stored object managers.
                    Payloads.Clear();
                    return true;
                });
            }

            // Force ignores bound threads: the flag is set and the payloads are cleared even while
            // the session is in use.
            _sessionInvalid = true;
            Payloads.Clear();
            return true;
        }

        /// <summary>
        /// attaches the supplied token to the current thread
        /// </summary>
        /// <param name="secure">indication whether a secured bind should be executed</param>
        internal void AppendToThread(bool secure = false)
        {
            // This increments the bound count, or starts it at 1. The invalid check runs in both
            // branches, so a secure bind on an invalidated session throws before the count
            // changes. A non-secure bind ignores the invalid flag.
            BoundList.ReplaceOrDefault(
                Secret, 
                existing =>
                {
                    if (secure && SessionInvalid)
                    {
                        throw new SecurityException("unable to bind token because it is invalid: " + Secret);
                    }

                    return existing + 1;
                }, 
                () =>
                {
                    if (secure && SessionInvalid)
                    {
                        throw new SecurityException("unable to bind token because it is invalid: " + Secret);
                    }

                    return 1;
                });


            // _threadToken is thread-static, so the binding is visible only on the calling thread.
            // It is set after the count so that a rejected bind leaves the thread untouched.
            _threadToken = this;

            // This creates a fresh culture with user overrides enabled. The cached CultureInfo
            // property uses useUserOverride false, so the two can differ on machines with
            // customised regional settings.
            var currentCulture = new CultureInfo(Locale);
            if (CultureSettings == null)
            {
                throw new ArgumentException("culture settings should never be null");
            }

            // Both the formatting culture and the UI culture come from Locale; UiLocale is not
            // used here.
            CultureSettings.CurrentCulture = currentCulture;
            CultureSettings.CurrentUiCulture = currentCulture;
        }

        /// <summary>
        /// removes the current token from the executing thread and decreases the number of threads operating on this session
        /// </summary>
        internal void RemoveFromThread()
        {
            // The decrement runs under the same write lock that Invalidate takes. The entry is
            // removed when it reaches zero, which makes IsActive false and LastActivity fall back
            // to the stored release time.
            BoundList.WriteLock(() =>
            {
                // With no existing entry, 0 is inserted and then removed at once, so releasing an
                // unbound token leaves no entry behind.
                if (BoundList.ReplaceOrDefault(Secret, existing => existing - 1, () => 0) <= 0)
                {
                    BoundList.RemoveSafe(Secret);
                }
                return false;
            });

            // This records the release time that LastActivity reports once no thread holds the
            // session.
            _lastActivity = DateTime.UtcNow;
            _threadToken = null;
        }

        /// <summary>
        /// Append the used Security Token Guid to the current Thread
        /// </summary>
        public static void AppendSecurityId(Guid? securityId)
        {
            // The security id is thread-static and separate from the bound token. RemoveFromThread
            // does not clear it.
            _securityId = securityId;
        }

        /// <summary>
        /// Returns the current Security ID
        /// </summary>
        public static Guid? GetCurrentSecurityId()
        {
            return _securityId;
        }

        /// <summary>
        /// This function tries to convert the Thread related security information to a SecurityToken. If this was impossible because the thread contains no security information, null is returned.
        /// </summary>
        public static SecurityToken FromThread()
        {
            // client token has much higher priority
            return ClientToken ?? _threadToken;
        }

        /// <summary>
        /// Same as security token but gets the install id out of the thread before trying to find the token
        /// </summary>
        public static string InstallIdFromThread()
        {
            // delegate to standard routine
            return FromThread()?.InstallId;
        }

        /// <summary>
        /// same as security token but gets the token out of the thread before trying to find the token
        /// </summary>
        public static string PlainTokenFromThread()
        {
            // delegate to standard routine
            // ReSharper disable once AssignNullToNotNullAttribute
            return FromThread()?.Token;
        }

        /// <summary>
        /// This function returns the token in string format. This string can be sent using WCF, returned from a DM request, sent via message queue, etc.
        /// </summary>
        public static SecurityToken FromString(string securityToken)
        {
            Guid guid;
            // Only position 0 is read here. A null string throws from Split, and a non-guid first
            // field ends in the ArgumentException below.
            if (Guid.TryParse(securityToken.Split(InformationSeperator)[IdPos], out guid))
            {
                // An already registered secret returns the existing instance, so every caller
                // shares its payloads, CSRF entries and bound count. Otherwise the private
                // constructor validates the string and registers it.
                return TokenList.TryGetValueOrCreate(guid, () => new SecurityToken(securityToken));
            }
            throw new ArgumentException("token has an invalid format: " + securityToken ?? "");
        }

        /// <summary>
        /// determines whether the given object is a valid representation of a security token
        /// </summary>
        /// <param name="o">the object to check</param>
        /// <returns>a value indicating whether the object is a valid representation of a security token</returns>
        public static bool IsValid(object o)
        {
            // An existing instance always counts as valid. Only strings are checked in detail.
            if (o is SecurityToken)
            {
                return true;
            }

            var tokenStr = o as string;

            //  A *valid* token has 16 fields
            var tokenProps = tokenStr?.Split(InformationSeperator);
            // Exactly 16 fields are required, matching positions 0 to 15. A missing or extra '~'
            // fails here.
            if (tokenProps == null || tokenProps.Length != 16)
            {
                return false;
            }

            Guid secret;
            if (!Guid.TryParse(tokenProps[IdPos], out secret))
            {
                return false;
            }

            int mandant;
            if (!int.TryParse(tokenProps[MandantPos], out mandant))
            {
                return false;
            }

            var language = tokenProps[MainLanguagePos];
            if (string.IsNullOrEmpty(language) || language.Length != 2)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// determines whether the supplied object is equal to the current object 
        /// </summary>
        /// <param name="obj">the object to compare with the current object</param>
        /// <returns>true if the supplied object is equal otherwise false</returns>
        public override bool Equals(object obj)
        {
            var other = obj as SecurityToken;

            // The cast to object avoids calling the overloaded == operator, which would recurse
            // into Equals.
            if ((object)other == null)
            {
                return false;
            }

            // Equality is by the full token string, so two instances with different secrets never
            // compare equal.
            return Token == other.Token;
        }

        /// <summary>
        /// generates a hash code for the token object
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            return Token.GetHashCode();
        }

        /// <summary>
        /// compares the supplied security token with another securitytoken
        /// </summary>
        /// <param name="securityToken1">securitytoken 1</param>
        /// <param name="securityToken2">securitytoken 2</param>
        /// <returns>true whether the given objects are equal</returns>
        public static bool operator ==(SecurityToken securityToken1, SecurityToken securityToken2)
        {
            // The casts keep the null checks off the overloaded operator. Two nulls are equal, and
            // null never equals an instance.
            return ((object)securityToken1 != null) ? securityToken1.Equals(securityToken2) : ((object)securityToken2 == null);
        }

        /// <summary>
        /// compares the supplied securitytoken with another securitytoken
        /// </summary>
        /// <param name="securityToken1">securitytoken 1</param>
        /// <param name="securityToken2">securitytoken 2</param>
        /// <returns>true if the given object are not equal</returns>
        public static bool operator !=(SecurityToken securityToken1, SecurityToken securityToken2)
        {
            return (!(securityToken1 == securityToken2));
        }

        /// <summary>
        /// Convert a complete token into its secret guid for storing compare etc.
        /// </summary>
        public static Guid GuidFromToken(string token)
        {
            // A null or empty token gives Guid.Empty, and so does a first field that is not a
            // guid, because TryParse leaves guid empty on failure.
            if (string.IsNullOrEmpty(token))
            {
                return Guid.Empty;
            }

            var guid = Guid.Empty;
// ReSharper disable once SpecifyACultureInStringConversionExplicitly
            var clientToken = token.Split(InformationSeperator);

            if (clientToken.Length != 0)
            {
                Guid.TryParse(clientToken[0], out guid);
            }

            return guid;
        }

        /// <summary>
        /// returns all currently active server side object managers based on the used security tokens
        /// </summary>
        public static List<object> GetServerSideObjectManagers()
        {
            // The scan runs under the registry's write lock. It searches every payload type of
            // every registered token for the "serverSideObjectManager" key.
            return TokenList.WriteLock(() =>
            {
                var objectManagers = new List<object>();
                foreach (var token in TokenList.Values)
                {
                    // there may be more than one instance to be shutdown current use of ServerSideObjectManager, 
                    // throw them all into the list cast to object - overload resolution will be healthier this way !
                    foreach (var tokenPayload in token.Payloads.Values)
                    {
                        object val;
                        if (tokenPayload.TryGetValue("serverSideObjectManager", out val))
                        {
                            objectManagers.Add(val);
                        }
                    }
                }
                return objectManagers;
            });
        }

        /// <summary>
        /// rertrieves the culture settings that are used within this library
        /// this is required so that the patching can be down gracefully on server side code
        /// so that culture based methods use the correct user culture
        /// as maintained by patched threads that are processing user requests
        /// </summary>
        private static ICultureSettings CultureSettings
        {
            get
            {
                // The settings are re-resolved whenever the Unity container instance is replaced.
                // The comparison is by reference, and no lock is taken.
                if (_cultureSettings == null || _cultureSettingsContainer == null || _cultureSettingsContainer != UnityBase.Container)
                {
                    _cultureSettingsContainer = UnityBase.Container;
                    _cultureSettings = _cultureSettingsContainer.Resolve<ICultureSettings>();
                }

                return _cultureSettings;
            }
        }

        /// <summary>
        /// thread safe singleton pattern implementation for the patch helper object
        /// </summary>
        private static volatile ICultureSettings _cultureSettings = null;

        /// <summary>
        /// Thread safe singleton helper for unity container singleton
        /// </summary>
        private static volatile IUnityContainer _cultureSettingsContainer = null;

        /// <summary>
        /// Currently only SQL tokens are used for authentication. Even when the user logs on currently with an Active Directory account, a 
        /// SQL token is used internal. The GUID of the security token can be used for authenticating an operation on behalf of a user in the
        /// same way like using the auto generated change token.
        /// A valid security token is required for using this method.
        /// </summary>
        public static Guid ResolveSecrentFromTokenString(string tokenOrGuid)
        {
// ReSharper disable once SpecifyACultureInStringConversionExplicitly
            var sessionArray = tokenOrGuid.Split(InformationSeperator);
            Guid session;
            // This accepts either a full token or a bare guid. Split returns the whole string as
            // element 0 when it contains no '~'. A null input throws.
            return Guid.TryParse(sessionArray.Length != 0 ? sessionArray[0] : tokenOrGuid, out session) ? session : Guid.Empty;
        }

        /// <summary>
        /// Creates a default token with the supplied parameters
        /// </summary>
        /// <param name="installId">id of the installation where the token is referenced to</param>
        /// <param name="locale">the locale of the user</param>
        /// <param name="mainLanguage">the default working language</param>
        /// <param name="username">username referenced by the token</param>
        /// <param name="mandantId">Id of the mandant referenced by the token</param>
        /// <param name="uiLocale">the ui locale of the user</param>
        /// <param name="mainCurrency">standard currency of the user</param>
        /// <param name="activeCurrency">currently active currency of the user</param>
        /// <param name="timezone">the timezone id of the user</param>
        /// <param name="clientGroupId">the identifiere of the client group</param>
        public static SecurityToken CreateDefaultToken(string installId = "Installation", string locale = "de-DE", string mainLanguage = "de", string username = "Supervisor", int mandantId = 1, string uiLocale = "", LHCurrencies mainCurrency = LHCurrencies.Euro, LHCurrencies activeCurrency = LHCurrencies.Euro, string clientGroupId = "-1", string timezone = "")
        {
            // An empty UI locale takes the locale, because the constructor rejects UI locales
            // shorter than two characters.
            uiLocale = string.IsNullOrEmpty(uiLocale) ? locale : uiLocale;
            // Default tokens always have the fat-client source, the User type and the "DEF" world.
            return new SecurityToken(username, installId, mandantId, locale, "DEF", TokenSource.FatClient, TokenType.User, mainLanguage, uiLocale, mainCurrency, activeCurrency, clientGroupId, timezone);
        }
        #endregion
    }
}

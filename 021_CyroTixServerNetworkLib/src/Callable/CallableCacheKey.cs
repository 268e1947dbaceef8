/*
 * Identifies one cached call result by combining three things: the method identity from
 * CallableCacheMethodKey, the fields of the SecurityToken that the behavior selects, and the
 * argument array. Both constructors copy only the token fields that the behavior needs, and they
 * compute the hash code once, at construction. Because of this, the argument array and its
 * elements must not change while the key is stored in a dictionary. Equality compares the method
 * identity first, then the chosen token fields, then the arguments one by one.
 */
using System;
using CyroTix.Framework.Session;
using CyroTix.Server.Network.Lib.Attributes;

namespace CyroTix.Server.Network.Lib.Callable
{
    [System.Diagnostics.DebuggerDisplay("CallableCacheKey: {MethodName}")]
    public sealed class CallableCacheKey : CallableCacheMethodKey
    {
        /// <summary>
        /// Kept by reference, not copied; the cached hash depends on its contents.
        /// </summary>
        public object[] MethodParameters { get; }

        public string InstallId { get; private set; }
        public string Locale { get; private set; }
        public int Client { get; private set; }
        public string UserId { get; private set; }

        /// <summary>
        /// Computed once by CalcHashCode; an unknown behavior value therefore throws
        /// NotSupportedException already in the constructor.
        /// </summary>
        private readonly int _hashCode;

        public CallableCacheKey(CacheSecurityTokenBehavior behavior, Type targetClass, string methodName, SecurityToken token, object[] parameters) :
            base(behavior, targetClass, methodName)
        {
            MethodParameters = parameters;
            FillParameter(behavior, token);
            _hashCode = CalcHashCode();
        }

        public CallableCacheKey( CallableCacheMethodKey methodCacheKey, SecurityToken token, object[] parameters ) : base( methodCacheKey.SecurityTokenBehavior, methodCacheKey.MethodBase, methodCacheKey.MethodName )
        {
            MethodParameters = parameters;
            FillParameter(methodCacheKey.SecurityTokenBehavior, token);
            _hashCode = CalcHashCode();
        }

        public override string ToString()
        {
            return "CallableCacheKey: " + MethodName;
        }
        public override int GetHashCode()
        {
            return _hashCode;
        }

        /// <summary>
        /// Only the fields that match the behavior are filled; the rest stay null, or 0 for Client.
        /// With Ignore nothing is taken from the token. A null token leaves the strings null and
        /// sets Client to -1 in the mandant case.
        /// </summary>
        private void FillParameter(CacheSecurityTokenBehavior behavior, SecurityToken token )
        {
            switch (behavior)
            {
                case CacheSecurityTokenBehavior.UseInstallId:
                    InstallId = token?.InstallId;
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndLang:
                    InstallId = token?.InstallId;
                    Locale = token?.Locale;
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndMandantId:
                    InstallId = token?.InstallId;
                    Client = token?.MandantId ?? -1;
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndUserId:
                    InstallId = token?.InstallId;
                    UserId = token?.UserId;
                    break;
            }
        }

        /// <summary>
        /// A null token sorts before a non-null one; two null tokens are equal; otherwise the
        /// InstallId values are compared ordinally.
        /// </summary>
        private static int CompareInstallId(SecurityToken token, SecurityToken token2)
        {
            if (token == null && token2 == null)
            {
                return 0;
            }
            if (token == null)
            {
                return -1;
            }
            if (token2 == null)
            {
                return 1;
            }
            return String.Compare(token.InstallId, token2.InstallId, StringComparison.Ordinal);
            
        }
        /// <summary>
        /// Compares UserId with the invariant culture first, and falls back to the ordinal
        /// InstallId comparison only when the user ids are equal.
        /// </summary>
        public static int CompareInstallIdAndUserId(SecurityToken token, SecurityToken token2)
        {
            if (token == null && token2 == null)
            {
                return 0;
            }
            if (token == null)
            {
                return -1;
            }
            if (token2 == null)
            {
                return 1;
            }
            var userId = String.Compare(token.UserId, token2.UserId, StringComparison.InvariantCulture);
            if (userId != 0)
            {
                return userId;
            }
            return CompareInstallId(token, token2);
        }

        public override int CompareTo(object obj)
        {
            // Any object that is not a CallableCacheKey sorts before this key, rather than
            // throwing as the base class does.
            if (!(obj is CallableCacheKey keyObj))
            {
                return -1;
            }
            return this.CompareTo(keyObj);
        }

        public override bool Equals(object obj)
        {
            var keyObj = obj as CallableCacheKey;
            if (keyObj == null)
            {
                return false;
            }
            return CompareTo(keyObj) == 0;
        }

        private int CompareTo(CallableCacheKey keyObj)
        {
            // The base comparison checks behavior, method name and declaring type, so keys for
            // different methods never reach the argument checks.
            var result = base.CompareTo(keyObj);
            if (result != 0)
            {
                return result;
            }
            // Only the token fields filled by FillParameter are compared, so fields the behavior
            // does not use can never make two keys differ.
            switch (SecurityTokenBehavior)
            {
                case CacheSecurityTokenBehavior.UseInstallId:
                    result = String.CompareOrdinal( InstallId, keyObj.InstallId );
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndMandantId:
                    result = String.CompareOrdinal(InstallId, keyObj.InstallId);
                    if (result != 0)
                    {
                        break;
                    }
                    result = Client.CompareTo(keyObj.Client);
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndLang:
                    result = String.CompareOrdinal(InstallId, keyObj.InstallId);
                    if (result != 0)
                    {
                        break;
                    }
                    result = String.Compare(Locale, keyObj.Locale, StringComparison.Ordinal);
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndUserId:
                    result = String.CompareOrdinal(InstallId, keyObj.InstallId);
                    if (result != 0)
                    {
                        break;
                    }
                    result = String.CompareOrdinal(UserId, keyObj.UserId);
                    break;
                case CacheSecurityTokenBehavior.Ignore:
                    break;
                default:
                    throw new NotSupportedException( "unsupported securityToken behavior: " + SecurityTokenBehavior );
            }
            if (result != 0)
            {
                return result;
            }
            // A null argument array sorts before a non-null one, and two null arrays are equal. An
            // empty array is not equal to a null array.
            if (MethodParameters == null && keyObj.MethodParameters != null)
            {
                return -1;
            }
            if (MethodParameters != null && keyObj.MethodParameters == null)
            {
                return 1;
            }
            if (MethodParameters == null || keyObj.MethodParameters == null)
            {
                return 0;
            }
            // Arrays of different lengths are ordered by length before any element is looked at.
            result = MethodParameters.Length.CompareTo(keyObj.MethodParameters.Length);
            if (result != 0)
            {
                return result;
            }
            for (var i = 0; i < MethodParameters.Length; i++)
            {
                var p1 = MethodParameters[i];
                var p2 = keyObj.MethodParameters[i];
                if (p1 == null && p2 == null)
                {
                    continue;
                }
                if (p1 == null)
                {
                   return -1;
                }
                if (p2 == null)
                {
                    return 1;
                }
                // Elements are compared with Equals, so an argument that is itself an array
                // matches only the same array instance. A mismatch returns 1 whichever side is
                // larger, so this step is only meaningful as an equality test, such as a
                // dictionary lookup.
                if (!p1.Equals(p2))
                {
                    return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Combines the hashes with XOR so that equal keys always hash alike. Example: with
        /// UseInstallIdAndUserId and arguments [5, "x"], the result is base ^ hash(InstallId or "")
        /// ^ hash(UserId or "") ^ 5 ^ hash("x"). Swapped arguments, or two equal arguments such as
        /// [7, 7] whose hashes cancel to 0, can collide but still compare unequal.
        /// </summary>
        private int CalcHashCode()
        {
            var result = base.GetHashCode();
            switch (SecurityTokenBehavior)
            {
                case CacheSecurityTokenBehavior.UseInstallId:
                    result ^= (InstallId ?? "").GetHashCode();
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndMandantId:
                    result ^= (InstallId ?? "").GetHashCode();
                    result ^= Client.GetHashCode();
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndLang:
                    result ^= (InstallId ?? "").GetHashCode();
                    result ^= (Locale ?? "").GetHashCode();
                    break;
                case CacheSecurityTokenBehavior.UseInstallIdAndUserId:
                    result ^= (InstallId ?? "").GetHashCode();
                    result ^= (UserId ?? "").GetHashCode();
                    break;
                case CacheSecurityTokenBehavior.Ignore:
                    break;
                default:
                    throw new NotSupportedException( "unsupported securityToken behavior: " + SecurityTokenBehavior );
            }
            // A null array and an empty array both contribute nothing, so they hash alike even
            // though CompareTo tells them apart.
            if (MethodParameters == null || MethodParameters.Length == 0 )
            {
                return result;
            }
            for (var i = 0; i < MethodParameters.Length; i++)
            {
                var p1 = MethodParameters[i];
                // Null elements are skipped, so [null, 3] and [3] hash alike; the length check in
                // CompareTo still separates them.
                if (p1 == null)
                {
                    continue;
                }
                result ^= p1.GetHashCode();
            }
            return result;
        }
    }
}

/*
 * Keeps every logged-in administrator and user session in one static concurrent dictionary keyed
 * by session id, alongside a lock-guarded table of short-lived login tokens. The login methods
 * build a session under its own lock, fill in its access lists and insert it under a unique key.
 * GetSessionObject then hands the session out and slides its expiry, while ClearInactiveSessions
 * drops sessions idle longer than the configured inactivity timeout. MQTT clients get an
 * RS256-signed JWT whose encrypted claim carries the session GUID, and ValidateJwtTokenSession
 * walks that chain back and checks that the session is still registered. Hardware events, device
 * statuses and task reports go only into administrator sessions.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json;
using Jose;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Managers
{
    public class SessionManager
    {
        public SessionManager()
        {
        }

        /// <summary>
        /// Static, so one registry serves the whole process; entries are keyed by
        /// Session.SessionId.
        /// </summary>
        private static ConcurrentDictionary<string, Session> activeSessions = new ConcurrentDictionary<string, Session>();
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SessionManager));
        /// <summary>
        /// 15 * 60 * 1000 = 900000 ms; ClearLoginTokens drops entries whose issue time is older
        /// than now minus this span.
        /// </summary>
        private const int LOGIN_TOKEN_VALIDITY = 15 * 60 * 1000; //15min
        /// <summary>
        /// Maps a key to the issued token text and its issue time; this is a plain Dictionary, so
        /// every method below locks on it before any access.
        /// </summary>
        private static Dictionary<string, Tuple<string, DateTime>> loginTokens = new Dictionary<string, Tuple<string, DateTime>>();
        /// <summary>
        /// Re-evaluated on each enumeration, so callers iterate over the dictionary as it stands at
        /// that moment.
        /// </summary>
        private static IEnumerable<Session> ActiveAdministratorSessions => activeSessions.Values.Where(s => s.SessionType == SessionTypes.Admin);

        public static IEnumerable<Session> ActiveMqttSessions => activeSessions.Values.Where(s => s.IsMqttSession);

        public static IEnumerable<Session> UniqueActiveMqttSessions
        {
            get
            {
                // Keeps one MQTT session per User.ExternalId, the one with the latest LoginTime:
                // two sessions for the same ExternalId that logged in at t and t+5 min yield only
                // the t+5 min one.
                List<Session> uniqueSessions = new List<Session>();
                uniqueSessions.AddRange(activeSessions.Values.Where(s => s.IsMqttSession)
                    .GroupBy(s => s.User.ExternalId).Select(g => g.OrderByDescending(s => s.LoginTime).First()));

                // Wrapped read-only so callers cannot alter the returned list.
                return new ReadOnlyCollection<Session>(uniqueSessions);
            }
        }
        /*---LOGIN---------------------------------------------------------------------------------------------------------*/

        public static Session Login(string username, string password, string clientId, string serverId, string remoteIP = "")
        {
            // A null result from the repository passes through to the overload below and yields
            // null.
            var admin = AdminsRepository.Login(username, password, clientId, serverId, remoteIP);
            return Login(admin);
        }

        public static Session Login(Administrator a)
        {
            // Without an administrator no session is created, and the caller gets null.
            if (a == null) return null;

            Session s = new Session();
            // The lock is held until the session is in the dictionary and returned, so a thread
            // that finds it there and locks its locker (GetSessionObject, ClearInactiveSessions)
            // waits until all fields are set.
            lock (s.locker)
            {
                s.SessionType = SessionTypes.Admin;
                s.LoginTime = DateTime.Now;
                s.LastRequestTime = s.LoginTime;
                s.Admin = a;
                s.ACL = new ACL(a);
                s.ACL.Update(a.Id);
                // An admin session still gets a UserACL, built from an empty User, so code reading
                // userACL does not meet null.
                s.userACL = new UserACL(new User());
                // TryAdd fails only when the id is already taken; the loop calls RegenerateGUID
                // and retries, so an existing session is never overwritten.
                while (!activeSessions.TryAdd(s.SessionId, s))
                    s.RegenerateGUID();

                return s;
            }
        }

        public static Session UserLogin(string username, string password, bool allowUserCardLogin, string clientId, string serverId)
        {
            var u = UsersRepository.Login(username, password, allowUserCardLogin, clientId, serverId);
            return UserLogin(u);
        }

        public static Session UserLogin(User u)
        {
            if (u == null) return null;

            // A user whose IsLoginAllowed is false gets null, the same result as an unknown user.
            if (!u.IsLoginAllowed) return null;

            Session s = new Session();
            lock (s.locker)
            {
                s.SessionType = SessionTypes.User;
                s.LoginTime = DateTime.Now;
                s.LastRequestTime = s.LoginTime;
                s.User = u;
                s.userACL = new UserACL(u);
                s.userACL.Update(u.Id);
                // Mirror of the admin case: a user session carries an ACL built from an empty
                // Administrator.
                s.ACL = new ACL(new Administrator());
                while (!activeSessions.TryAdd(s.SessionId, s))
                    s.RegenerateGUID();
                return s;
            }
        }

        /// <summary>
        /// Unlike UserLogin, a null user throws instead of returning null, while a user barred from
        /// login yields null. mqttCard must be non-null, since its Card value becomes the id inside
        /// the claim.
        /// </summary>
        public static MqttLoginResponse MqttLogin(User user, UserCard mqttCard, RSAHelper usersRsa)
        {
            string encodedToken = string.Empty;
            log.LogMessage(Message.DEBUG, "IN");
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            Session session = UserLogin(user);
            if (session == null)
            {
                log.LogMessage(Message.DEBUG3, "MQTT login not allowed");
                return null;
            }
            session.UsersRsa = usersRsa;
            session.IsMqttSession = true;

            // The JWT expires one inactivity timeout from now, the same span after which an idle
            // session stops counting as active.
            long jwtExpireTimestamp = DateTimeOffset.UtcNow.Add(CodeksConfigManager.ClientSessionInactivityTimeout).ToUnixTimeSeconds();
            BinaryJwtSessionDataClaim sessionDataClaim = new BinaryJwtSessionDataClaim();
            sessionDataClaim.SessionGuid = session.SessionGUID;
            sessionDataClaim.Id = mqttCard.Card;
            byte[] claimBytes = sessionDataClaim.GetBytes();
            // The session GUID and card id travel only as ciphertext made with
            // SessionInfoPrivateKey; ValidateJwtTokenSession decrypts them with the same key.
            byte[] encryptedClaimBytes = CodeksConfigManager.SessionInfoPrivateKey.Encrypt(claimBytes);
            var payload = new Dictionary<string, object>
            {
                { "priv_jsd", encryptedClaimBytes },
                { "iat", DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
                { "exp", jwtExpireTimestamp }
            };
            // Signed with ServerJwkKey under RS256, which is the key and algorithm
            // ValidateJwtTokenSession verifies against.
            encodedToken = JWT.Encode(payload, CodeksConfigManager.ServerJwkKey, JwsAlgorithm.RS256, null, null);
            log.LogMessage(Message.DEBUG3, "Generated jwt token");

            var loginResponse = new MqttLoginResponse() { SessionToken = encodedToken };
            // Each of the four object types checked below is reported as a role only when the
            // user's ACL grants Read on it; an empty UserRoles means none of them do.
            if (session.userACL.HasRight(AdminRight.ObjectTypeEnum.PlaceMqtt, AdminRight.ActionsEnum.Read))
            {
                loginResponse.UserRoles.Add(AdminRight.ObjectTypeEnum.PlaceMqtt);
            }
            if (session.userACL.HasRight(AdminRight.ObjectTypeEnum.CloudAlarmSignalsPage, AdminRight.ActionsEnum.Read))
            {
                loginResponse.UserRoles.Add(AdminRight.ObjectTypeEnum.CloudAlarmSignalsPage);
            }
            if (session.userACL.HasRight(AdminRight.ObjectTypeEnum.CloudOrdersPage, AdminRight.ActionsEnum.Read))
            {
                loginResponse.UserRoles.Add(AdminRight.ObjectTypeEnum.CloudOrdersPage);
            }
            if (session.userACL.HasRight(AdminRight.ObjectTypeEnum.CloudUserManagementPage, AdminRight.ActionsEnum.Read))
            {
                loginResponse.UserRoles.Add(AdminRight.ObjectTypeEnum.CloudUserManagementPage);
            }
            log.LogMessage(Message.DEBUG3, "Successfull MQTT login");
            return loginResponse;
        }

        public static SessionStatus ValidateJwtTokenSession(string token, out Guid sessionGuid, out string mqttClientId)
        {
            // Both outputs start empty and are filled only on success, so every NOK leaves them as
            // Guid.Empty and an empty string.
            sessionGuid = Guid.Empty;
            mqttClientId = string.Empty;
            try
            {
                // Checks the RS256 signature against ServerJwkKey and returns the payload JSON.
                string jsonContent = JWT.Verify(token, CodeksConfigManager.ServerJwkKey, JwsAlgorithm.RS256);
                if (string.IsNullOrEmpty(jsonContent))
                {
                    log.LogMessage(Message.DEBUG3, $"JWT verification failed");
                    return SessionStatus.NOK;
                }
                string jwtB64EncodedClaim = string.Empty;
                JsonDocument jsonDocument = JsonDocument.Parse(jsonContent);
                // The encrypted claim is expected as a Base64 string under priv_jsd; any other
                // JSON kind leaves it empty, and the check below fails.
                if (jsonDocument.RootElement.TryGetProperty("priv_jsd", out JsonElement value) && value.ValueKind == JsonValueKind.String)
                {
                    jwtB64EncodedClaim = value.GetString();
                }
                if (string.IsNullOrEmpty(jwtB64EncodedClaim))
                {
                    log.LogMessage(Message.DEBUG3, $"Can't get encrypted claim from JWT token");
                    return SessionStatus.NOK;
                }
                // Malformed Base64 throws here, and the catch turns that into NOK.
                byte[] encryptedClaim = Convert.FromBase64String(jwtB64EncodedClaim);
                if (encryptedClaim == null || encryptedClaim.Length == 0)
                {
                    log.LogMessage(Message.DEBUG3, $"Can't convert encrypted claim from Base64");
                    return SessionStatus.NOK;
                }
                byte[] claimBytes = CodeksConfigManager.SessionInfoPrivateKey.Decrypt(encryptedClaim);
                BinaryJwtSessionDataClaim claim = new BinaryJwtSessionDataClaim();
                claim.SetFromBytes(claimBytes);
                DateTime claimTimestampUTC = DateTimeOffset.FromUnixTimeSeconds(claim.timestamp).UtcDateTime;
                // The claim's own timestamp must lie within one inactivity timeout: with a
                // 30-minute timeout, a claim stamped 40 minutes ago is rejected.
                if (claimTimestampUTC.Add(CodeksConfigManager.ClientSessionInactivityTimeout) < DateTime.UtcNow)
                {
                    log.LogMessage(Message.DEBUG3, $"Jwt token session expired");
                    return SessionStatus.NOK;
                }
                // This checks only that the session is still registered, not its last request
                // time.
                if (CheckAnySessionStatus(claim.SessionGuid.ToString()) == SessionStatus.OK)
                {
                    sessionGuid = claim.SessionGuid;
                    mqttClientId = claim.Id;
                    return SessionStatus.OK;
                }
                return SessionStatus.NOK;
            }
            catch (Exception ex)
            {
                // Any failure while verifying, parsing, decoding or decrypting ends as NOK instead
                // of propagating.
                log.LogMessage(Message.DEBUG3, $"JWT verification failed", ex);
                return SessionStatus.NOK;
            }
        }
        /*---LOGOUT--------------------------------------------------------------------------------------------------------*/

        public static bool Logout(Session session)
        {
            // Null, or a session that is no longer registered, returns false.
            if (session == null) return false;

            Session s;
            return activeSessions.TryRemove(session.SessionId, out s);
        }
        /*-----------------------------------------------------------------------------------------------------------------*/
        public static SessionStatus CheckAnySessionStatus(string session)
        {
            // The check is by key only, so an idle session that ClearInactiveSessions has not yet
            // removed still reports OK.
            if (activeSessions.ContainsKey(session))
                return SessionStatus.OK;
            return SessionStatus.NOK;
        }
        /*-----------------------------------------------------------------------------------------------------------------*/

        public static Session GetSessionObject(string session)
        {
            if (string.IsNullOrEmpty(session))
            {
                return null;
            }

            Session s;
            // A session idle past the timeout is not returned, but it stays registered until
            // ClearInactiveSessions removes it.
            if (activeSessions.TryGetValue(session, out s))
            {
                // Locking the session makes the activity check and the refresh atomic with respect
                // to ClearInactiveSessions, which checks and removes under the same lock.
                lock (s.locker)
                {
                    if (IsSessionActive(s))
                    {
                        // Each successful lookup restarts the inactivity window.
                        s.LastRequestTime = DateTime.Now;
                        return s;
                    }
                }
            }

            return null;
        }
        /*-----------------------------------------------------------------------------------------------------------------*/

        public static void SetHardwareEvent(HardwareEvent hardwareEvent)
        {
            foreach (var session in ActiveAdministratorSessions)
            {
                // Only administrators whose ACL grants Manage on this place, given as its PlaceId
                // string, receive the event.
                if (session.ACL.HasRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.Manage, hardwareEvent.PlaceId.ToString()))
                {
                    session.AddHardwareEvent(hardwareEvent);
                }
            }
        }

        public static void SetFentevoDeviceStatus(PelmeRia.Manager.FentevoDeviceStatus fentevoDeviceStatus)
        {
            foreach (var session in ActiveAdministratorSessions)
            {
                // The same filter for devices, keyed by the ControllerId string.
                if (session.ACL.HasRight(AdminRight.ObjectTypeEnum.Device, AdminRight.ActionsEnum.Manage, fentevoDeviceStatus.ControllerId.ToString()))
                {
                    session.AddFentevoDeviceStatus(fentevoDeviceStatus);
                }
            }
        }

        public static void SetBackgroundTaskReport(BackgroundTask backgroundTask)
        {
            foreach (var session in ActiveAdministratorSessions)
            {
                // Wszyscy zalogowani administratorzy maja dostep do raportow blokady danych
                session.AddBackgroundTaskReport(backgroundTask);
            }
        }

        public static void UpdateAdminSessionACL(int adminId)
        {
            foreach (var session in ActiveAdministratorSessions)
            {
                // An administrator may hold several sessions, and each one found for this id has
                // its ACL reloaded.
                if (session.Admin.Id == adminId)
                    session.ACL.Update(adminId);
            }
        }
        /*-----------------------------------------------------------------------------------------------------------------*/

        public static void ClearInactiveSessions()
        {
            // Enumerating a ConcurrentDictionary while removing from it does not throw, so entries
            // are removed during the parallel pass.
            Parallel.ForEach(activeSessions, dictionaryElement =>
            {
                string key = dictionaryElement.Key;
                Session s = dictionaryElement.Value;
                // Held so that a concurrent GetSessionObject cannot refresh LastRequestTime
                // between the check and the removal.
                lock (s.locker)
                {
                    if (!IsSessionActive(s))
                    {
                        Session dummy;
                        activeSessions.TryRemove(key, out dummy);
                    }
                }
            });
        }

        public static bool IsSessionActive(Session session)
        {
            // The bound is inclusive: with a 20-minute timeout, a last request exactly 20 minutes
            // ago is still active, while one 21 minutes ago is not.
            return session.LastRequestTime >= DateTime.Now - CodeksConfigManager.ClientSessionInactivityTimeout;
        }

        /// <summary>
        /// Each call issues a fresh token for the client id, replacing any earlier token and
        /// resetting its issue time.
        /// </summary>
        public static string GetLoginToken(string clientId)
        {
            lock (loginTokens)
            {
                if (!loginTokens.ContainsKey(clientId))
                {
                    loginTokens.Add(clientId, new Tuple<string, DateTime>("", DateTime.Now));
                }
                var token = Crypto.GetRandomBytes(32); // 32bytes = 256bit to calculate future server token
                // The 32 random bytes encode to a 44-character Base64 string.
                var tokenStr = Convert.ToBase64String(token);
                loginTokens[clientId] = new Tuple<string, DateTime>(tokenStr, DateTime.Now);
                return tokenStr;
            }
        }

        public static bool ValidLoginToken(string token)
        {
            lock (loginTokens)
            {
                // Looks the value up as a dictionary key.
                return loginTokens.ContainsKey(token);
            }
        }
        public static bool GetServerToken(string clientToken, out string serverToken)
        {
            serverToken = string.Empty;
            // Null is rejected before the lookup because Dictionary keys cannot be null.
            if (clientToken == null)
            {
                return false;
            }
            lock (loginTokens)
            {
                if (loginTokens.ContainsKey(clientToken))
                {
                    serverToken = loginTokens[clientToken].Item1;
                    return true;
                }
                return false;
            }
        }
        // gets server token by recieved client token
        public static string GetServerToken(string token)
        {
            lock (loginTokens)
            {
                // Unlike the overload above, an unknown key throws KeyNotFoundException.
                return loginTokens[token].Item1;
            }
        }

        public static void RemoveToken(string token)
        {
            lock (loginTokens)
            {
                // Removing an unknown key does nothing.
                if (loginTokens.ContainsKey(token))
                {
                    loginTokens.Remove(token);
                }
            }
        }

        public static void ClearLoginTokens()
        {
            lock (loginTokens)
            {
                var lowerLimit = DateTime.Now.AddMilliseconds(-LOGIN_TOKEN_VALIDITY);
                // Keys are collected into a list first, because removing from a Dictionary while
                // enumerating it throws.
                var toDelete = loginTokens.Where(t => t.Value.Item2 < lowerLimit).Select(t => t.Key).ToList();
                foreach (var t in toDelete)
                {
                    loginTokens.Remove(t);
                }
            }
        }
    }
}

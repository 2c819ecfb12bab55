/*
 * Puts the Chromeleon LogonData user-management state behind the SDK's ILogon interface. It
 * reports logon state, keeps adapter lists of roles and users, and logs on or off either through
 * the logon dialog or silently with credentials. It also issues opaque tokens. A token is a
 * protobuf-serialized LogonToken passed through GetEncryptedPayload and Base64-encoded, and
 * CreateToken stores a TokenInfo for it in m_TokenDict, keyed by the token's Guid.
 * PerformAuthenticatedAction decodes the token, finds its entry, checks how long it has been idle
 * and runs the action under the stored user data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using ProtoBuf;
using Dionex.Chromeleon.Common.Core;
using Dionex.Chromeleon.Common.UserManagement.Core;
using Dionex.Chromeleon.Common.UserManagement.Logon;
using Dionex.Chromeleon.UserManager.UserInterface;
using log4net;
using Dionex.Chromeleon.Common.UserManagement.Data;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    internal partial class Logon : Interfaces.UserManagement.ILogon
    {
        #region Inner types

        
        /// <summary>
        /// The unit that is serialized into a token string. The parameterless constructor lets the
        /// protobuf serializer create instances while deserializing.
        /// </summary>
        [ProtoContract]
        public class LogonToken
        {
            protected LogonToken()
            {
            }

            public LogonToken(string userName)
            {
                UserName = userName;
                Id = Guid.NewGuid();
            }

            /// <summary>
            /// The protobuf field numbers 1 and 2 set the wire layout, so changing them stops
            /// tokens issued earlier from decoding.
            /// </summary>
            [ProtoMember(1)]
            public string UserName { get; set; }

            [ProtoMember(2)]
            public Guid Id { get; set; }
        }

        /// <summary>
        /// The server-side state for one issued token: a snapshot of the user data taken when the
        /// token was created, and the time it was last used.
        /// </summary>
        private class TokenInfo
        {
            public LogonUserData UserData { get; set; }

            public DateTimeOffset LastAccess { get; set; }

            public LogonToken Token { get; set; }
        }

        #endregion

        #region Constants

        /// <summary>
        /// Input to GenerateSalt for both encoding and decoding tokens. Both sides must get the
        /// same value, or decoding fails.
        /// </summary>
        private static readonly string s_Salt = "<token-salt-placeholder>";

        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Logon));

        #endregion

        #region Members

        /// <summary>
        /// Both adapter lists are built on their first read and are only rebuilt while they are
        /// null, so later reads return the same list.
        /// </summary>
        private List<Interfaces.UserManagement.IRole> m_RoleAdapter;

        private List<Interfaces.UserManagement.IUserData> m_UsersAdapter;

        /// <summary>
        /// Maps token Guid to TokenInfo. Every read and write of it is done under a lock on the
        /// dictionary itself.
        /// </summary>
        private readonly Dictionary<Guid, TokenInfo> m_TokenDict = new Dictionary<Guid, TokenInfo>();

        #endregion

        #region Public Methods
        
        public bool IsUserModeEnabled
        {
            get
            {
                return LogonData.IsUserModeEnabled;
            }
        }

        public string LoggedOnUserName
        {
            get
            {
                return LogonData.LoggedOnUserName;
            }
        }

        public bool IsLoggedOn
        {
            get
            {
                return LogonData.IsLoggedOn;
            }
        }

        
        public IEnumerable<Interfaces.UserManagement.IRole> AvailableRoles
        {
            get
            {
                if (m_RoleAdapter == null)
                {
                    m_RoleAdapter = new List<Interfaces.UserManagement.IRole>();
                    
                    foreach (var role in LogonData.AllRoles)
                    {
                        m_RoleAdapter.Add(new Role(role));
                    }
                }

                return m_RoleAdapter;
            }
        }

        
        public IEnumerable<Interfaces.UserManagement.IUserData> AvailableUsers
        {
            get
            {
                if (m_UsersAdapter == null)
                {
                    m_UsersAdapter = new List<Interfaces.UserManagement.IUserData>();

                    foreach (var user in LogonData.UserList)
                    {
                        m_UsersAdapter.Add(new UserData(user));
                    }
                }
                return m_UsersAdapter;
            }
        }


        public void DoLogon()
        {
            UserManagementHelper.PerformUserManagementAction(
                () =>
                {
                    s_Logger.Debug("User interface is used to do user logon");
                    Dionex.Chromeleon.UserManager.UserInterface.UserInterface.DoLogonDialog();
                });
        }


        public void DoLogoff(string additionalInformation)
        {
            UserManagementHelper.PerformUserManagementAction(
                () =>
                {
                    s_Logger.Debug("User interface is used to do user logoff");

                    LogonData.DoLogoff(additionalInformation);
                });
        }

        public void DoLogoff()
        {
            DoLogoff(null);
        }

        
        public void DoSilentLogon(string userName, string password, 
            Interfaces.UserManagement.IRole role)
        {
            try
            {
                // When user mode is disabled, the given credentials and role are ignored and an
                // operating-system logon is done instead.
                if(LogonData.IsUserModeEnabled)
                {
                    Dionex.Chromeleon.Common.UserManagement.Data.Role roleToLogon = null;

                    var applicationName = System.Diagnostics.Process.GetCurrentProcess().ProcessName;
                    var applicationVersion =
                        System.Diagnostics.Process.GetCurrentProcess().MainModule.FileVersionInfo.FileVersion;

                    // A null role leaves roleToLogon null for DoLogon. A role whose Id is not in
                    // LogonData fails with LogonFailedRoleNotFound.
                    if (role != null)
                    {
                        roleToLogon = LogonData.FindRole(role.Id);
                        if (roleToLogon == null)
                        {
                            throw new Interfaces.UserManagement.UserManagementException(
                                Properties.Resources.LogonFailedRoleNotFound);
                        }
                    }

                    // The version and the Script application type are set on LogonData before
                    // DoLogon runs.
                    LogonData.ApplicationVersion = applicationVersion;
                    LogonData.ApplicationType = UserManagementApplicationType.Script;

                    LogonData.DoLogon(userName, password, roleToLogon, applicationName, true);
                }
                else
                {
                    LogonData.DoOperatingSystemLogon();
                }
            }
            catch (UserManagementException ex)
            {
                // A UserManagementException keeps its message. Any other exception is reported
                // with the generic LogonFailed resource. Both cases are rethrown as the SDK
                // exception with the original as the inner exception.
                s_Logger.Error("Logon failed");
                throw new Interfaces.UserManagement.UserManagementException(ex.Message, ex);
            }
            catch (Exception ex)
            {
                s_Logger.Error("Logon failed");
                throw new Interfaces.UserManagement.UserManagementException(Properties.Resources.LogonFailed, ex);
            }
        }

        public void DoSilentLogon(string userName, SecureString password, Interfaces.UserManagement.IRole role)
        {
            IntPtr unmanagedString = IntPtr.Zero;

            try
            {
                // A null password is treated as an empty SecureString.
                var securePassword = password ?? new SecureString();
                unmanagedString = Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                DoSilentLogon(userName, Marshal.PtrToStringUni(unmanagedString), role);
            }
            finally
            {
                // Zeroes the unmanaged copy of the password before freeing it.
                Marshal.ZeroFreeGlobalAllocUnicode(unmanagedString);
            }
        }

        
        public string CreateToken(string userName, string password, 
            Interfaces.UserManagement.IRole role)
        {
            string token = string.Empty;

            UserManagementHelper.PerformUserManagementAction(() => 
            {
                // The user's Id comes from the LogonUserToken built from the given credentials.
                var logonToken = new LogonUserToken(userName, password);

                var userData = LogonData.GetFullUserData(logonToken.User.Id);
                // role is dereferenced without a null check, so callers must pass a role the user
                // is a member of.
                if (!userData.IsRoleMember(role.Id))
                {
                    throw new Interfaces.UserManagement.UserManagementException(
                        string.Format(Properties.Resources.NoRoleMember, role.Name));
                }

                var roleToken = LogonData.FindRole(role.Id);

                lock (m_TokenDict)
                {
                    // Each token gets a new Guid, so a user can hold several tokens at once. Each
                    // token keeps its own user-data snapshot, built with the requested role.
                    var authToken = new LogonToken(userName);
                    token = SerializeLogonToken(authToken);
                    var tokenInfo = new TokenInfo
                    {
                        UserData = new LogonUserData(userData, LogonData.AllRoles, LogonData.AllAccessGroups, roleToken),
                        LastAccess = DateTimeOffset.Now,
                        Token = authToken
                    };
                    m_TokenDict[authToken.Id] = tokenInfo;
                }
            });

            return token;
        }

       
        /// <summary>
        /// Example: with TokenExpirationHours = 8 and LastAccess at 09:00, a call at 17:30 has been
        /// idle for 8.5 h, which is more than 8, so it throws TokenExpiredException. A call at
        /// 16:59 passes and moves LastAccess to 16:59. Expired entries stay in m_TokenDict until
        /// DestroyToken removes them.
        /// </summary>
        public void PerformAuthenticatedAction(Action action, string token)
        {
            // A corrupt token string shows up here as TokenNotFoundException.
            var tokenObj = DeserializeLogonToken(token);

            TokenInfo tokenInfo;
            lock(m_TokenDict)
            {
                if(!m_TokenDict.TryGetValue(tokenObj.Id, out tokenInfo))
                {
                    throw new Interfaces.UserManagement.TokenNotFoundException();
                }
            }

            // The expiry check and the LastAccess update run outside the lock.
            if(DateTimeOffset.Now - tokenInfo.LastAccess 
                > TimeSpan.FromHours(Utilities.SdkConfiguration.Instance.TokenExpirationHours))
            {
                throw new Interfaces.UserManagement.TokenExpiredException();
            }

            // The previous thread-local user data is saved and put back in finally. Even if the
            // action throws, the thread returns to its earlier identity.
            var originalUserData = LogonData.ThreadLocalLogonUserData;
            try
            {
                tokenInfo.LastAccess = DateTimeOffset.Now;

                LogonData.ThreadLocalLogonUserData = tokenInfo.UserData;
                action();
            }
            finally
            {
                LogonData.ThreadLocalLogonUserData = originalUserData;
            }
        }


        /// <summary>
        /// Unknown tokens are ignored. Any failure, including a token that cannot be decoded, is
        /// logged and swallowed, not thrown.
        /// </summary>
        public void DestroyToken(string token)
        {
            try
            {
                var tokenObj = DeserializeLogonToken(token);

                lock (m_TokenDict)
                {
                    if (m_TokenDict.ContainsKey(tokenObj.Id))
                    {
                        m_TokenDict.Remove(tokenObj.Id);
                    }
                }
            }
            catch (Exception ex)
            {
                s_Logger.Error("The token could not be destroyed", ex);
            }
        }

        public IEnumerable<Interfaces.UserManagement.IRole> GetRoles(string userName)
        {
            List<Interfaces.UserManagement.IRole> rolesToReturn = new List<Interfaces.UserManagement.IRole>();

            UserManagementHelper.PerformUserManagementAction(() =>
            {
                // An unknown user name gives an empty list.
                var userData = LogonData.FindFullUserData(userName);
                if (userData != null)
                {
                    var userRoles = new HashSet<Guid>(userData.Roles);
                    // The result is taken from the cached AvailableRoles, filtered by the user's
                    // role Guids, so its order follows AvailableRoles.
                    rolesToReturn.AddRange(AvailableRoles.Where(availableRole => userRoles.Contains(availableRole.Id)));
                }
            });

            return rolesToReturn;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// The protobuf bytes go through GetEncryptedPayload with a 32-length salt from
        /// GenerateSalt, and the result is Base64-encoded. DeserializeLogonToken reverses these
        /// steps in the opposite order.
        /// </summary>
        private static string SerializeLogonToken(LogonToken token)
        {
            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, token);

                var rawData = GetEncryptedPayload(stream.ToArray(), GenerateSalt(s_Salt, 32));

                return Convert.ToBase64String(rawData);
            }
        }

        private static LogonToken DeserializeLogonToken(string token)
        {
            try
            {
                var tokenAsRaw = Convert.FromBase64String(token);

                var salt = GenerateSalt(s_Salt, 32);

                var decodedData = GetDecryptedPayload(tokenAsRaw, salt);

                using(var stream = new MemoryStream(decodedData))
                {
                    return Serializer.Deserialize<LogonToken>(stream);
                }
            }
            catch(Exception ex)
            {
                // Bad Base64, a payload that fails in GetDecryptedPayload, and bad protobuf data
                // all become TokenNotFoundException. To callers, a corrupt token looks the same as
                // an unknown one.
                s_Logger.Warn("Token is corrupt", ex);

                throw new Interfaces.UserManagement.TokenNotFoundException(ex);
            }
        }

        #endregion
    }
}

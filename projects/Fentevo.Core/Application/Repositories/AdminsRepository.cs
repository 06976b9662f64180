using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Administrators: the cached collection, their login and their trace. Passwords are stored as
    /// SHA-256 of SystemGUID + username + password, as for users (UsersRepository.Login).
    /// </summary>
    public class AdminsRepository
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        public static List<Administrator> All()
        {
            return FentevoObjectCollection<Administrator>.GetAll();
        }

        /// <summary>The administrator with this id, or null.</summary>
        public static Administrator Get(int id)
        {
            return FentevoObjectCollection<Administrator>.GetIfSet(id);
        }

        public static List<Administrator> GetAdminsWithoutEmail()
        {
            return All().Where(a => string.IsNullOrWhiteSpace(a.Email)).ToList();
        }

        /// <summary>True when this administrator is the last one left.</summary>
        public static bool IsTheOnlyOne(int id)
        {
            var admins = All();
            return admins.Count == 1 && admins[0].Id == id;
        }

        /// <summary>
        /// Stores a new administrator and returns its id. The password comes hashed (the REST
        /// services hash it before they call Add) and is stored as it is.
        /// </summary>
        public static int Add(Administrator admin)
        {
            if (admin.Created == DateTime.MinValue) admin.Created = DateTime.Now;
            return FentevoObjectCollection<Administrator>.Save(admin);
        }

        public static int Update(Administrator admin)
        {
            return FentevoObjectCollection<Administrator>.Save(admin);
        }

        public static void Delete(int id)
        {
            var admin = Get(id);
            if (admin != null) FentevoObjectCollection<Administrator>.Delete(admin);
        }

        /// <summary>
        /// Prepares the password of an edited administrator for saving: an empty or masked value
        /// (ProtectedPassword's asterisks) keeps the stored hash, a new one is hashed.
        /// </summary>
        public static void CheckPassword(ref Administrator admin)
        {
            // from the table, not the cache: the admin being edited may be the cached object itself
            var stored = admin.Id > 0 ? AdministratorMap.Select(admin.Id) : null;
            if (string.IsNullOrEmpty(admin.Password) || admin.Password.Trim('*').Length == 0)
                admin.Password = stored?.Password;
            else if (stored == null || admin.Password != stored.Password)
                admin.Password = HashPassword(admin.Username, admin.Password);
        }

        /// <summary>
        /// The administrator whose username (any case) and password match, else null. With client
        /// and server tokens the password comes encrypted: SHA-256 of clientId + serverId + stored
        /// hash; without them it is the plain password.
        /// </summary>
        public static Administrator Login(string username, string password, string clientId, string serverId, string remoteIP = "")
        {
            if (username == null) return null;

            // the temporary "localadmin" login the service manager enables (EnableLocalAdmin): a
            // super administrator, stored in no table, for the hour its password is valid
            string localAdminPass = CodeksConfigManager.LocalAdminPass;
            if (localAdminPass != null && username.ToUpper() == "LOCALADMIN")
            {
                var localAdmin = new Administrator { Username = "localadmin", Password = HashPassword("localadmin", localAdminPass), SuperHero = true, LastLogin = DateTime.Now };
                if (!string.IsNullOrEmpty(clientId) && !string.IsNullOrEmpty(serverId) ? Hashing.SHA256Hash(clientId + serverId + localAdmin.Password) == password : password == localAdminPass)
                    return localAdmin;
            }

            foreach (var admin in All())
            {
                if (string.IsNullOrEmpty(admin.Username) || admin.Username.ToUpper() != username.ToUpper()) continue;

                if (string.IsNullOrEmpty(password) || string.IsNullOrEmpty(admin.Password))
                {
                    log.LogMessage(Message.WARNING, "Missing password on login from " + remoteIP, "Administrator.Login", null);
                    continue;
                }

                bool matches;
                if (!string.IsNullOrEmpty(clientId) && !string.IsNullOrEmpty(serverId))
                    matches = Hashing.SHA256Hash(clientId + serverId + admin.Password) == password;
                else
                    matches = HashPassword(admin.Username, password) == admin.Password;

                if (matches)
                {
                    admin.LastLogin = DateTime.Now;
                    Update(admin);
                    return admin;
                }
            }

            log.LogMessage(Message.WARNING, "Failed administrator login for " + username + " from " + remoteIP, "Administrator.Login", null);
            return null;
        }

        /// <summary>The trace messages of one administrator in the period, oldest first.</summary>
        public static List<TraceMessage> FindAdminTrace(DateTime from, DateTime to, int adminId)
        {
            return TraceMessageMap.SelectAllWhere("WHERE AdminId = :adminId AND Time >= :dateFrom AND Time <= :dateTo ORDER BY Time",
                new List<DbMapParameter>
                {
                    new DbMapParameter { Name = "adminId", ParamType = DbType.Int32, Value = adminId },
                    new DbMapParameter { Name = "dateFrom", ParamType = DbType.DateTime, Value = from },
                    new DbMapParameter { Name = "dateTo", ParamType = DbType.DateTime, Value = to },
                });
        }

        private static string HashPassword(string username, string password)
        {
            return Hashing.SHA256Hash(CodeksConfigManager.SystemGUID + username + password);
        }
    }
}

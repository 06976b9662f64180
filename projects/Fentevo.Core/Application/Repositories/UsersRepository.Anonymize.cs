/*
 * Removes a user's personal data from the user record, from related tables and from picture files,
 * can do this for every deleted user, and adds and looks up users through
 * FentevoObjectCollection<User>. Anonymize blanks or renames fields on the User and saves it
 * through Update. It then runs one parameterized SQL statement per related table and clears the
 * cached collections that the SQL goes around. Camera image file names are read from
 * HardwareEvents before those columns are blanked, so the files can still be found and deleted.
 * AnonymizeDeletedUsers selects deleted users that are not yet renamed and runs Anonymize for each
 * one inside its own transaction.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Shared;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

#endregion Using directives

namespace Fentevo.Application.Repositories
{
    public partial class UsersRepository
    {
        #region Methods

        /// <summary>
        /// Works in a fixed order: picture file, user fields, then one table at a time. File
        /// deletions are not part of any database transaction, so a file removed before a later
        /// failure stays removed even if the caller rolls back.
        /// </summary>
        public static void Anonymize(User user)
        {
            log.LogMessage(Message.UsersInfo, "Anonymizing Users", "", "Anonymize");


            // A failed delete is logged and swallowed, and Picture is cleared anyway. The user
            // then no longer refers to the file even if it could not be removed.
            if (!string.IsNullOrEmpty(user.Picture))
            {
                try
                {
                    System.IO.File.Delete(JDirectory.SafePathCombine(CodeksConfigManager.UserPicturesDirectory, user.Picture));
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.UsersInfo, "There was a problem deleting user picture", user.Picture, "ClearUser", ex);
                }
                user.Picture = String.Empty;
            }
  
            // For example, Id 42 gives "User_42" for both names. AnonymizeDeletedUsers uses this
            // exact pair to tell which users are already done, so changing the pattern here means
            // changing the filter there too.
            user.Firstname = "User_" + user.Id.ToString();
            user.Lastname = "User_" + user.Id.ToString();

            user.Memo = string.Empty;
            user.Username = String.Empty;
            user.Password = String.Empty;
            user.Email = String.Empty;

            // Persists the blanked fields before the related tables are touched. The meaning of
            // the null and true arguments depends on Update's signature.
            Update(user, null, null, null, null, null, true, null);

            log.LogMessage(Message.UsersInfo, "Anonymizing UserDetails", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // DbParamChar is put in front of each placeholder in the SQL text, and the bare
                // name is passed to AddParameter. The two must match for the value to bind.
                command.CommandText = "DELETE from UserDetails WHERE UserId = " + DBManager.DbParamChar + "UserId";
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }
            // The SQL above goes around FentevoObjectCollection, so the objects it holds are
            // cleared and not served with old values.
            FentevoObjectCollection<UserDetail>.ClearAll();

            // Permits, TaCorrections, LeaveAnnounces and PresenceAnnounces keep their rows. Only
            // the free-text comment, note and recipient columns are set to empty strings for this
            // user.
            log.LogMessage(Message.UsersInfo, "Anonymizing Permits", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = $"UPDATE Permits SET PermitComment = {DBManager.DbParamChar}par_comment, Notes = {DBManager.DbParamChar}Notes, Recipients = {DBManager.DbParamChar}Recipients WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("par_comment", DbType.String, String.Empty);
                command.AddParameter("Notes", DbType.String, String.Empty);
                command.AddParameter("Recipients", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }

            log.LogMessage(Message.UsersInfo, "Anonymizing TaCorrections", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = $"UPDATE TaCorrections SET RequestedComment = {DBManager.DbParamChar}RequestedComment, RequestedRecipients = {DBManager.DbParamChar}RequestedRecipients, ProcessedComment = {DBManager.DbParamChar}ProcessedComment, ProcessedRecipients = {DBManager.DbParamChar}ProcessedRecipients WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("RequestedComment", DbType.String, String.Empty);
                command.AddParameter("RequestedRecipients", DbType.String, String.Empty);
                command.AddParameter("ProcessedComment", DbType.String, String.Empty);
                command.AddParameter("ProcessedRecipients", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }

            log.LogMessage(Message.UsersInfo, "Anonymizing LeaveAnnounces", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = $"UPDATE LeaveAnnounces SET PermitComment = {DBManager.DbParamChar}par_comment, Notes = {DBManager.DbParamChar}Notes, Recipients = {DBManager.DbParamChar}Recipients WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("par_comment", DbType.String, String.Empty);
                command.AddParameter("Notes", DbType.String, String.Empty);
                command.AddParameter("Recipients", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }
            // Same cache reset as for UserDetails, because LeaveAnnounces was just changed by
            // direct SQL.
            FentevoObjectCollection<LeaveAnnounce>.ClearAll();

            log.LogMessage(Message.UsersInfo, "Anonymizing PresenceAnnounces", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = $"UPDATE PresenceAnnounces SET AnnounceComment = {DBManager.DbParamChar}AnnounceComment, Notes = {DBManager.DbParamChar}Notes, Recipients = {DBManager.DbParamChar}Recipients WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("AnnounceComment", DbType.String, String.Empty);
                command.AddParameter("Notes", DbType.String, String.Empty);
                command.AddParameter("Recipients", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }

            // Only visitor rows of type ReplacmentCardUser whose VisitorId is this user's Id are
            // changed. Other visitor types are left as they are.
            log.LogMessage(Message.UsersInfo, "Anonymizing ActiveVisitors", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = 
$@"UPDATE ActiveVisitors
    SET
    Firstname = {DBManager.DbParamChar}Firstname,
    Lastname = {DBManager.DbParamChar}Lastname,
    BirthDate = {DBManager.DbParamChar}BirthDate,
    Address = {DBManager.DbParamChar}Address,
    Document = {DBManager.DbParamChar}Document,
    DocumentNumber = {DBManager.DbParamChar}DocumentNumber,
    City = {DBManager.DbParamChar}City,
    PostCode = {DBManager.DbParamChar}PostCode,
    Country = {DBManager.DbParamChar}Country,
    Company = {DBManager.DbParamChar}Company,
    Comments = {DBManager.DbParamChar}Comments
    WHERE VisitorType = {DBManager.DbParamChar}VisitorType AND VisitorId = {DBManager.DbParamChar}VisitorId";

                // Names become the fixed text "ReplacmentCardUser" and the birth date becomes
                // 2000-01-01, rather than null. Document gets -1 as an Int32.
                command.AddParameter("Firstname", DbType.String, "ReplacmentCardUser");
                command.AddParameter("Lastname", DbType.String, "ReplacmentCardUser");
                command.AddParameter("BirthDate", DBManager.DbDateType, new DateTime(2000, 1, 1));
                command.AddParameter("Address", DbType.String, String.Empty);
                command.AddParameter("Document", DbType.Int32, -1);
                command.AddParameter("DocumentNumber", DbType.String, String.Empty);
                command.AddParameter("City", DbType.String, String.Empty);
                command.AddParameter("PostCode", DbType.String, String.Empty);
                command.AddParameter("Country", DbType.String, String.Empty);
                command.AddParameter("Company", DbType.String, String.Empty);
                command.AddParameter("Comments", DbType.String, String.Empty);
                command.AddParameter("VisitorType", DbType.Int32, (int)ActiveVisitorType.ReplacmentCardUser);
                command.AddParameter("VisitorId", DbType.Int32, user.Id);

                command.ExecuteNonQuery();
            }

            log.LogMessage(Message.UsersInfo, "Anonymizing UserSaldos", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // Only the remark text is blanked. The saldo rows themselves stay, and their
                // cached copies are cleared right after.
                command.CommandText = $"UPDATE UserSaldos SET UserRemarks = {DBManager.DbParamChar}UserRemarks WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("UserRemarks", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }
            FentevoObjectCollection<UserSaldo>.ClearAll();

            log.LogMessage(Message.UsersInfo, "Anonymizing FingerTemplates", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // Fingerprint Template and Validator are blanked as strings, and the rows stay in
                // place.
                command.CommandText = $"UPDATE FingerTemplates SET Template = {DBManager.DbParamChar}Template, Validator = {DBManager.DbParamChar}Validator WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("Template", DbType.String, String.Empty);
                command.AddParameter("Validator", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }
            FentevoObjectCollection<FingerTemplate>.ClearAll();

            // Must run before the HardwareEvents update below, which overwrites CameraImage and
            // CameraImageThumb. Otherwise the file names would be lost and the files could no
            // longer be found.
            List<string> images = new List<string>();
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = $"SELECT CameraImage, CameraImageThumb FROM HardwareEvents WHERE UserId = {DBManager.DbParamChar}UserId AND ( ( CameraImage IS NOT NULL ) OR ( CameraImageThumb IS NOT NULL ) )";
                command.AddParameter("UserId", DbType.Int32, user.Id);

                using (var reader = command.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // Each row adds two entries, either of which may be null. For example, 3
                        // rows give 6 entries. Nulls are kept here and skipped in the loop below.
                        images.Add(reader.IsDBNull(0) ? null : reader.GetString(0));
                        images.Add(reader.IsDBNull(1) ? null : reader.GetString(1));
                    }
                }
            }

            log.LogMessage(Message.UsersInfo, "Deleting images", "Images count = " + (images.Count * 2).ToString(), "Anonymize");
            foreach (var image in images)
            {
                // Null or empty names are skipped, and missing files are skipped by the Exists
                // check. A failed delete is logged, and the loop goes on with the next image.
                if(!string.IsNullOrEmpty(image))
                {
                    if (System.IO.File.Exists(JDirectory.SafePathCombine(CodeksConfigManager.EventPicturesDirectory, image)))
                    {
                        try
                        {
                            System.IO.File.Delete(JDirectory.SafePathCombine(CodeksConfigManager.EventPicturesDirectory, image));
                        }
                        catch (Exception ex)
                        {
                            log.LogMessage(Message.UsersInfo, "There was a problem deleting event camera image", image, "Anonymize", ex);
                        }
                    }
                }
            }

            log.LogMessage(Message.UsersInfo, "Anonymizing HardwareEvents", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // Runs after the files are gone. The image columns are set to empty strings, and
                // the name columns get the same "User_" + Id text as the user record.
                command.CommandText = 
$@"UPDATE HardwareEvents
 SET
 Username = {DBManager.DbParamChar}Username,
 UserLastname = {DBManager.DbParamChar}UserLastname,
 Notes = {DBManager.DbParamChar}Notes,
 CameraImage = {DBManager.DbParamChar}CameraImage,
 CameraImageThumb = {DBManager.DbParamChar}CameraImageThumb,
 GeoLongitude = {DBManager.DbParamChar}GeoLongitude,
 GeoLatitude = {DBManager.DbParamChar}GeoLatitude,
 GeoAltitude = {DBManager.DbParamChar}GeoAltitude,
 IPAddress = {DBManager.DbParamChar}IPAddress
 WHERE UserId = {DBManager.DbParamChar}UserId";

                command.AddParameter("Username", DbType.String, "User_" + user.Id.ToString());
                command.AddParameter("UserLastname", DbType.String, "User_" + user.Id.ToString());
                command.AddParameter("Notes", DbType.String, String.Empty);
                command.AddParameter("CameraImage", DbType.String, String.Empty);
                command.AddParameter("CameraImageThumb", DbType.String, String.Empty);
                // Geo coordinates are passed as Int32 zeros.
                command.AddParameter("GeoLongitude", DbType.Int32, 0);
                command.AddParameter("GeoLatitude", DbType.Int32, 0);
                command.AddParameter("GeoAltitude", DbType.Int32, 0);
                command.AddParameter("IPAddress", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }

            log.LogMessage(Message.UsersInfo, "Anonymizing TraceMessages", "", "Anonymize");
            using (var command = DBManager.dbHelper.CreateCommand())
            {
                // Only the remote address is blanked. The trace messages themselves are kept.
                command.CommandText = $@"UPDATE TraceMessages SET RemoteAddress = {DBManager.DbParamChar}RemoteAddress WHERE UserId = {DBManager.DbParamChar}UserId";
                command.AddParameter("RemoteAddress", DbType.String, String.Empty);
                command.AddParameter("UserId", DbType.Int32, user.Id);
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads every row with Deleted = 1 through UserMap. Each user who still has a real first
        /// or last name gets anonymized, so running this again only handles users not done before.
        /// </summary>
        public static void AnonymizeDeletedUsers()
        {
            var result = UserMap.SelectAllWhere("WHERE Deleted = 1", null);

            // With Id 42, a user named "User_42"/"User_42" is skipped. A user named
            // "Ann"/"User_42" is still processed, because only one of the two names has to differ.
            foreach (var user in result.Where(u => u.Firstname != "User_" + u.Id.ToString() || u.Lastname != "User_" + u.Id.ToString()))
            {
                log.LogMessage(Message.UsersInfo, "Anonymizing user:" + user.Id.ToString(), "");

                // One transaction per user, so a failure for one user rolls back only that user's
                // database changes and the loop goes on with the next. The exception is caught and
                // only a failure line is logged, without its details.
                using (var tran = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        Anonymize(user);
                        tran.Commit();
                    }
                    catch (Exception)
                    {
                        tran.Rollback();
                        log.LogMessage(Message.UsersInfo, "Failed to anonymize user:" + user.Id.ToString(), "");
                    }
                }
            }
        }

        /// <summary>
        /// Any incoming Id is discarded by setting it to 0 before the save. u.Id is read after Save
        /// for the cards, the group and right updates, the log line and the return value.
        /// </summary>
        public static int Add(User u, List<int> accessGroupIds = null, List<int> deletedCardIds = null, List<UserCard> cards = null, List<UserRight> newRights = null)
        {
            u.Id = 0;
            // correctUserData returns the user object that is saved from here on, so its result is
            // assigned back to u.
            u = correctUserData(u);
            u.LastChange = DateTime.Now;
            FentevoObjectCollection<User>.Save(u);

            // Cards are saved only when the list is non-empty. Groups and rights are always passed
            // on, even when their lists are null.
            if (cards != null && cards.Count > 0)
            {
                UserCardsRepository.Save(u.Id, cards);
            }

            // New users get AccessRevision.InitialRevisionDate as their group revision date.
            UpdateGroups(u, accessGroupIds, AccessRevision.InitialRevisionDate);
            UpdateRights(u, newRights);

            // Marks the database as changed for hardware only after the user, cards, groups and
            // rights are all written.
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            log.LogMessage(Message.UsersInfo, "Added user:" + u.Id.ToString() + " " + u.LastAndFirstName, "");

            return u.Id;
        }

        public static List<User> GetAllUsers()
        {
            return FentevoObjectCollection<User>.GetAll();
        }

        /// <summary>
        /// Returns users with the Anonymous card type whose Email is null, empty or only
        /// whitespace.
        /// </summary>
        public static List<User> GetUsersWithoutEmail()
        {
            return GetUsersByCardType(UserCardType.Anonymous).Where(user => string.IsNullOrWhiteSpace(user.Email)).ToList();
        }

        public static User GetUser(int id)
        {
            User usr = FentevoObjectCollection<User>.GetIfSet(id);
            return usr;
        }

        /// <summary>
        /// Ids with no user in the collection are skipped, so the result can be shorter than ids.
        /// Order follows ids, and a repeated id gives a repeated entry.
        /// </summary>
        public static List<User> GetUsers(List<int> ids)
        {
            List<User> users = new List<User>();
            foreach (int id in ids)
            {
                User usr = FentevoObjectCollection<User>.GetIfSet(id);
                if (usr != null)
                    users.Add(usr);
            }
            return users;
        }

        public static List<User> GetHiddenUsers()
        {
            // Selects the users whose "Hide" property equals true. The name is passed as a string,
            // so renaming the property will not be caught at compile time.
            return FentevoObjectCollection<User>.GetByPropertyIfSet("Hide", true);
        }

        public static List<User> GetUsersByCardType(UserCardType cardType)
        {
            // Filters the full cached list in memory by comparing each user's CardType.
            return FentevoObjectCollection<User>.GetAll().FindAll(u => u.CardType == cardType);
        }

        /// <summary>
        /// Same lookup as GetUser. A null result means no user with that id is in the collection.
        /// </summary>
        public static User GetUserIfSet(int id)
        {
            User usr = FentevoObjectCollection<User>.GetIfSet(id);
            return usr;
        }

        #endregion Methods
    }
}

using Fentevo.Application.Repositories.TA;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;

namespace Fentevo.Application.Repositories
{
	public partial class UsersRepository
	{

		private static IMessageLog log = MessageLogFactory.GetMessageLogger();

		#region get recipients

		// get list of users that should receive email notification
		public static List<User> GetRecipients( ObjectTypeEnum right, int departmentId, int excludeUserId = 0, params int[] userIds )
		{
			// get all users from department (with right on reporting) and with porper right
			List<User> users = GetUsersWithDepartmentRight( right, departmentId );
			// add users from department
			if ( !SettingsRepository.GetValue( "ignore_present", true ) )
			{
				// The department head or deputy is added only when the ignore_present setting is
				// false; it defaults to true when unset.
				users.AddRange( GetRecipientsFromDepartment( departmentId ) );
			}

			// add more recipitents with ids
			if ( userIds != null )
				foreach ( int i in userIds )
				{
					// Ids that match no user or a deleted user are skipped without logging.
					User u = GetUser( i );
					if ( u == null ) continue;
					if ( u.Deleted ) continue;
					users.Add( u );
				}

			// filter users with valid email address
			List<User> recipients = new List<User>();
			// Distinct drops users added by more than one source above, as far as User equality
			// allows. Exclusion happens only after this e-mail filter: the excluded user is
			// removed only when two or more valid recipients remain, so a sole recipient is kept
			// even if excluded.
			foreach ( User u in users.Distinct() )
			{
				if ( Validators.IsValidMailAddress( u.Email ) )
				{
					recipients.Add( u );
				}
				else
				{
					// A user without a valid address is logged and skipped, never thrown on.
					log.LogMessage( Message.WARNING, "User " + u + " does not have a valid email address", u.Email, "GetRecipients" );
				}
			}

			// exclude excludeUserId from recipients
			return ( excludeUserId == 0 || recipients.Count <= 1 ) ? recipients : recipients.FindAll( u => u.Id != excludeUserId );
		}

		// get list of users from department (users included as department head/deputy) that should receive notification
		// if the head is present only the head is returned, otherwise if the deputy is present only the deputy is returned
		private static List<User> GetRecipientsFromDepartment( int departmentId )
		{

			// return emtpy array if departmentId is wrong or department does not have head
			List<User> results = new List<User>();
			Department d = DepartmentsRepository.Get( departmentId );
			if ( d == null ) return results;

			// try get email form head
			User head = GetUser( d.DepartmentHeadId );
			if ( head != null && Validators.IsValidMailAddress( head.Email ) )
			{
				// A missing status record counts as not present.
				TAUserStatus headStatus = TAUserStatusRepository.GetForUserIfExists( d.DepartmentHeadId, false );
				// A present head is returned alone and the deputy is not looked at.
				if ( headStatus != null && headStatus.IsPresent ) return new List<User>() { head };
				results.Add( head );
			}

			// try get email from deputy
			User deputy = GetUser( d.DepartmentHeadDeputyId );
			if ( deputy != null && Validators.IsValidMailAddress( deputy.Email ) )
			{
				TAUserStatus deputyStatus = TAUserStatusRepository.GetForUserIfExists( d.DepartmentHeadDeputyId, false );
				// A present deputy is returned alone. If neither is present, both are returned,
				// but only those with a valid address.
				if ( deputyStatus != null && deputyStatus.IsPresent ) return new List<User>() { deputy };
				results.Add( deputy );
			}

			return results;
		}

		#endregion
	}
}

using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Application.Repositories
{
	/// <summary>
	/// instance of this class contains all rights which his user has.
	/// use HasRight to verify rights
	/// rights are loaded on first check, use Update method to reload rights manually
	/// </summary>
	public class UserACL
	{
		/// <summary>
		/// This user's Id is used when HasRight loads the rights lazily.
		/// </summary>
		private User user;

		/// <summary>
		/// in fact that key is objectType + "_" + objectId, and value is list of all action allowed for this object
		/// </summary>
		private Dictionary<string, List<ActionsEnum>> dict = new Dictionary<string, List<ActionsEnum>>();


		/// <summary>
		/// init the ACL object for the given user
		/// </summary>
		/// <param name="u"></param>
		public UserACL( User u )
		{
			user = u;
		}

		private IMessageLog log = MessageLogFactory.GetMessageLogger();
		/// <summary>
		/// force updating
		/// </summary>
		public void Update( int id )
		{
			// Rights are loaded for the given id, which need not be the id of the user passed to
			// the constructor.
			List<UserRight> rights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet( "UserId", id );

			// The cache is replaced wholesale. A user with no rights leaves it empty, so every
			// HasRight call reloads it.
			dict = new Dictionary<string, List<ActionsEnum>>();
			foreach ( UserRight r in rights )
			{
				string key = getKey( r.ObjectType, r.ObjectId );
				if ( !dict.ContainsKey( key ) ) dict[key] = new List<ActionsEnum>();
				dict[key].Add( r.Action );
			}
		}

		/// <summary>
		/// verify if user has right on some action on some ojbect
		/// check is done using cache
		/// </summary>
		/// <param name="type"></param>
		/// <param name="action"></param>
		/// <param name="id"></param>
		public bool HasRight( ObjectTypeEnum type, ActionsEnum action, string id )
		{
			// if acl was not initialised then do it automatically using all user's rights
			if ( dict == null || dict.Count == 0 ) Update( user.Id );

			//Special case for system and report right
			if ( id != "0" )
			{
				// Object id "0" stands for the right on the whole type. Holding it for the action
				// or for ALL grants that action on every id of the type.
				string systemKey = getKey( type, "0" );
				if ( dict.ContainsKey( systemKey ) )
				{
					if ( dict[systemKey].Contains( action ) || dict[systemKey].Contains( ActionsEnum.ALL ) ) return true;
				}
			}

			string key = getKey( type, id );
			if ( !dict.ContainsKey( key ) ) return false;

			// ALL matches any action.
			if ( dict[key].Contains( action ) || dict[key].Contains( ActionsEnum.ALL ) ) return true;

			return false;
		}

		/// <summary>
		/// verify if user has right on some action on system
		/// </summary>
		public bool HasRight( ObjectTypeEnum type, ActionsEnum action )
		{
			return HasRight( type, action, "0" );
		}
		/// <summary>
		/// verify if user has any right on specified object type
		/// </summary>
		public bool HasAnyRight( ObjectTypeEnum type )
		{
			// This goes to the department check and does not use the cached dictionary.
			return UsersRepository.HasRightOnAnyDepartment( user, new ObjectTypeEnum[] { type } );
		}

		/// <summary>
		/// throw Security exception if user has not required right
		/// </summary>
		public void RequireRight( ObjectTypeEnum type, ActionsEnum action, string id )
		{
			if ( !HasRight( type, action, id ) )
			{
				string message = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
				log.LogMessage( Message.SECURITY_ERROR, message, "" );
				// The denial is logged at security level before the throw.
				throw new CodeksACLException(message);
			}
		}

		/// <summary>
		/// filter given list with objects of type T leaving only these on which user has given action right
		/// this method is generic, so you can pass eg. List<Person>, but it will also work with List<Workplace>
		/// </summary>
		/// <param name="type">type of right, for persons management use PERSON</param>
		/// <param name="list">generic list which for each person quesion if user has given right</param>
		public List<T> FilterList<T>( ObjectTypeEnum type, ActionsEnum action, List<T> list )
			where T : FentevoObject
		{
			List<T> filteredList = new List<T>();

			// Order is kept, and each element costs one HasRight check.
			foreach ( T person in list )
			{
				if ( HasRight( type, action, person.Id.ToString() ) ) filteredList.Add( person );
			}

			return filteredList;
		}

		// combine type and object id in one string
		private string getKey( ObjectTypeEnum type, string id )
		{
			// For example, a type whose name is TYPE and id "12" give the key "TYPE_12".
			return type.ToString() + "_" + id;
		}

		/// <summary>
		/// For example, with 5 objects where ids {1,2,4} are allowed and filter {2,3}, the result
		/// is {2}.
		/// </summary>
		public List<int> GetObjectFilterFromRights<T>( ObjectTypeEnum type, ActionsEnum action, List<int> filter = null ) where T : FentevoObject, new()
		{
			List<T> all = FentevoObjectCollection<T>.GetAll();
			List<int> filtered = FilterList( type, action, all ).Select( el => el.Id ).ToList();

			// When every object is allowed, the caller's filter is returned unchanged, and null
			// still means no restriction.
			if ( all.Count == filtered.Count ) return filter;
			// The result is an empty list, not null, when nothing is allowed.
			if ( filter == null ) return filtered;
			return filtered.Where( el => filter.Contains( el ) ).ToList();
		}
	}
}

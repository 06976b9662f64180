/*
 * Stores View records together with their ViewObject children, whose Parent holds the view Id.
 * SaveView replaces the stored children of an existing view with the ones on view.Objects.
 * DeleteViewAndViewObjects removes the children before the view, while DeleteView removes only the
 * view.
 */
using Fentevo.DomainMapper;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
	public class ViewsRepository
	{
		public static List<View> ReadViews()
		{
			return FentevoObjectCollection<View>.GetAll();
		}

		public static View GetView( int viewId )
		{
			return FentevoObjectCollection<View>.GetIfSet( viewId );

		}

		public static View SaveView( View view )
		{
			// For an existing view, every stored object whose Parent matches is deleted first, so
			// view.Objects becomes the full new set. All view objects are loaded and then filtered
			// in memory.
			if ( view.Id != 0 )
			{
				List<ViewObject> viewObjects = FentevoObjectCollection<ViewObject>.GetAll();
				IEnumerable<ViewObject> viewObjectsInSelectedView = viewObjects.Where( x => x.Parent == view.Id );
				foreach ( ViewObject v in viewObjectsInSelectedView )
					FentevoObjectCollection<ViewObject>.Delete( v, true );
			}

			FentevoObjectCollection<View>.Save( view );
			if ( view.Objects != null )
			{
				// Objects are saved as given. Their Parent is not set here, so each keeps the
				// value the caller gave it.
				foreach ( ViewObject v in view.Objects )
					FentevoObjectCollection<ViewObject>.Save( v );
			}
			return view;
		}

		public static void DeleteView( int id )
		{
			// Only the view is removed. Objects that point to it through Parent remain.
			View view = FentevoObjectCollection<View>.Get( id );
			FentevoObjectCollection<View>.Delete( view, true );
		}

		public static void DeleteViewAndViewObjects( int id )
		{
			View view = FentevoObjectCollection<View>.Get( id );
			// A missing view, or one with Id 0, leads to no deletion.
			if ( view != null && view.Id != 0 )
			{
				List<ViewObject> viewObjects = FentevoObjectCollection<ViewObject>.GetAll();
				IEnumerable<ViewObject> viewObjectsInSelectedView = viewObjects.Where( x => x.Parent == view.Id );
				foreach ( ViewObject v in viewObjectsInSelectedView )
					FentevoObjectCollection<ViewObject>.Delete( v, true );
				FentevoObjectCollection<View>.Delete( view, true );
			}
		}
	}
}

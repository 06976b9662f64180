/*
 * Creates, lists, updates and deletes ViewObject records, each placed at X and Y inside the view
 * given by Parent, through FentevoObjectCollection.
 */
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Application.Repositories
{
	public class ViewObjectsRepository
	{
		public static ViewObject AddViewObject( ViewObject.ViewObjectType type, int x, int y, int objectid, int viewId )
		{
			ViewObject viewObject = new ViewObject()
			{
				Type = type,
				X = x,
				Y = y,
				ObjectId = objectid,
				Parent = viewId
			};

			FentevoObjectCollection<ViewObject>.Save( viewObject );

			// The same instance that was passed to Save is returned.
			return viewObject;
		}

		public static List<ViewObject> ReadViewObjects()
		{
			return FentevoObjectCollection<ViewObject>.GetAll();
		}

		public static ViewObject UpdateViewObject( int id, ViewObject.ViewObjectType type, int x, int y, int objectid, int viewId )
		{
			// This uses Get, not GetIfSet, and the result is used without a null check.
			ViewObject viewObject = FentevoObjectCollection<ViewObject>.Get( id );
			viewObject.Type = type;
			viewObject.X = x;
			viewObject.Y = y;
			viewObject.ObjectId = objectid;
			viewObject.Parent = viewId;
			FentevoObjectCollection<ViewObject>.Save( viewObject );
			return viewObject;
		}

		public static void DeleteViewObject( int id )
		{
			// Deletion passes true to Delete, as ViewsRepository also does for view objects.
			ViewObject viewObject = FentevoObjectCollection<ViewObject>.Get( id );
			FentevoObjectCollection<ViewObject>.Delete( viewObject, true );
		}
	}
}

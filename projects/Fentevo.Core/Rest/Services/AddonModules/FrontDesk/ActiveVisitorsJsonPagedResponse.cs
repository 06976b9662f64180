/*
 * Paged list of active visitors for a JSON table view, with the total and filtered counts and the
 * echoed request counter alongside the rows in aaData.
 */
using System;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.FrontDesk
{
    [DataContract]
    public class ActiveVisitorsJsonPagedResponse : ServiceResponseBase
    {
        private ActiveVisitor[] visitors;

        [DataMember]
        public int iTotalRecords { get; set; }

        [DataMember]
        public int iTotalDisplayRecords { get; set; }

        [DataMember]
        public int sEcho { get; set; }

        [DataMember]
        public ActiveVisitor[] aaData
        {
            // Moves unset dates from MinValue to its UTC form before they are serialized. This
            // mutates the stored visitors.
            get
            {
                // A null array skips the loop and is returned as null.
                foreach (ActiveVisitor av in visitors ?? new ActiveVisitor[0])
                {
                    // Equality ignores DateTimeKind, so a value already marked Utc but still at
                    // MinValue matches again on each later read.
                    if (av.BirthDate == DateTime.MinValue)
                        av.BirthDate = DateTime.MinValue.ToUniversalTime();

                    if (av.TimeIn == DateTime.MinValue)
                        av.TimeIn = DateTime.MinValue.ToUniversalTime();

                    if (av.TimeOut == DateTime.MinValue)
                        av.TimeOut = DateTime.MinValue.ToUniversalTime();

                    if (av.LastChange == DateTime.MinValue)
                        av.LastChange = DateTime.MinValue.ToUniversalTime();
                }

                return visitors;
            }
            set { visitors = value; }
        }
    }
}

/*
 * Carries one user's work-schedule summary, with name, department, revision date and access flag.
 * Only members marked DataMember are serialised, and the class holds no logic of its own.
 */
using System;
using System.Runtime.Serialization;
using FentevoLib = Fentevo.FentevoLib;
using Domain = Fentevo.Domain;

namespace Fentevo.Models
{
    [DataContract]
    public class WorkScheduleUserInfo
    {
        [DataMember]
        public int Id { get; set; }

        [DataMember]
        public string Lastname { get; set; }

        [DataMember]
        public string Firstname { get; set; }

        [DataMember]
        public string DepartmentName { get; set; }

        [DataMember]
        public int Transfer { get; set; }

        [DataMember]
        public int Fund { get; set; }

        [DataMember]
        public DateTime RevisionDate { get; set; }

        [DataMember]
        public bool HasAccess { get; set; }
    }
}

/*
 * Holds one exam committee for a batch and term: a chairman plus lists of internal and external
 * members, filled by DBClient.LoadExamCommittee or changed one member at a time. SetMember writes
 * the member's role and rank through DBClient first. It changes the in-memory state only when the
 * returned reference ID is positive and differs from the member's RefID. Batch must be set before
 * SetMember, because its BatchID is read.
 */
using System.Collections.Generic;

using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures {
    public class ExamCommittee {

        public Batch Batch { get; set; }
        public int Term { get; set; }

        public bool IsLoaded = false;

        public ExamCommitteeMember Chairman { get; set; }
        public List<ExamCommitteeMember> InternalMembers = new List<ExamCommitteeMember>();
        public List<ExamCommitteeMember> ExternalMembers = new List<ExamCommitteeMember>();

        public ExamCommittee() { }
        /// <summary>
        /// Passing load as true queries the database right away; otherwise LoadCommitteeInfo can be
        /// called later.
        /// </summary>
        public ExamCommittee(Batch batch, int term, bool load = false) {
            Batch = batch;
            Term = term;

            if (load) {
                LoadCommitteeInfo();
            }
        }

        public void LoadCommitteeInfo() {
            DBClient.LoadExamCommittee(this);
        }
		
		public void SetMember(ExamCommitteeMember member, ExamCommitteeMemberRoles role, int rank = 0) {
            int newRefID = DBClient.SetExamCommitteeMember(Batch.BatchID, Term, member.TeacherID, member.IsExternal, role.ToString(), rank);

            // If the ID is zero or negative, or matches the current RefID (for example, 7 again),
            // the member's Rank and the lists stay as they were.
            if (newRefID > 0 && newRefID != member.RefID) {
                member.RefID = newRefID;
                member.Rank = rank;

                // A new chairman replaces the old one outright, and any other role changes nothing
                // here.
                switch (role) {
                    case ExamCommitteeMemberRoles.Chairman:
                        Chairman = member;
                        break;
                    case ExamCommitteeMemberRoles.Member:
                        if (member.IsExternal) {
                            // An entry that IsSame finds for this member is replaced, so the
                            // list holds the new RefID and Rank once.
                            ExternalMembers.RemoveAll(delegate(ExamCommitteeMember m) {
                                return m.IsSame(member);
                            });
                            ExternalMembers.Add(member);
                            // The list is re-sorted by ascending Rank after each insert, but
                            // List.Sort is unstable, so entries with equal ranks have no fixed
                            // order.
                            ExternalMembers.Sort(delegate(ExamCommitteeMember m1, ExamCommitteeMember m2) {
                                return m1.Rank.CompareTo(m2.Rank);
                            });
                        } else {
                            InternalMembers.RemoveAll(delegate(ExamCommitteeMember m) {
                                return m.IsSame(member);
                            });
                            InternalMembers.Add(member);
                            InternalMembers.Sort(delegate(ExamCommitteeMember m1, ExamCommitteeMember m2) {
                                return m1.Rank.CompareTo(m2.Rank);
                            });
                        }
                        break;
                }
            }
        }
    }
}

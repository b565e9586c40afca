/*
 * Holds a thesis or project record and the students who contributed to it, each with a flag for
 * whether the work counts toward their degree. The id constructor fills the record through
 * DBClient, but contributors are loaded only by a separate LoadContributors call, so the
 * contributor-based members see an empty list until then. Derived properties split the keyword
 * text, write the contributors as XML text, and estimate a date from the first contributor's batch
 * and the term number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MIBENIX.DB_Manager;

namespace MIBENIX.Data_Structures
{
    public class ThesisProjectContributor
    {
        public int ThesisProjectID { get; set; }
        public Student Student { get; set; }
        public bool IsForAwardOfDegree { get; set; }
    }

    public class ThesisProject
    {
        public int ID { get; set; }
        public ThesisProjectTypes Type { get; set; }
        public string Title { get; set; }
        public string Abstract { get; set; }
        public Teacher Supervisor { get; set; }
        public int Term { get; set; }
        public string Remarks { get; set; }
        public string Keywords { get; set; }
        /// <summary>
        /// Starts empty, and LoadContributors replaces it rather than adding to it.
        /// </summary>
        public List<ThesisProjectContributor> Contributors = new List<ThesisProjectContributor>();

        public bool HasSupervisor
        {
            get
            {
                // False when there is no supervisor or the supervisor object reports itself as not
                // valid.
                return (this.Supervisor != null && this.Supervisor.IsValid);
            }
        }
        public List<string> KeywordsAsList
        {
            get
            {
                List<string> kws = new List<string>();
                if (!string.IsNullOrEmpty(this.Keywords))
                {
                    // Splits on commas and trims each piece, keeping empty pieces: "a, ,b" yields
                    // "a", "" and "b". Null or empty Keywords gives an empty list.
                    kws = this.Keywords.Split(new char[] { ',' }).ToList<string>();
                    for (int i = 0; i < kws.Count; i++)
                        kws[i] = kws[i].Trim();
                }
                return kws;
            }
        }
        public string ContributorsAsXML
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<contributors>");
                this.Contributors.ForEach(delegate(ThesisProjectContributor c)
                {
                    // Each contributor becomes one element carrying the student's DB_Index and the
                    // flag as "True" or "False"; with no contributors, only the opening and
                    // closing tags are written.
                    sb.AppendLine("<contributor id = \"" + c.Student.DB_Index
                        + "\" faod = \"" + c.IsForAwardOfDegree.ToString() + "\"/>");
                });
                sb.AppendLine("</contributors>");
                return sb.ToString();
            }
        }

        public DateTime ProbablePeriod
        {
            get 
            {
                // Returns DateTime.MinValue when there are no contributors, Term is not positive,
                // or the first contributor has no batch; only the first contributor's batch is
                // used.
                if (this.Contributors.Count > 0 && this.Term > 0)
                {
                    Batch b = this.Contributors[0].Student.Batch;
                    if (b != null)
                    {
                        int start_year = b.SessionStart;
                        // Integer division gives months per term: with two terms a year and Term
                        // 3, 6 × 3 = 18 months, so the result is 1 July of the year after
                        // SessionStart.
                        int months_after_start_year = (12/b.TermsPerYear)*this.Term;

                        DateTime probable_period = new DateTime(start_year, 1, 1);
                        probable_period = probable_period.AddMonths(months_after_start_year);
                        return probable_period;
                    }
                }
                return DateTime.MinValue;
            }
        }

        public ThesisProject()
        {
            this.ID = -1;
            this.Type = ThesisProjectTypes.Missing;
            this.Title = string.Empty;
            this.Abstract = string.Empty;
            this.Supervisor = null;
            this.Remarks = string.Empty;
            this.Keywords = string.Empty;
        }
        /// <summary>
        /// Hands the object to DBClient.LoadThesisProjectInfo with only ID set; unlike the
        /// parameterless constructor it sets no defaults, and Contributors stays empty until
        /// LoadContributors.
        /// </summary>
        public ThesisProject(int id)
        {
            this.ID = id;
            DBClient.LoadThesisProjectInfo(this);
        }

        public void LoadContributors()
        {
            // Skips unsaved projects, whose ID is -1 from the parameterless constructor, and then
            // keeps the current list.
            if (this.ID > 0)
                this.Contributors = DBClient.LoadThesisProjectContributors(this.ID);
        }

        /// <summary>
        /// These three checks return false on an empty list, and each reads the contributor's
        /// Student.Batch, so contributors need loaded students and batches.
        /// </summary>
        public bool HasContributorFromCurrentBatch()
        {
            if (this.Contributors.Count > 0)
            {
                ThesisProjectContributor c = this.Contributors.Find(delegate(ThesisProjectContributor i)
                {
                    return i.Student.Batch.IsCurrent;
                });
                return (c != null);
            }
            return false;
        }
        public bool HasContributorFromDegree(string degree_name)
        {
            if (this.Contributors.Count > 0)
            {
                ThesisProjectContributor c = this.Contributors.Find(delegate(ThesisProjectContributor i)
                {
                    // Degree names and sessions are compared with exact, case-sensitive string
                    // equality.
                    return (i.Student.Batch.Degree.DegreeName == degree_name);
                });
                return (c != null);
            }
            return false;
        }
        public bool HasContributorFromSession(string session)
        {
            if (this.Contributors.Count > 0)
            {
                ThesisProjectContributor c = this.Contributors.Find(delegate(ThesisProjectContributor i)
                {
                    return (i.Student.Batch.Session == session);
                });
                return (c != null);
            }
            return false;
        }
    }
}

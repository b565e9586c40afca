/*
 * Holds a named grading scale as a list of grades, each mapping an inclusive whole-number mark
 * range to a grade point and letter, and translates between marks, points and letters. A scale is
 * built with AddGrade, or loaded through DBClient when a name is given, then checked with
 * CheckSchema and saved, exported as a table or XML, or used for lookups. CheckSchema sorts Grades
 * ascending and ToDataTable sorts them descending, so the list order depends on which ran last.
 * The lookups rely on ranges not overlapping rather than on order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using MIBENIX.Application_Classes;

namespace MIBENIX.Data_Structures
{
    public class GradeScaleSchema
    {
        public string SchemaName { get; set; }        

        public List<Grade> Grades = new List<Grade>();

        /// <summary>
        /// Enumerable.Max throws InvalidOperationException when Grades is empty, and so does Min in
        /// LowestGradePoint.
        /// </summary>
        public double HighestGradePoint
        {
            get
            {
                return Grades.Max(g => g.GradePoint);
            }
        }
        public double LowestGradePoint
        {
            get
            {
                return Grades.Min(g => g.GradePoint);
            }
        }
        /// <summary>
        /// The first grade with point 0.0 counts as the failing grade; a scale without one still
        /// reports "F".
        /// </summary>
        public string FailGrade
        {
            get
            {
                Grade g = Grades.Find(grd => grd.GradePoint == 0.0);
                if (g != null) return g.GradeLetter;
                return "F";
            }
        }        
        public GradeScaleSchema() 
        {
           
        }
        /// <summary>
        /// The database is read only for a non-empty name, so a null or empty name leaves an empty
        /// scale.
        /// </summary>
        public GradeScaleSchema(string schema_name)
        {
            SchemaName = schema_name;
            if (!string.IsNullOrEmpty(schema_name))
            {
                LoadSchema();
            }
        }
        public void LoadSchema()
        {
            if (!string.IsNullOrEmpty(SchemaName))
            {
                DB_Manager.DBClient.LoadGradingSchema(this);
            }
        }
        /// <summary>
        /// Returns "No error" or the first problem found, checking bounds, then adjacency, then
        /// pairwise overlap and duplicates, then the fail grade. Example: F 0–59 (0.0), B 60–79
        /// (3.0), A 80–100 (4.0) sorts to F, B, A. It starts at 0 and ends at 100, and each end
        /// equals the next start minus one (59 = 60 − 1, 79 = 80 − 1), so it passes.
        /// </summary>
        public string CheckSchema()
        {
            string res = "No error";
            try
            {
                if (Grades.Count > 0)
                {
                    // Sorting by RangeStart reorders the shared Grades list in place, and later
                    // callers see that order.
                    Grades.Sort((a, b) => { return a.RangeStart == b.RangeStart ? 0 : a.RangeStart > b.RangeStart ? 1 : -1; });
                }
                // On an empty list Grades[0] throws, and the catch turns that into "Invalid
                // grading scheme".
                if (Grades[0].RangeStart != 0 || Grades[Grades.Count - 1].RangeEnd != 100)
                {
                    res = "The grades must range from 0 to 100";
                    return res; 
                }

                // Ranges must step by whole numbers: a range ending at 59 must be followed by one
                // starting at 60, so 59 followed by 61 is rejected.
                for (int i = 0; i < Grades.Count - 1; i++)
                {
                    if (Grades[i].RangeEnd != (Grades[i + 1].RangeStart-1))
                    {
                        res = "Incomplete Schema. The grade ranges must be adjacent.";
                        return res;
                    }
                }
                
                for (int i = 0; i < Grades.Count; i++)
                {
                    for (int j = i + 1; j < Grades.Count; j++)
                    {
                        if ((Grades[j].RangeStart >= Grades[i].RangeStart && Grades[j].RangeStart <= Grades[i].RangeEnd) ||
                            (Grades[j].RangeEnd >= Grades[i].RangeStart && Grades[j].RangeEnd <= Grades[i].RangeEnd))
                        {
                            res = "Ranges overlap";
                            return res;
                        }
                        if(Grades[i].GradePoint == Grades[j].GradePoint)
                        {
                            res = "Duplicate grade point";
                            return res;
                        }
                        if(Grades[i].GradeLetter == Grades[j].GradeLetter)
                        {
                            res = "Duplicate grade letter";
                            return res;
                        }
                    }
                }
                // This check does not return early, but because it comes last its message is the
                // final result.
                if (!Grades.Exists(grd => grd.GradePoint == 0.0)) res = "There must be a fail grade (grade point 0.0)";
            }
            catch
            {
                res = "Invalid grading scheme";
            }
            return res;
        }
        public void AddGrade(int range_start, int range_end, double grade_point, string grade_letter)
        {
            Grade g = new Grade();
            g.RangeStart = range_start;
            g.RangeEnd = range_end;
            g.GradePoint = grade_point;
            g.GradeLetter = grade_letter;
            Grades.Add(g);
        }
        /// <summary>
        /// With round set, marks first go through RoundingService.RoundMarks with zero digits. The
        /// first grade whose inclusive range contains the marks gives the letter, and an empty
        /// string means no range matched. Without rounding, 59.5 against ranges 0–59 and 60–79
        /// falls in neither and returns an empty string.
        /// </summary>
        public string GetGradeLetter(double marks, bool round = true)
        {
            string grade_letter = string.Empty;
            if (round) marks = RoundingService.RoundMarks(marks, 0);
            foreach (Grade g in Grades)
            {
                if (marks >= g.RangeStart && marks <= g.RangeEnd)
                {
                    grade_letter = g.GradeLetter;
                    break;
                }
            }
            return grade_letter;
        }
        /// <summary>
        /// Uses exact double equality, so the point must equal a stored value exactly; no match
        /// returns an empty string.
        /// </summary>
        public string GetGradeLetterFromGradePoint(double point)
        {
            string grade_letter = string.Empty;
            Grade g = Grades.Find(gp => gp.GradePoint == point);
            if (g != null) grade_letter = g.GradeLetter;
            return grade_letter;
        }
        /// <summary>
        /// Works like GetGradeLetter, but a mark that matches no range returns 0, which looks the
        /// same as a failing grade's point.
        /// </summary>
        public double GetGradePoint(double marks, bool round = true)
        {
            double grade_point = 0;
            if (round) marks = RoundingService.RoundMarks(marks,0);
            foreach (Grade g in Grades)
            {
                if (marks >= g.RangeStart && marks <= g.RangeEnd)
                {
                    grade_point = g.GradePoint;
                    break;
                }
            }
            return grade_point;
        }
        /// <summary>
        /// "I" in either case returns 0 before any lookup. Other letters match case-sensitively,
        /// and an unknown letter also returns 0. grade_letter must not be null, since ToUpper is
        /// called on it.
        /// </summary>
        public double GetGradePointFromGradeLetter(string grade_letter)
        {
            double grade_point = 0;
            if (grade_letter.ToUpper() == "I") return 0; // incomplete grade
            Grade g = Grades.Find(gp => gp.GradeLetter == grade_letter);
            if (g != null) grade_point = g.GradePoint;            
            return grade_point;
        }
        /// <summary>
        /// Uses the marks as given, with no rounding; if nothing matches, gp stays 0 and gl stays
        /// empty.
        /// </summary>
        public void GetGradePointAndLetter(double marks, out double gp, out string gl)
        {
            gp = 0;
            gl = "";
            foreach (Grade g in Grades)
            {
                if (marks >= g.RangeStart && marks <= g.RangeEnd)
                {
                    gp = g.GradePoint;
                    gl = g.GradeLetter;
                    break;
                }
            }
        }
        public void GetGradePointAndLetter(double marks, bool round, out double gp, out string gl)
        {
            if (round) marks = RoundingService.RoundMarks(marks, 0);
            GetGradePointAndLetter(marks, out gp, out gl);
        }
        public bool Add()
        {
            return DB_Manager.DBClient.AddGradeScaleSchema(this);
        }        
        /// <summary>
        /// Rows run from the highest range to the lowest, and the sort is applied to Grades itself.
        /// </summary>
        public DataTable ToDataTable()
        {
            // sort the grades from highest to lowest
            Grades.Sort((a, b) => { return b.RangeStart.CompareTo(a.RangeStart); });

            DataTable rtv = null;
            using (DataTable gss = new DataTable())
            {
                gss.Columns.Add("range");
                gss.Columns.Add("grade_points");
                gss.Columns.Add("grade_letter");
                for (int i = 0; i < Grades.Count; i++)
                {
                    gss.Rows.Add();
                    // Range labels: a range ending at 100 prints as "80% or Above". One starting
                    // at 0 prints as "<60%" for 0–59, using RangeEnd plus one. Any other prints as
                    // "60% - 79%".
                    if (Grades[i].RangeEnd == 100)
                    {
                        gss.Rows[i]["range"] = Grades[i].RangeStart + "% or Above";
                    }
                    else
                    {
                        if(Grades[i].RangeStart == 0)
                        {
                            gss.Rows[i]["range"] = "<" + (Grades[i].RangeEnd+1)  + "%";
                        }
                        else
                        {
                            gss.Rows[i]["range"] = Grades[i].RangeStart + "% - " + Grades[i].RangeEnd + "%";
                        }
                    }
                    // Grade points are stored as the text from RoundingService.FormatGPAsString,
                    // not as the raw double.
                    gss.Rows[i]["grade_points"] = RoundingService.FormatGPAsString(Grades[i].GradePoint);
                    gss.Rows[i]["grade_letter"] = Grades[i].GradeLetter;
                }
                rtv = gss;
            }
            return rtv;
        }
        /// <summary>
        /// SchemaName and grade letters pass through MakeXmlSafe, while the numbers are joined
        /// directly, so GradePoint uses the current culture's default double format.
        /// </summary>
        public string ToXML()
        {
            string xml = string.Empty;
            xml += "<grade_scale_schema title = \"" + SchemaName.MakeXmlSafe() + "\">\r\n";
            xml += "<grades>\r\n";
            for (int i = 0; i < Grades.Count; i++)
            {
                xml += "<grade" + " from = \"" + Grades[i].RangeStart + "\"" + " to = \"" + Grades[i].RangeEnd + 
                    "\"" + " grade_point = \"" + Grades[i].GradePoint + "\"" + 
                    " grade_letter = \"" + Grades[i].GradeLetter.MakeXmlSafe() + "\"/>\r\n";
            }
            xml += "</grades>\r\n";
            xml += "</grade_scale_schema>";
            return xml;
        }
        public void Reset()
        {
            SchemaName = string.Empty;
            Grades.Clear();
        }
        /// <summary>
        /// The target's list gets new entries but holds the same Grade objects, so changing a Grade
        /// through either schema changes both.
        /// </summary>
        public void CopyTo(GradeScaleSchema GSS)
        {
            GSS.SchemaName = SchemaName;
            GSS.Grades.Clear();
            GSS.Grades.AddRange(Grades);
        }
        /// <summary>
        /// Returns true only when both letters exist in this scale, matched case-sensitively.
        /// comparison_result is then positive if gl1 has the higher grade point, negative if lower
        /// and 0 if equal; when false it stays 0.
        /// </summary>
        public bool CompareGrades(string gl1, string gl2, out int comparison_result)
        {
            bool result = false;
            comparison_result = 0;
            Grade grd1 = Grades.Find(grd => grd.GradeLetter == gl1);
            Grade grd2 = Grades.Find(grd => grd.GradeLetter == gl2);
            if (grd1 != null && grd2 != null)
            {
                comparison_result = grd1.GradePoint.CompareTo(grd2.GradePoint);
                result = true;
            }
            return result;
        }
    }
}

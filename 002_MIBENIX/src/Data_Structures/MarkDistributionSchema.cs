/*
 * Describes how a course's marks are split into attendance, best-of groups and loose mark
 * elements, and turns that layout to and from an XML string. A static constructor builds the
 * built-in templates once and then asks the database client to load custom ones. The
 * custom-template methods pass a title plus ToXML output to that client. Load adds what it parses
 * to the lists the constructors create, so a schema loaded twice holds duplicates unless Reset
 * runs between. TotalMarks and IsEmpty are recomputed from the current lists on every read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;

using LORVOTIA.Extensions;
using MIBENIX.Application_Classes;

namespace MIBENIX.Data_Structures
{
    public class MarkDistributionSchema
    {
        /// <summary>
        /// Built-in schemas, filled once by the static constructor in a fixed order that ends with
        /// the Empty template.
        /// </summary>
        public static List<MarkDistributionSchema> Templates;
        /// <summary>
        /// Created empty by the static constructor, before LoadCustomTemplates is called.
        /// </summary>
        public static List<MarkDistributionSchema> CustomTemplates;

        /// <summary>
        /// Runs once, before the type is first used, so Templates is filled before any caller reads
        /// it.
        /// </summary>
        static MarkDistributionSchema()
        {
            Templates = new List<MarkDistributionSchema>();
            CustomTemplates = new List<MarkDistributionSchema>();

            // Every built-in template except Empty totals 100 through TotalMarks, e.g. 30 + 70
            // here.
            MarkDistributionSchema theory_schema_1 = new MarkDistributionSchema();
            theory_schema_1.Title = "Theory course schema 1";
            theory_schema_1.MarkElements.Add(new MarkElement(MarkElementTypes.Other, "CA", 30, 30));
            theory_schema_1.MarkElements.Add(new MarkElement(MarkElementTypes.FinalExam, "Final exam", 70, 70));
            Templates.Add(theory_schema_1);

            MarkDistributionSchema theory_schema_2 = new MarkDistributionSchema();
            theory_schema_2.Title = "Theory course schema 2";
            // Attendance counts here with 5 marks, so the total is 5 + 25 + 70 = 100.
            theory_schema_2.Attendance.Include = true;
            theory_schema_2.Attendance.Marks = 5;
            theory_schema_2.Attendance.ConvertTo = 5;
            theory_schema_2.MarkElements.Add(new MarkElement(MarkElementTypes.Other, "Classtests and assignments", 25, 25));
            theory_schema_2.MarkElements.Add(new MarkElement(MarkElementTypes.FinalExam, "Final exam", 70, 70));
            Templates.Add(theory_schema_2);

            MarkDistributionSchema lab_schema_1 = new MarkDistributionSchema();
            lab_schema_1.Title = "Lab course schema 1";
            lab_schema_1.MarkElements.Add(new MarkElement(MarkElementTypes.Other, "Continuous Assessment", 30, 30));
            lab_schema_1.MarkElements.Add(new MarkElement(MarkElementTypes.Lab, "Internal evaluation", 50, 50));
            lab_schema_1.MarkElements.Add(new MarkElement(MarkElementTypes.Viva, "Viva voce", 20, 20));
            Templates.Add(lab_schema_1);

            MarkDistributionSchema lab_schema_2 = new MarkDistributionSchema();
            lab_schema_2.Title = "Lab course schema 2";
            lab_schema_2.MarkElements.Add(new MarkElement(MarkElementTypes.Lab, "Lab", 100, 100));
            Templates.Add(lab_schema_2);

            MarkDistributionSchema thesis_schema = new MarkDistributionSchema();
            thesis_schema.Title = "Thesis schema";
            thesis_schema.MarkElements.Add(new MarkElement(MarkElementTypes.FinalExam, "Evaluation", 60, 60));
            thesis_schema.MarkElements.Add(new MarkElement(MarkElementTypes.Viva, "Viva voce", 20, 20));
            thesis_schema.MarkElements.Add(new MarkElement(MarkElementTypes.Presentation, "Presentation", 20, 20));
            Templates.Add(thesis_schema);
            
            MarkDistributionSchema viva_voce = new MarkDistributionSchema();
            viva_voce.Title = "Viva Voce";
            viva_voce.MarkElements.Add(new MarkElement(MarkElementTypes.Viva, "Viva voce", 100, 100));
            Templates.Add(viva_voce);

            // Has no parts, so IsEmpty is true and TotalMarks is 0.
            MarkDistributionSchema empty = new MarkDistributionSchema();
            empty.Title = "Empty";
            Templates.Add(empty);

            // Delegates to the database client once the built-in list is complete.
            LoadCustomTemplates();
        }

        public string Title { get; set; }

        /// <summary>
        /// Sums the attendance Marks when attendance is included, each group's own TotalMarks and
        /// each loose element's ConvertTo rather than its raw Marks. For theory schema 2 this gives
        /// 5 + 25 + 70 = 100.
        /// </summary>
        public double TotalMarks
        {
            get
            {
                double total = 0;

                if (Attendance.Include)
                {
                    total += Attendance.Marks;
                }
                if (BestOfGroups.Count > 0)
                {
                    foreach (BestOfGroup bog in BestOfGroups)
                    {
                        total += bog.TotalMarks;
                    }
                }
                foreach (MarkElement me in MarkElements)
                {
                    total += me.ConvertTo;
                }

                return total;
            }
        }

        public Attendance Attendance { get; set; }
        public List<BestOfGroup> BestOfGroups { get; set; }
        public List<MarkElement> MarkElements { get; set; }

        /// <summary>
        /// True only when every group reports empty and there are no loose elements. Attendance is
        /// not checked, so a schema holding nothing but attendance still counts as empty.
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                bool empty = true;
                foreach (BestOfGroup group in BestOfGroups)
                {
                    empty = empty && group.IsEmpty();
                }
                empty = empty && MarkElements.Count == 0;
                return empty;
            }
        }
        
        /// <summary>
        /// Creates empty parts so the getters and Load can use the lists straight away.
        /// </summary>
        public MarkDistributionSchema()
        {
            Attendance = new Data_Structures.Attendance();
            BestOfGroups = new List<BestOfGroup>();
            MarkElements = new List<MarkElement>();
        }

        /// <summary>
        /// Builds an empty schema and fills it from the XML string; bad input leaves it partly or
        /// wholly empty instead of throwing.
        /// </summary>
        public MarkDistributionSchema(string mds_string)
        {
            Attendance = new Attendance();
            BestOfGroups = new List<BestOfGroup>();
            MarkElements = new List<MarkElement>();
            Load(mds_string);
        }

        /// <summary>
        /// Appends what it parses to the current parts without clearing them first. Null or empty
        /// input does nothing. Any exception outside the per-element catches ends loading silently,
        /// keeping whatever was read up to then.
        /// </summary>
        public void Load(string mds_string)
        {
            if (!String.IsNullOrEmpty(mds_string))
            {
                try
                {
                    XDocument xdoc = XDocument.Parse(mds_string);
                    if (xdoc == null) return;
                    // The root and its mark_elements child are both optional; if either is absent,
                    // nothing is added.
                    XElement xroot = xdoc.Element("mark_distribution");
                    if (xroot == null) return;
                    XElement xelements_root = xroot.Element("mark_elements");
                    if (xelements_root != null)
                    {
                        double attendance_marks = 0;
                        // A missing attendance tag or marks attribute throws here and is caught,
                        // which turns attendance off. A value of 0 or less leaves Include as it
                        // was.
                        try
                        {
                            attendance_marks = double.Parse(xelements_root.Element("attendance").Attribute("marks").Value);
                            if (attendance_marks > 0)
                            {
                                Attendance.Include = true;
                                Attendance.Marks = attendance_marks;
                                // Only the raw marks are stored in the XML, so ConvertTo is set
                                // equal to them; 5 read in gives Marks 5 and ConvertTo 5.
                                Attendance.ConvertTo = attendance_marks;
                            }
                        }
                        catch
                        {
                            Attendance.Include = false;
                        }

                        // Group attributes are read without a local catch, so a group missing one
                        // ends the whole Load at the outer catch before that group is added.
                        foreach (XElement xgroup in xelements_root.Elements("best_of_group"))
                        {
                            BestOfGroup bog = new BestOfGroup();
                            bog.GroupName = xgroup.Attribute("group_name").Value;
                            bog.GroupName = bog.GroupName.XmlDecode();
                            bog.BestOf = xgroup.Attribute("best_of").Value.ToInt(0);
                            bog.DoAverage = xgroup.Attribute("do_average").Value.ToBool(false);

                            // Each member element has its own catch, so one malformed element is
                            // dropped while its siblings are kept.
                            foreach (XElement xme in xgroup.Elements("mark_element"))
                            {
                                try
                                {
                                    MarkElement me = new MarkElement();
                                    // Parsed ignoring case because ToXML writes type names in
                                    // lower case.
                                    me.ElementType = (MarkElementTypes)Enum.Parse(typeof(MarkElementTypes), xme.Attribute("element_type").Value, true);
                                    me.Title = xme.Attribute("title").Value;
                                    me.Title = me.Title.XmlDecode();
                                    me.Marks = double.Parse(xme.Attribute("marks").Value);
                                    me.ConvertTo = double.Parse(xme.Attribute("convert_to").Value);
                                    bog.MarkElements.Add(me);
                                }
                                catch { }
                            }

                            bog.ConvertTo = xgroup.Attribute("convert_to").Value.ToDouble(0);
                            BestOfGroups.Add(bog);
                        }

                        // Elements() returns direct children only, so the elements inside groups
                        // are not counted again as loose ones.
                        foreach (XElement xme in xelements_root.Elements("mark_element"))
                        {
                            try
                            {
                                MarkElement me = new MarkElement();
                                me.ElementType = (MarkElementTypes)Enum.Parse(typeof(MarkElementTypes), xme.Attribute("element_type").Value, true);
                                me.Title = xme.Attribute("title").Value;
                                me.Title = me.Title.XmlDecode();
                                me.Marks = double.Parse(xme.Attribute("marks").Value);
                                me.ConvertTo = double.Parse(xme.Attribute("convert_to").Value);
                                MarkElements.Add(me);
                            }
                            catch { }
                        }
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Empties the groups and loose elements and resets attendance; Title is kept.
        /// </summary>
        public void Reset()
        {
            Attendance.Reset();
            BestOfGroups.ForEach(bog => bog.Clear());
            BestOfGroups.Clear();
            MarkElements.Clear();
        }

        /// <summary>
        /// Keeps the layout and nulls the obtained marks of attendance and each loose element,
        /// leaving group members to each group's own ClearMarksObtained.
        /// </summary>
        public void ClearAllMarksObtained()
        {
            Attendance.MarksObtained = null;
            MarkElements.ForEach(e => e.MarksObtained = null);
            BestOfGroups.ForEach(g => g.ClearMarksObtained());
        }

        /// <summary>
        /// Writes attendance, then groups, then loose elements, under the same tag names Load reads
        /// back. Title is not written, so the custom-template calls pass it separately.
        /// </summary>
        public string ToXML()
        {
            StringBuilder sbr = new StringBuilder();
            sbr.AppendLine("<mark_distribution>");
            // Derived from TotalMarks on every call; Load never reads this tag back.
            sbr.AppendLine("<total_marks>" + TotalMarks + "</total_marks>");
            sbr.AppendLine("<mark_elements>");
            if (Attendance.Include)
            {
                // Only Marks is written; Load sets ConvertTo equal to it when reading.
                sbr.AppendLine("<attendance marks = \"" + Attendance.Marks + "\"/>");
            }
            if (BestOfGroups.Count > 0)
            {
                for (int i = 0; i < BestOfGroups.Count; i++)
                {
                    BestOfGroup group = BestOfGroups[i];
                    // DoAverage is lower-cased to "true" or "false", and Load applies XmlDecode to
                    // the group name written here.
                    sbr.AppendLine("<best_of_group group_name = \"" + group.XMLSafeName + "\" best_of = \"" + group.BestOf + "\" do_average = \"" + group.DoAverage.ToString().ToLower() + "\" convert_to = \"" + group.ConvertTo + "\">");
                    for (int j = 0; j < group.MarkElements.Count; j++)
                    {
                        MarkElement me = group.MarkElements[j];
                        sbr.AppendLine("<mark_element element_type = \"" + me.ElementType.ToString().ToLower() + "\" title = \"" + me.XMLSafeTitle + "\" marks = \"" + me.Marks + "\" convert_to = \"" + me.ConvertTo + "\"/>");
                    }
                    sbr.AppendLine("</best_of_group>");
                }
            }
            if (MarkElements.Count > 0)
            {
                for (int i = 0; i < MarkElements.Count; i++)
                {
                    // Loose elements sit directly under mark_elements, after all groups.
                    sbr.AppendLine("<mark_element element_type = \"" + MarkElements[i].ElementType.ToString().ToLower() + "\" title = \"" + MarkElements[i].XMLSafeTitle + "\" marks = \"" + MarkElements[i].Marks + "\" convert_to = \"" + MarkElements[i].ConvertTo + "\"/>");
                }
            }
            sbr.AppendLine("</mark_elements>");
            sbr.AppendLine("</mark_distribution>");
            return sbr.ToString();
        }

        #region Templates

        /// <summary>
        /// Gives the title as display text, which is null until Title is set.
        /// </summary>
        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Hands loading to the database client. The static constructor calls it once, and callers
        /// may call it again.
        /// </summary>
        public static void LoadCustomTemplates()
        {
            DB_Manager.DBClient.LoadCustomMDSTemplates();
        }

        public static bool HasCustomTemplate(string title)
        {
            return DB_Manager.DBClient.HasCustomMDSTemplate(title);
        }

        /// <summary>
        /// Stores the schema as its ToXML text under the given title.
        /// </summary>
        public static bool AddCustomTemplate(string title, MarkDistributionSchema mds)
        {
            return DB_Manager.DBClient.AddCustomMDSTemplate(title, mds.ToXML());
        }

        /// <summary>
        /// Takes both titles so a template can be renamed and rewritten in one call; the result
        /// comes straight from the database client.
        /// </summary>
        public static bool UpdateCustomTemplate(string old_title, string new_title, MarkDistributionSchema mds)
        {
            return DB_Manager.DBClient.UpdateCustomMDSTemplate(old_title, new_title, mds.ToXML());
        }

        public static bool DeleteCustomTemplate(string title)
        {
            return DB_Manager.DBClient.DeleteCustomMDSTemplate(title);
        }

        #endregion
    }
}

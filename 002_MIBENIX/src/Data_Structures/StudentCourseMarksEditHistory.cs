using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One entry of marks_edit_history: the marks of a student's course as they were before an
    /// edit, with who added and updated them.
    /// </summary>
    public class StudentCourseMarksEditHistory
    {
        public int ID { get; set; }
        public int StudentID { get; set; }
        public string CourseID { get; set; }
        public string MarksXML { get; set; }
        public string Remarks { get; set; }
        public DateTime? AddedOn { get; set; }
        public string AddedBy { get; set; }
        public DateTime? UpdatedOn { get; set; }
        public string InputSource { get; set; }

        public List<MarkElement> MarkElements = new List<MarkElement>();

        /// <summary>
        /// Reads the obtained marks, &lt;mark_elements&gt;&lt;mark_element element_type=".."
        /// title=".." marks=".."/&gt;&lt;/mark_elements&gt;, into MarkElements. Malformed XML
        /// throws; an element with an unknown type is skipped, and unparsable marks become NaN.
        /// </summary>
        public void LoadMarkElementsFromXML(string marks_xml)
        {
            MarkElements.Clear();
            // Marks that were never entered (NULL) give no elements.
            if (string.IsNullOrEmpty(marks_xml)) return;

            XmlDocument xmldoc = new XmlDocument();
            using (StringReader sreader = new StringReader(marks_xml))
            {
                xmldoc.Load(XmlReader.Create(sreader));
            }

            foreach (XmlNode node in xmldoc.SelectNodes("mark_elements/mark_element"))
            {
                try
                {
                    MarkElement element = new MarkElement();
                    element.ElementType = (MarkElementTypes)Enum.Parse(typeof(MarkElementTypes), node.Attributes["element_type"].Value, true);
                    element.Title = node.Attributes["title"].Value;
                    element.MarksObtained = node.Attributes["marks"].Value.ToDouble(double.NaN);
                    MarkElements.Add(element);
                }
                catch { }
            }
        }
    }
}

using MIBENIX.Application_Classes;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// One element of a MarkDistributionSchema (class test, final exam, viva...): its full marks,
    /// the marks it is converted to in the course total, and the marks a student obtained in it.
    /// </summary>
    public class MarkElement
    {
        /// <summary>
        /// Titles of the final exam's examiner columns; a final-exam mark in the marks XML carries
        /// one of them as its title.
        /// </summary>
        public const string Examiner1Title = "Examiner 1";
        public const string Examiner2Title = "Examiner 2";
        public const string Examiner3Title = "Examiner 3";

        public MarkElementTypes ElementType { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Title with the XML reserved characters escaped, for ToXML; Load decodes it back.
        /// </summary>
        public string XMLSafeTitle
        {
            get { return Title.MakeXmlSafe(); }
        }

        /// <summary>
        /// Full marks of the element.
        /// </summary>
        public double Marks { get; set; }
        /// <summary>
        /// Marks the element counts for in the course total.
        /// </summary>
        public double ConvertTo { get; set; }
        /// <summary>
        /// Marks obtained out of Marks; null when not entered (NaN when the DB value is unreadable).
        /// </summary>
        public double? MarksObtained { get; set; }

        /// <summary>
        /// MarksObtained scaled from Marks to ConvertTo, as CalculateFinalExamMarks converts each
        /// examiner's marks; null when no marks are entered or the element has no full marks.
        /// </summary>
        public double? Converted
        {
            get
            {
                if (MarksObtained == null || double.IsNaN(MarksObtained.Value) || Marks == 0)
                    return null;
                return (MarksObtained.Value * ConvertTo) / Marks;
            }
        }

        public MarkElement() { }

        public MarkElement(MarkElementTypes element_type, string title, double marks, double convert_to)
        {
            this.ElementType = element_type;
            this.Title = title;
            this.Marks = marks;
            this.ConvertTo = convert_to;
        }
    }
}

using System.Collections.Generic;
using System.Linq;

using MIBENIX.Application_Classes;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A group of mark elements of which only the best BestOf count (e.g. the best 3 of 4 class
    /// tests), summed or, with DoAverage, averaged, and then converted to ConvertTo.
    /// </summary>
    public class BestOfGroup
    {
        public string GroupName { get; set; }

        /// <summary>
        /// GroupName with the XML reserved characters escaped, for ToXML; Load decodes it back.
        /// </summary>
        public string XMLSafeName
        {
            get { return GroupName.MakeXmlSafe(); }
        }

        /// <summary>
        /// How many elements count; 0, or more than the group holds, counts them all.
        /// </summary>
        public int BestOf { get; set; }
        public bool DoAverage { get; set; }
        /// <summary>
        /// Marks the group counts for in the course total; 0 leaves the best elements unconverted.
        /// </summary>
        public double ConvertTo { get; set; }

        public List<MarkElement> MarkElements { get; private set; }

        /// <summary>
        /// Marks the group counts for in the course total: ConvertTo, or when that is 0 what its
        /// best elements count for by their own ConvertTo.
        /// </summary>
        public double TotalMarks
        {
            get { return ConvertTo > 0 ? ConvertTo : FullScale; }
        }

        /// <summary>
        /// The best elements' converted marks (a missing mark counts as 0), summed or averaged,
        /// then scaled to TotalMarks; null when no element has marks entered.
        /// </summary>
        public double? Converted
        {
            get
            {
                List<double?> converted = MarkElements.Select(e => e.Converted).ToList();
                double full_scale = FullScale;
                if (!converted.Any(c => c != null) || full_scale == 0)
                    return null;
                double obtained = converted.Select(c => c ?? 0).OrderByDescending(c => c).Take(CountedElements).Sum();
                if (DoAverage) obtained /= CountedElements;
                return (obtained * TotalMarks) / full_scale;
            }
        }

        /// <summary>
        /// Number of elements that count.
        /// </summary>
        private int CountedElements
        {
            get { return (BestOf > 0 && BestOf < MarkElements.Count) ? BestOf : MarkElements.Count; }
        }

        /// <summary>
        /// The most the counted elements can give before the group's own conversion: the largest
        /// ConvertTo values among the elements, summed or averaged.
        /// </summary>
        private double FullScale
        {
            get
            {
                if (MarkElements.Count == 0) return 0;
                double scale = MarkElements.Select(e => e.ConvertTo).OrderByDescending(c => c).Take(CountedElements).Sum();
                return DoAverage ? scale / CountedElements : scale;
            }
        }

        public BestOfGroup()
        {
            MarkElements = new List<MarkElement>();
        }

        public bool IsEmpty()
        {
            return MarkElements.Count == 0;
        }

        public void Clear()
        {
            MarkElements.Clear();
        }

        public void ClearMarksObtained()
        {
            MarkElements.ForEach(e => e.MarksObtained = null);
        }
    }
}

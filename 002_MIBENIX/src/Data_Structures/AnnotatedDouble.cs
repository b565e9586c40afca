namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// A mark together with a note of where it came from (e.g. which examiner gave it), so
    /// ResultProcessor.GetChosenFinalMarks can tell which marks it chose.
    /// </summary>
    public class AnnotatedDouble
    {
        public double Value { get; private set; }
        public string Annotation { get; private set; }

        public AnnotatedDouble(double value, string annotation)
        {
            this.Value = value;
            this.Annotation = annotation;
        }
    }
}

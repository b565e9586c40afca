/*
 * Models how a failed or repeated course exam is graded, using a master switch and three
 * sub-policies (maximum repeats, mark deduction, fixed grade), each held as a struct field on
 * RepeatPolicy. The switch properties keep the sub-policies mutually exclusive and clear all of
 * them when the master switch goes off. A policy gets defaults, can be loaded or saved by name
 * through DBClient, and can be described as text or XML. GetInstructionForFGrade,
 * CanRepeatIfFailed and EnForce then apply it to a grade in the same order: maximum repeat, then
 * fixed grade, then deduction.
 */
using System;
using System.Linq;
using System.Text;

namespace MIBENIX.Data_Structures
{
    /// <summary>
    /// Holds the settings for deducting marks from a repeat exam. The setters keep the two outcome
    /// flags opposite to each other, though a default-constructed value has both false.
    /// </summary>
    public struct DeductPolicy
    {
        private bool _FixedGradeIfF;
        private bool _RepeatIfF;

        public bool UseDeductPolicy { get; set; }
        public double NumberToDeduct { get; set; }
        public string MaximumGrade { get; set; }

        // use this if we have to give a fixed grade if the student fails after deduct policy
        public bool FixedGradeIfF 
        { 
            get
            {
                return _FixedGradeIfF;
            }
            // Setting this also sets RepeatIfF to the opposite value, so whichever of the two is
            // written last decides the outcome.
            set
            {
                _FixedGradeIfF = value;
                _RepeatIfF = !value;
            }
        }

        public string FixedGrade { get; set; }

        // use this if the student has to repeat the exam after he failed having the DeductPolicy applied
        public bool RepeatIfF
        {
            get
            {
                return _RepeatIfF;
            }
            // Mirrors FixedGradeIfF: writing true here turns FixedGradeIfF off.
            set
            {
                _RepeatIfF = value;
                _FixedGradeIfF = !value;
            }
        }
    }
    public struct FixedGradePolicy
    {
        public bool UseFixedGradePolicy { get; set; }
        public string FixedGrade;
    }
    public struct MaximumRepeatPolicy
    {
        public bool UseMaximumRepeatPolicy { get; set; }
        /// <summary>
        /// Compared with repeat_count using less-than. With 1, a repeat_count of 0 still allows a
        /// repeat, while a count of 1 gives the fixed grade.
        /// </summary>
        public int MaximumRepeats { get; set; }
        public string FixedGrade { get; set; }
        public string MaximumGrade { get; set; }
    }
    public class RepeatPolicy
    {
        private bool _UseRepeatPolicy;
        public string PolicyName { get; set; }
        public bool UseRepeatPolicy 
        {
            get
            {
                return _UseRepeatPolicy;
            }
            // Turning the master switch off clears all three sub-flags. Turning it on enables none
            // of them, and the sub-policy setters never change the master switch.
            set
            {
                _UseRepeatPolicy = value;
                if(!value)
                {
                    MaximumRepeatPolicy.UseMaximumRepeatPolicy = false;
                    DeductPolicy.UseDeductPolicy = false;
                    FixedGradePolicy.UseFixedGradePolicy = false;
                }
            }
        }
        public bool UseMaximumRepeatPolicy
        {
            get
            {
                return MaximumRepeatPolicy.UseMaximumRepeatPolicy;
            }
            // Turning any sub-policy on turns the other two off, so through these setters at most
            // one is active. Turning one off leaves the others as they were.
            set
            {
                MaximumRepeatPolicy.UseMaximumRepeatPolicy = value;
                if(value)
                {
                    DeductPolicy.UseDeductPolicy = false;
                    FixedGradePolicy.UseFixedGradePolicy = false;
                }
            }
        }
        public bool UseDeductPolicy 
        {
            get
            {
                return DeductPolicy.UseDeductPolicy;
            }
            set
            {
                DeductPolicy.UseDeductPolicy = value;
                if (value)
                {
                    MaximumRepeatPolicy.UseMaximumRepeatPolicy = false;
                    FixedGradePolicy.UseFixedGradePolicy = false;
                }
            }
        }
        public bool UseFixedGradePolicy 
        {
            get
            {
                return FixedGradePolicy.UseFixedGradePolicy;
            }
            set
            {
                FixedGradePolicy.UseFixedGradePolicy = value;
                if (value)
                {
                    DeductPolicy.UseDeductPolicy = false;    
                    MaximumRepeatPolicy.UseMaximumRepeatPolicy = false;
                }
            }
        }
        /// <summary>
        /// Because these are struct fields, a statement such as DeductPolicy.UseDeductPolicy =
        /// false changes the stored value. If they became properties, such member assignments would
        /// not compile. Outside code that copies one into a local variable edits only that copy.
        /// </summary>
        public DeductPolicy DeductPolicy = new DeductPolicy();
        public FixedGradePolicy FixedGradePolicy = new FixedGradePolicy();
        public MaximumRepeatPolicy MaximumRepeatPolicy = new MaximumRepeatPolicy();

        public RepeatPolicy()
        {
            Initialize();
        }
        /// <summary>
        /// Defaults are set before loading, so the loader works on an initialized object; a null or
        /// empty name skips the database.
        /// </summary>
        public RepeatPolicy(string policy_name)
        {
            PolicyName = policy_name;
            Initialize();
            if(!string.IsNullOrEmpty(PolicyName)) MIBENIX.DB_Manager.DBClient.LoadRepeatPolicy(this);
        }
        /// <summary>
        /// Defaults: the deduct policy repeats on fail, every fixed grade is "F" and one repeat is
        /// allowed. The MaximumGrade values are not set here.
        /// </summary>
        private void Initialize()
        {
            DeductPolicy.NumberToDeduct = 0;
            // Setting FixedGradeIfF to false already makes RepeatIfF true, and the later RepeatIfF
            // assignment restates that.
            DeductPolicy.FixedGradeIfF = false;
            DeductPolicy.FixedGrade = "F";
            DeductPolicy.RepeatIfF = true;
            FixedGradePolicy.FixedGrade = "F";
            MaximumRepeatPolicy.MaximumRepeats = 1;
            MaximumRepeatPolicy.FixedGrade = "F";
        }
        /// <summary>
        /// Checks maximum repeat, then deduct, then fixed grade. With the master switch on but no
        /// sub-policy chosen, the title is an empty string.
        /// </summary>
        public string PolicyTitle
        {
            get
            {
                string ptitle = string.Empty;
                if (!UseRepeatPolicy) ptitle = "No repeat policy";
                else if (UseMaximumRepeatPolicy) ptitle = "Use maximum repeat policy";
                else if (UseDeductPolicy) ptitle = "Use deduct policy";
                else if (UseFixedGradePolicy) ptitle = "Use fixed grade policy";
                return ptitle;
            }
        }
        /// <summary>
        /// Each block replaces the text instead of adding to it, so if several flags were set the
        /// last matching block wins. The setters normally leave only one set. NumberToDeduct and
        /// MaximumGrade are inserted as they are.
        /// </summary>
        public string PolicyDescription
        {
            get
            {
                string pdesc = string.Empty;
                if (!UseRepeatPolicy) pdesc = "No repeat policy applies. The student will be given F grade if he/she does not attend or fails an exam. If he gets F grade then he/she will not be allowed to sit for that exam again.";
                if (UseMaximumRepeatPolicy)
                {
                    pdesc = "A student will be allowed to repeat the exam for a course maximum " + MaximumRepeatPolicy.MaximumRepeats + " time(s).";
                    pdesc += " After that if he/she still remains unable to pass that course then he/she will be given " + MaximumRepeatPolicy.FixedGrade + " grade for that course.";
                    pdesc += " If a student repeats a course exam, then the maximum grade that will be given is " + MaximumRepeatPolicy.MaximumGrade + ".";
                }
                if (UseDeductPolicy)
                {
                    pdesc = "If a student repeats the exam for a course then " + DeductPolicy.NumberToDeduct + " marks will be deducted from the marks he/she obtained in the repeat exam.";
                    if (DeductPolicy.FixedGradeIfF)
                    {
                        // When the fixed grade is "F" itself, the text says F is final instead of
                        // naming a grade.
                        if (DeductPolicy.FixedGrade != "F")
                            pdesc += " After the deduction if he/she gets F grade then he/she will be given " + DeductPolicy.FixedGrade + " grade for that course.";
                        else
                            pdesc += " After the deduction if he/she gets F grade then this is his/her final grade for that course.";
                        pdesc += " The student will not be allowed to sit for that exam again.";
                    }
                    else if (DeductPolicy.RepeatIfF)
                    {
                        pdesc += " After the deduction if he/she gets F grade then he/she will have to repeat that exam again.";
                    }
                    pdesc += " If a student repeats a course exam, then the maximum grade that will be given is " + DeductPolicy.MaximumGrade + ".";
                }
                if (UseFixedGradePolicy)
                {
                    pdesc = "If a student skips or fails the exam for a course then he/she will be given " + FixedGradePolicy.FixedGrade + " grade for that course. He/she will not be allowed to sit for that exam again.";
                }
                return pdesc;
            }
        }
        public void Load()
        {
            MIBENIX.DB_Manager.DBClient.LoadRepeatPolicy(this);
        }
        /// <summary>
        /// Without a policy name nothing is written and false is returned.
        /// </summary>
        public bool Add()
        {
            bool result = false;
            if (!string.IsNullOrEmpty(PolicyName))
            {
                result = MIBENIX.DB_Manager.DBClient.AddRepeatPolicy(this);
            }
            return result;
        }
        /// <summary>
        /// Booleans are written in lowercase ("true" or "false"); other values are inserted in
        /// their plain string form.
        /// </summary>
        public string ToXML()
        {
            StringBuilder xml = new StringBuilder();
            xml.AppendLine("<repeat_policy use_repeat_policy = \"" + UseRepeatPolicy.ToString().ToLower() + "\">");
            xml.AppendLine("<maximum_repeat_policy use_maximum_repeat_policy = \"" + UseMaximumRepeatPolicy.ToString().ToLower() +
                "\" maximum_repeat = \"" + MaximumRepeatPolicy.MaximumRepeats + "\" fixed_grade = \"" + MaximumRepeatPolicy.FixedGrade + "\" maximum_grade = \"" + MaximumRepeatPolicy.MaximumGrade + "\"/>");
            xml.AppendLine("<deduct_policy use_deduct_policy = \"" + UseDeductPolicy.ToString().ToLower() +
                "\" number_to_deduct = \"" + DeductPolicy.NumberToDeduct + "\" maximum_grade = \"" + DeductPolicy.MaximumGrade + "\" fixed_grade_if_F = \"" + DeductPolicy.FixedGradeIfF.ToString().ToLower() + 
                "\" fixed_grade = \"" + DeductPolicy.FixedGrade + "\" repeat_if_F = \"" + DeductPolicy.RepeatIfF.ToString().ToLower() + "\"/>");
            xml.AppendLine("<fixed_grade_policy use_fixed_grade_policy = \"" + UseFixedGradePolicy.ToString().ToLower() + "\" fixed_grade = \"" + FixedGradePolicy.FixedGrade + "\"/>");
            xml.AppendLine("</repeat_policy>");
            return xml.ToString();
        }
        /// <summary>
        /// Returns what to record against an F: RemarksTexts.RepeatText when another attempt is
        /// allowed, otherwise the grade to assign. It returns "F" when no policy applies or when
        /// the deduct policy has neither outcome flag set. With MaximumRepeats 1, repeat_count 0
        /// gives the repeat text and repeat_count 1 gives MaximumRepeatPolicy.FixedGrade.
        /// </summary>
        public string GetInstructionForFGrade(int repeat_count)
        {
            string remarks = "F";
            if (UseRepeatPolicy)
            {
                if (UseMaximumRepeatPolicy)
                {
                    if (repeat_count < MaximumRepeatPolicy.MaximumRepeats)
                    {
                        remarks = RemarksTexts.RepeatText;
                    }
                    else
                    {
                        remarks = MaximumRepeatPolicy.FixedGrade;
                    }
                }
                else if (UseFixedGradePolicy)
                {
                    remarks = FixedGradePolicy.FixedGrade;
                }
                else if (UseDeductPolicy)
                {
                    if (DeductPolicy.FixedGradeIfF)
                    {
                        remarks = DeductPolicy.FixedGrade;
                    }
                    else if (DeductPolicy.RepeatIfF)
                    {
                        remarks = RemarksTexts.RepeatText;
                    }
                }
            }
            return remarks;
        }
        /// <summary>
        /// Uses the same decision order as GetInstructionForFGrade but splits the answer. True
        /// means another attempt is allowed and gl stays "F"; false hands back the grade to assign
        /// in gl.
        /// </summary>
        public bool CanRepeatIfFailed(int repeat_count, out string gl)
        {
            bool result = false;
            gl = "F";
            if (UseRepeatPolicy)
            {
                if (UseMaximumRepeatPolicy)
                {
                    if (repeat_count < MaximumRepeatPolicy.MaximumRepeats)
                    {
                        result = true;
                    }
                    else
                    {
                        gl = MaximumRepeatPolicy.FixedGrade;
                    }
                }
                else if (UseFixedGradePolicy)
                {
                    gl = FixedGradePolicy.FixedGrade;
                }
                else if (UseDeductPolicy)
                {
                    if (DeductPolicy.FixedGradeIfF)
                    {
                        gl = DeductPolicy.FixedGrade;
                    }
                    else if (DeductPolicy.RepeatIfF)
                    {
                        result = true;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// final_gl starts as gl and remarks as empty, so with the master switch off the grade
        /// passes through unchanged. The failure branch fires only for the literal letter "F", not
        /// for the scale's FailGrade.
        /// </summary>
        public void EnForce(GradeScaleSchema gss, string gl, int repeat_count, out string final_gl, out string remarks)
        {
            final_gl = gl;
            remarks = string.Empty;
            if (!UseRepeatPolicy) return; //No forcing
            if (gl == "F")
            {
                if (UseMaximumRepeatPolicy)
                {
                    if (repeat_count < MaximumRepeatPolicy.MaximumRepeats)
                    {
                        remarks = RemarksTexts.RepeatText;
                    }
                    else
                    {
                        final_gl = MaximumRepeatPolicy.FixedGrade;
                    }
                }
                else if (UseFixedGradePolicy)
                {
                    final_gl = FixedGradePolicy.FixedGrade;
                }
                else if (UseDeductPolicy)
                {
                    if (DeductPolicy.FixedGradeIfF)
                    {
                        final_gl = DeductPolicy.FixedGrade;
                    }
                    else if (DeductPolicy.RepeatIfF)
                    {
                        remarks = RemarksTexts.RepeatText;
                    }
                }
            }
            // do not use any other policy other than maximum repeat policy
            if (repeat_count > 0 && UseMaximumRepeatPolicy)
            {
                // The cap compares the incoming gl, not final_gl, against MaximumGrade in gss; if
                // either letter is missing from the scale, CompareGrades returns false and nothing
                // changes. Example: gl "A" (4.0), MaximumGrade "B" (3.0) and repeat_count 1 give
                // final_gl "B", while a first attempt with repeat_count 0 keeps "A". gss is used
                // only in this branch.
                int result = 0;
                if (gss.CompareGrades(gl, MaximumRepeatPolicy.MaximumGrade, out result))
                {
                    if (result == 1)
                    {
                        final_gl = MaximumRepeatPolicy.MaximumGrade;
                    }
                }

            }
        }
    }
}

/*
 * Computes merit positions: a student's rank by descending CGPA, where equal CGPAs share a rank
 * and the next distinct CGPA takes the next integer, so 3.9, 3.9, 3.7 rank 1, 1, 2. The instance
 * Calculate uses the Student, Batch and Settings properties and can rank against a batch other
 * than the student's current one. The static CalculateMeritPosition overloads build settings from
 * a batch and all end in the settings-based overload. CalculateMeritPositions ranks whole parallel
 * arrays in one pass. The single-student paths also read the two static flags at the end of the
 * class, which choose the CGPA column.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using MIBENIX.DB_Manager;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    public class MeritPositionCalculator
    {
        /// <summary>
        /// Calculate reads Student, Batch and Settings, so they must be set before calling it;
        /// Batch may stay null to rank in the student's current batch.
        /// </summary>
        public Student Student{ get; set; }
        public Batch Batch { get; set; }
        public BatchwiseMeritPositionCalculationSettings Settings { get; set; }
        public MeritPositionCalculator()
	    {

	    }

        /// <summary>
        /// Method to calculate actual merit position of the specified student.
        /// Calculated value will be returned in the "position" parameter.
        /// Provides more options and info than the other overloaded methods.
        /// </summary>
        public void Calculate(out int position, out int total_students)
        {
            // Position -1 is returned when Settings is null; once settings exist, a null student
            // or batch returns position 0 instead.
            position = -1;//-1 means invalid position
            total_students = 0;

            if (Settings == null)
                return;
            else
            {
                position = 0;
                total_students = 0;

                if (Student == null)
                    return;
                else
                {
                    Batch batch = null;

                    // An explicitly set Batch takes precedence over the student's current batch.
                    if (this.Batch != null)
                        batch = this.Batch;
                    else
                        batch = this.Student.CurrentBatch;

                    if (batch == null)
                        return;
                    else
                    {
                        DataTable dt = null;
                        
                        // For another batch the table is built from a filtered student list of
                        // that batch; for the current batch the batch's final results table is
                        // used directly.
                        if (batch.BatchID != Student.CurrentBatch.BatchID)
                        {
                            try
                            {
                                //always consider all the students in any case
                                bool exclude_passed_students = true;
                                bool exclude_normal_students = true;
                                bool exclude_readmitted_students = true;
                                bool exclude_min_credit_passed_students = true;

                                //special cases for readmitted students (from last batch only)
                                if (Student.IsReadmitted && Student.ReadmittedBatch.BatchID == Student.CurrentBatch.BatchID && Student.Batch.BatchID == batch.BatchID)
                                    exclude_normal_students = false;
                                else
                                    exclude_min_credit_passed_students = false;

                                // Any failure while fetching the list or results is logged and
                                // leaves position at 0 and total_students at 0.
                                List<Student> students_of_batch = DBClient.GetStudentListOfBatch(batch, exclude_passed_students, exclude_normal_students, exclude_readmitted_students, exclude_min_credit_passed_students, true, -1, false);

                                dt = ResultProcessor.GetStudentsResultsAsDataTable2(batch, -1, -1, students_of_batch);
                            }
                            catch (Exception exc)
                            {
                                Application_Classes.UIMessengerService.PostState("Logger", "LogException", "On merit position calculation", exc);
                                return;//some error occurred
                            }
                        }
                        else
                        {
                            dt = ResultProcessor.GetStudentsFinalResultsAsDataTable2(batch);
                        }

                        // Sorting uses "gpa" only when both static flags are true and "gpa_nr"
                        // otherwise, while the comparison inside the loop picks its column from
                        // RoundCGPABeforeCalculation alone.
                        if (RoundCGPABeforeCalculation && KeepSortedByStudentID)
                            dt = dt.Sort("gpa DESC");
                        else
                            dt = dt.Sort("gpa_nr DESC");

                        // Starts above any real CGPA, so the first included row always opens rank
                        // 1.
                        double current_cgpa = double.MaxValue;
                        bool student_found = false;
                        bool concentration_found = false;
                        // Stays empty unless concentration-wise ranking applies and the student
                        // has a concentration; members are matched by DB index.
                        List<int> concentration_students = new List<int>();

                        if (Settings.CalculateMeritPositionConcentrationWise)
                        {
                            if (batch.IsConcentrationManagementEnabled && batch.HasConcentrations())
                            {
                                int student_concentration_id = DBClient.GetStudentConcentrationID(Student);
                                // An id of 0 or less counts as no concentration, so
                                // concentration_found stays false and the ranking stays overall.
                                if (student_concentration_id > 0)//has a concentration
                                {
                                    concentration_found = true;
                                    concentration_students = DBClient.GetConcentrationMemberIDs(student_concentration_id);
                                }
                            }

                            // If the student has no concentration, the member list is empty and
                            // this count ends at 0.
                            if (Settings.CountNumberOfStudentsConcentrationWise)
                            {
                                //gonna count total number of students in the concentration only...
                                
                                total_students = 0;

                                for (int j = 0; j < dt.Rows.Count; j++)
                                {
                                    int step_db_index = dt.Rows[j]["db_index"].GetString().ToInt(0);
                                    if (concentration_students.Contains(step_db_index))
                                        total_students++;
                                }
                            }
                            else
                                total_students = dt.Rows.Count;
                        }
                        else//CalculateMeritPositionConcentrationWise == false (i.e. calculate overall)
                            total_students = dt.Rows.Count;

                        // Rows come in descending CGPA order, so position counts the distinct
                        // CGPAs among included rows up to and including the student; excluded rows
                        // never advance it.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            double credits_completed = (double)dt.Rows[i]["credits_completed"];
                            double backlogged_credits = (double)dt.Rows[i]["backlogged_credits"];
                            double improved_credits = (double)dt.Rows[i]["improved_credits"];

                            // Example: 3 backlogged and 2 improved credits count as 5 repeated
                            // credits only when the batch enables improvement and improvers are
                            // counted; otherwise they count as 3.
                            double repeated_credits = !batch.IsImprovementOptionEnabled || Settings.DontCountImproversAsRepeaters ? backlogged_credits : backlogged_credits + improved_credits;

                            int step_db_index = (int)dt.Rows[i]["db_index"];
                            string step_student_id = dt.Rows[i]["student_id"].GetString();


                            bool student_is_included = true;
                            //student inclusion apart from max merit position visibility filter
                            if (concentration_found && !concentration_students.Contains(step_db_index))
                                student_is_included = false;

                            // Manual exclusion is checked first and sits outside the exception
                            // branch, so an exception entry never restores a manually excluded
                            // student.
                            List<Student> manual_exclusion_list = Settings.GetManuallyExcludedStudentsList();
                            if (Settings.ExcludeManuallySelectedStudentsFromMeritCalculation && manual_exclusion_list != null && manual_exclusion_list.Exists(s => s.DB_Index == step_db_index))
                                student_is_included = false;
                            else
                            {
                                // && binds tighter than ||, so either condition alone excludes.
                                // Example: with a minimum of 120 credits and the incomplete rule
                                // on, 118 completed credits exclude the row whatever its repeats.
                                if (Settings.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation && credits_completed < Settings.MinRequiredCreditsForMeritInclusion
                                    || Settings.ExcludeStudentsWithRepeatsFromMeritCalculation && repeated_credits > Settings.MaxAllowedRepeatedCreditsForMeritInclusion)
                                    student_is_included = false;

                                //evaluate inclusion exception list...
                                if (!student_is_included)
                                {
                                    // When exemption is on, an exception restores a student in
                                    // overall ranking, and in concentration ranking only a student
                                    // of that concentration.
                                    List<Student> exception_list = Settings.GetExclusionExceptionList();
                                    if (Settings.ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation && exception_list != null)
                                        if (exception_list.Exists(s => s.DB_Index == step_db_index))
                                            if (!concentration_found || concentration_students.Contains(step_db_index))
                                                student_is_included = true;
                                }
                            }

                            if (student_is_included)
                            {
                                double cgpa = 0;
                                if (RoundCGPABeforeCalculation)
                                    cgpa = (double)dt.Rows[i]["gpa"];
                                else
                                    cgpa = (double)dt.Rows[i]["gpa_nr"];

                                // Exact double comparison: only identical values share a rank, so
                                // two CGPAs that differ in any digit get different positions.
                                if (cgpa != current_cgpa)
                                {
                                    current_cgpa = cgpa;
                                    position++;
                                }

                                // Rows before the student only build up the rank; the loop stops
                                // at the student's own row.
                                if (step_student_id != Student.StudentID)
                                    continue;
                                else
                                {
                                    student_found = true;
                                    break;
                                }
                            }
                            else//student not to be included.
                            {
                                // An excluded target gets -1 even though ranks were counted before
                                // it.
                                if (step_student_id == Student.StudentID)
                                {
                                    position = -1;
                                    student_found = true;
                                    break;
                                }
                            }
                        }

                        // Not found means no included or excluded row carried the student's ID.
                        if (!student_found)
                        {
                            //student not present in that batch list?!!
                            position = -1;
                            return;
                        }
                        else
                        {
                            //student found... now check if hide position required...
                            if (Settings.ExcludeStudentsWithPosteriorMeritPosition)
                            {
                                // Example: a visibility limit of 10 turns position 12 into -1,
                                // while position 10 stays.
                                if (position > Settings.MaximumMeritPositionVisibility)
                                    position = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Method to calculate actual merit position of the specified student
        /// using the settings of the student's batch. Calculated value will be returned in the "position" parameter.
        /// </summary>
        public static void CalculateMeritPosition(Student std, out int position)
        {
            // Ranks against std.Batch, not the current batch, and discards the total.
            position = -1;//-1 means invalid position
            CalculateMeritPosition(std, std.Batch, out position);
        }

        public static void CalculateMeritPosition(Student std, out int position, out int total_students)
        {
            // Same as the overload above, but hands the total back to the caller.
            position = -1;//-1 means invalid position
            total_students = 0;

            CalculateMeritPosition(std, std.Batch, out position, out total_students);
        }

        public static void CalculateMeritPosition(Student std, Batch batch, out int position)
        {
            position = -1;//-1 means invalid position
            
            int total_students = 0;
            // Settings are loaded for the given batch, and that batch is the one ranked, because
            // the settings-based overload reads settings.Batch.
            BatchwiseMeritPositionCalculationSettings settings = new BatchwiseMeritPositionCalculationSettings(batch);
            CalculateMeritPosition(std, settings, out position, out total_students);
        }

        /// <summary>
        /// Method to calculate actual merit position of the specified student with total students in the batch.
        /// Calculated value will be returned in the "position" parameter.
        /// Uses all the settings specified for the specified batch(settings parameter).
        /// </summary>
        public static void CalculateMeritPosition(Student std, Batch batch, out int position, out int total_students)
        {
            position = -1;//-1 means invalid position
            total_students = 0;

            BatchwiseMeritPositionCalculationSettings settings = new BatchwiseMeritPositionCalculationSettings(batch);
            CalculateMeritPosition(std, settings, out position, out total_students);
        }

        /// <summary>
        /// Method to calculate actual merit position of the specified student with total students in the batch.
        /// Calculated value will be returned in the "position" parameter.
        /// Uses all the settings specified (settings parameter).
        /// </summary>
        public static void CalculateMeritPosition(Student std, BatchwiseMeritPositionCalculationSettings settings, out int position, out int total_students)
        {
            // As in Calculate: -1 for null settings, 0 when the student or settings.Batch is null.
            position = -1;//-1 means invalid position
            total_students = 0;

            if (settings == null)
                return;
            else
            {
                position = 0;
                total_students = 0;

                if (std == null)
                    return;
                else
                {
                    Batch batch = settings.Batch;
                    if (batch == null)
                        return;
                    else
                    {
                        // Unlike Calculate, this path always ranks the final results of
                        // settings.Batch, with no filtered list for another batch.
                        DataTable dt = ResultProcessor.GetStudentsFinalResultsAsDataTable2(batch);

                        if (RoundCGPABeforeCalculation && KeepSortedByStudentID)
                            dt = dt.Sort("gpa DESC");
                        else
                            dt = dt.Sort("gpa_nr DESC");

                        // Overall row count by default; replaced below by the concentration count
                        // when that option is set.
                        total_students = dt.Rows.Count;

                        double current_cgpa = double.MaxValue;
                        bool student_found = false;
                        bool concentration_found = false;
                        List<int> concentration_students = new List<int>();

                        if (settings.CalculateMeritPositionConcentrationWise)
                        {
                            if (batch.IsConcentrationManagementEnabled && batch.HasConcentrations())
                            {
                                int std_concentration_id = DBClient.GetStudentConcentrationID(std);
                                if (std_concentration_id > 0)//has a concentration
                                {
                                    concentration_found = true;
                                    concentration_students = DBClient.GetConcentrationMemberIDs(std_concentration_id);
                                }
                            }

                            // As in Calculate, the total then counts the student's concentration only.
                            if (settings.CountNumberOfStudentsConcentrationWise)
                                total_students = dt.Rows.Cast<DataRow>().Count(r => concentration_students.Contains(r["db_index"].GetString().ToInt(0)));
                        }

                        // Applies the same inclusion and dense-ranking rules as the loop in
                        // Calculate, step for step.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            double credits_completed = (double)dt.Rows[i]["credits_completed"];
                            double backlogged_credits = (double)dt.Rows[i]["backlogged_credits"];
                            double improved_credits = (double)dt.Rows[i]["improved_credits"];
                            
                            // Improved credits add to repeats only when the batch enables
                            // improvement and the settings count improvers.
                            double repeated_credits = !batch.IsImprovementOptionEnabled || settings.DontCountImproversAsRepeaters ? backlogged_credits : backlogged_credits + improved_credits;

                            int step_db_index = (int)dt.Rows[i]["db_index"];
                            string step_student_id = dt.Rows[i]["student_id"].GetString();

                            bool student_is_included = true;

                            if (concentration_found && !concentration_students.Contains(step_db_index))
                                student_is_included = false;

                            List<Student> manual_exclusion_list = settings.GetManuallyExcludedStudentsList();
                            // A manually excluded student stays excluded; the exception list below
                            // is reached only in the else branch.
                            if (settings.ExcludeManuallySelectedStudentsFromMeritCalculation && manual_exclusion_list != null && manual_exclusion_list.Exists(s => s.DB_Index == step_db_index))
                                student_is_included = false;
                            else
                            {
                                if (settings.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation && credits_completed < settings.MinRequiredCreditsForMeritInclusion ||
                                    settings.ExcludeStudentsWithRepeatsFromMeritCalculation && repeated_credits > settings.MaxAllowedRepeatedCreditsForMeritInclusion)

                                    student_is_included = false;

                                //evaluate inclusion exception list...
                                if (!student_is_included)
                                {
                                    List<Student> exception_list = settings.GetExclusionExceptionList();
                                    // An exception entry restores a student only when the
                                    // concentration filter did not already rule that student out.
                                    if (settings.ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation && exception_list != null)
                                        if (exception_list.Exists(s => s.DB_Index == step_db_index))
                                            if (!concentration_found || concentration_students.Contains(step_db_index))
                                                student_is_included = true;
                                }
                            }

                            if (student_is_included)
                            {
                                double cgpa = 0;
                                if (RoundCGPABeforeCalculation)
                                    cgpa = (double)dt.Rows[i]["gpa"];
                                else
                                    cgpa = (double)dt.Rows[i]["gpa_nr"];

                                // A new CGPA value opens the next rank; equal values keep the
                                // current one.
                                if (cgpa != current_cgpa)
                                {
                                    current_cgpa = cgpa;
                                    position++;
                                }

                                if (step_student_id != std.StudentID)
                                    continue;
                                else
                                {
                                    student_found = true;
                                    break;
                                }
                            }
                            else//student not to be included.
                            {
                                if (step_student_id == std.StudentID)
                                {
                                    position = -1;
                                    student_found = true;
                                    break;
                                }
                            }
                        }

                        if (!student_found)
                        {
                            //student not present in that batch list?!!
                            position = -1;
                            return;
                        }
                        else
                        {
                            //student found... now check if hide position required...
                            if (settings.ExcludeStudentsWithPosteriorMeritPosition)
                            {
                                // Hiding applies only after the student was found and included.
                                if (position > settings.MaximumMeritPositionVisibility)
                                    position = -1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates merit position of the specified list of students/records with respective attempted credits.
        /// Uses the batch and settings given in the settings parameter.
        /// </summary>
        public static void CalculateMeritPositions(int[] student_indices, double[] student_cgpas, double[] completed_credits, double[] repeated_credits,
                    BatchwiseMeritPositionCalculationSettings settings, out int[] merit_positions, out double[] attempted_credits)
        {
            // The arrays are parallel: entry j of each describes the same student, and the outputs
            // keep that index.
            int total_students = student_indices.Length;
            merit_positions = new int[total_students];
            attempted_credits = new double[total_students];

            // Any length mismatch marks every student unranked with int.MaxValue and 0 attempted
            // credits, without reading settings or the database.
            if (student_indices.Length != student_cgpas.Length || student_indices.Length != completed_credits.Length || student_indices.Length != repeated_credits.Length)
            {
                for (int b = 0; b < total_students;b++)
	            {
                    merit_positions[b] = int.MaxValue;
                    attempted_credits[b] = 0;
	            }
                return;
            }

            // Settings are copied to locals once, and the manual lists are fetched once, before
            // the loop.
            bool exclude_posterior_position = settings.ExcludeStudentsWithPosteriorMeritPosition;
            int max_position = settings.MaximumMeritPositionVisibility;
            bool exclude_incompletes = settings.ExcludeStudentsWithIncompleteCoursesFromMeritCalculation;
            double min_credit_for_inclusion = settings.MinRequiredCreditsForMeritInclusion;
            bool exclude_repeaters = settings.ExcludeStudentsWithRepeatsFromMeritCalculation;
            double max_credit_allowance = settings.MaxAllowedRepeatedCreditsForMeritInclusion;
            bool exclude_manually_selected_students = settings.ExcludeManuallySelectedStudentsFromMeritCalculation;

            List<int> manually_excluded_student_indices = new List<int>();
            // Lists are reduced to DB indices; with an option off its list stays empty, so it
            // excludes or exempts no one.
            if (exclude_manually_selected_students)
                manually_excluded_student_indices = settings.GetManuallyExcludedStudentsList().Select(s => s.DB_Index).ToList();
            List<int> exempted_student_indices = new List<int>();
            if (settings.ExemptManuallySelectedStudentsFromExclusionFromMeritCalculation)
                exempted_student_indices = settings.GetExclusionExceptionList().Select(s => s.DB_Index).ToList();

        
            // Concentration-wise only if the settings ask for it and the batch both enables and
            // has concentrations; otherwise one overall ranking is used.
            if (settings.CalculateMeritPositionConcentrationWise && settings.Batch.IsConcentrationManagementEnabled && settings.Batch.HasConcentrations())
            {
                //calculate concentrationwise
                List<int> concentration_ids = settings.Batch.GetConcentrationIDs();
                // Each concentration id keys its own curriculum credits, running rank and last
                // CGPA, so every concentration is ranked independently in the same pass.
                Dictionary<int, double> concentration_curriculum_total_credits = new Dictionary<int, double>();
                Dictionary<int, int> concentration_ranks = new Dictionary<int, int>();
                Dictionary<int, double> previous_cgpas = new Dictionary<int, double>();

                for (int i = 0; i < concentration_ids.Count; i++)
                {
                    int step_concentration_id = concentration_ids[i];
                    concentration_curriculum_total_credits.Add(step_concentration_id, DBClient.GetTotalConcentrationCurriculumCredits(step_concentration_id));
                    concentration_ranks.Add(step_concentration_id, 0);
                    previous_cgpas.Add(step_concentration_id, double.MaxValue);
                }

                // Key -1 gets the whole batch's curriculum credits and its own rank counter.
                concentration_curriculum_total_credits.Add(-1, DBClient.GetTotalCurriculumCredits(settings.Batch.BatchID));
                concentration_ranks.Add(-1, 0);
                previous_cgpas.Add(-1, double.MaxValue);

                for (int j = 0; j < total_students; j++)
                {
                    int step_student_index = student_indices[j];
                    int step_concentration_id = DBClient.GetStudentConcentrationID(step_student_index);

                    // An id not prepared above gets its own group the first time it appears, with
                    // credits from the concentration curriculum lookup for that id.
                    if (!concentration_ranks.ContainsKey(step_concentration_id))
                    {
                        //non-concentration student
                        concentration_curriculum_total_credits.Add(step_concentration_id, DBClient.GetTotalConcentrationCurriculumCredits(step_concentration_id));
                        concentration_ranks.Add(step_concentration_id, 0);
                        previous_cgpas.Add(step_concentration_id, double.MaxValue);
                    }

                    bool student_is_included = true;
                    // As in the single-student methods, an exempted student is kept despite credits or repeats.
                    if (exclude_manually_selected_students && manually_excluded_student_indices.Contains(step_student_index))
                        student_is_included = false;
                    else if ((exclude_incompletes && completed_credits[j] < min_credit_for_inclusion || exclude_repeaters && repeated_credits[j] > max_credit_allowance) && !exempted_student_indices.Contains(step_student_index))
                        student_is_included = false;

                    if (student_is_included)
                    {
                        int step_merit_pos = int.MaxValue;
                        // Ranks follow array order and nothing is sorted here; example: CGPAs 3.8,
                        // 3.6, 3.8 in one group give 1, 2, 3, so ties share a rank only when the
                        // arrays are already in descending CGPA order.
                        if (student_cgpas[j] != previous_cgpas[step_concentration_id])
                        {
                            previous_cgpas[step_concentration_id] = student_cgpas[j];
                            concentration_ranks[step_concentration_id]++;
                        }

                        step_merit_pos = concentration_ranks[step_concentration_id];

                        // Example: a limit of 10 and rank 12 store 100000012, which orders after
                        // every visible rank but before int.MaxValue for excluded students.
                        if (exclude_posterior_position && step_merit_pos > max_position)
                            merit_positions[j] = step_merit_pos + 100000000;//offset beyond visible positions
                        else
                            merit_positions[j] = step_merit_pos;
                    }
                    else
                        merit_positions[j] = int.MaxValue;

                    // Attempted credits are the curriculum total of the student's group, set for
                    // included and excluded students alike.
                    attempted_credits[j] = concentration_curriculum_total_credits[step_concentration_id];

                }
            }
            else
            {
                //normal (non-concentration-wise) merit position calculation
                double total_curriculum_credits = DBClient.GetTotalCurriculumCredits(settings.Batch.BatchID);

                // One counter and one last CGPA for the whole batch, with the same tie rule as the
                // concentration branch.
                int rank = 0;
                double previous_cgpa = double.MaxValue;
                for (int j = 0; j < total_students; j++)
                {
                    int step_student_index = student_indices[j];

                    bool student_is_included = true;
                    if (exclude_manually_selected_students && manually_excluded_student_indices.Contains(step_student_index))
                        student_is_included = false;
                    else if ((exclude_incompletes && completed_credits[j] < min_credit_for_inclusion || exclude_repeaters && repeated_credits[j] > max_credit_allowance) && !exempted_student_indices.Contains(step_student_index))
                        student_is_included = false;


                    if (student_is_included)
                    {
                        if (student_cgpas[j] != previous_cgpa)
                        {
                            previous_cgpa = student_cgpas[j];
                            rank++;
                        }

                        if (exclude_posterior_position && rank > max_position)
                            merit_positions[j] = rank + 100000000;//offset beyond visible positions
                        else
                            merit_positions[j] = rank;
                    }
                    else
                    {
                        // Excluded students take int.MaxValue and do not advance the rank.
                        merit_positions[j] = int.MaxValue;
                    }

                    // Every student gets the same batch curriculum total.
                    attempted_credits[j] = total_curriculum_credits;
                }
            }


        }

        /// <summary>
        /// Public and static, so a change affects every later single-student calculation in the
        /// process; when true, the "gpa" column is compared instead of "gpa_nr".
        /// </summary>
        public static bool RoundCGPABeforeCalculation = true;
        /// <summary>
        /// Used only together with RoundCGPABeforeCalculation to pick the sort column; it has no
        /// other effect in this class.
        /// </summary>
        public static bool KeepSortedByStudentID = true;
    }
}

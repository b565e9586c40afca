/*
 * Maps a typed student ID to a database student index, batch and roll.
 * ConstructIDPatternDictionary turns each batch's ID format into a regular expression with a named
 * roll group, and keeps both the batch list and the patterns in static state. TryFind first looks
 * for an exact stored ID in the students table and keeps that hit only when its batch allows
 * overriding generated IDs; otherwise it tries the stored patterns, confirming each candidate roll
 * against the database. The dictionary must be built before TryFind can match by pattern.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MIBENIX.DB_Manager;
using System.Data.SqlClient;
using System.Text.RegularExpressions;

using MIBENIX.Data_Structures;
using LORVOTIA.Extensions;

namespace MIBENIX.Data_Structures
{
    public class StudentSearchByIDHelper
    {
        /// <summary>
        /// Keyed by batch and rebuilt from scratch on each construction call, so it holds patterns
        /// for the latest batch list only.
        /// </summary>
        private static Dictionary<Batch, string> IDPatternDict = new Dictionary<Batch, string>();
        public static List<Batch> Batches = null;

        /// <summary>
        /// Constructs an ID pattern dictionary for the given batches. 
        /// If no batch was supplied, the ID pattern for all the batches will be constructed.
        /// </summary>
        /// <param name="batches">Optional. Batches for which to construct the id pattern dictionary</param>
        public static void ConstructIDPatternDictionary(List<Batch> batches = null)
        {
            // Clearing first means a rebuild drops batches absent from the new list; Batches is
            // replaced as well, and TryFind reads both.
            IDPatternDict.Clear();
            if (batches != null)
                Batches = batches;
            else
                Batches = Batch.GetBatchList(false, false);
            Batches.ForEach(delegate(Batch b)
            {
                // Placeholders become literal text, except hall, roll and sex, which become regex
                // pieces: a format "{session}-{roll}" with SessionForID "1415" and three roll
                // digits becomes "1415-(?<roll>\d{3})". The result has no anchors, so a match
                // anywhere inside the id counts.
                string pattern = b.IDFormat;

                pattern = pattern.Replace("{hall}", @"\w*");
                pattern = pattern.Replace("{session}", b.SessionForID);
                pattern = pattern.Replace("{department}", Department.DepartmentID);
                pattern = pattern.Replace("{faculty}", Department.FacultyID);
                pattern = pattern.Replace("{roll}", @"(?<roll>\d{" + Student.NumberOfRollDigitsInID + "})");
                pattern = pattern.Replace("{sex}", @"[MF]*");
                pattern = pattern.Replace("{degree}", b.Degree.DegreeIdentifier);
                pattern = pattern.Replace("{extra}", b.ExtraIdentifier);

                IDPatternDict.Add(b, pattern);
            });
        }

        public static void ReconstructIDPatternDictionary(List<Batch> batches = null)
        {
            ConstructIDPatternDictionary(batches);
        }

        public static bool TryFind(string id, out int student_index, out int batch_id, out int roll)
        {
            // All outputs start at -1, so a null or empty id, or a failure in every lookup below,
            // returns false with these values.
            student_index = -1;
            batch_id = -1;
            roll = -1;
            Batch found_batch = null;
            int found_roll = -1;
            if (!string.IsNullOrEmpty(id))
            {
                try
                {
                    string query = "SELECT id, batch_id, roll FROM students WHERE actual_student_id = @asid";

                    DBDataReader reader = DBClient.ExecuteReader(query, new SqlParameter("@asid", id));
                    if (reader != null)
                    {
                        // If several rows share the stored ID, each one overwrites the outputs and
                        // the last row read remains; exceptions from the query or from a single
                        // row are swallowed.
                        while (reader.Read())
                        {
                            try
                            {
                                student_index = reader["id"].GetString().ToInt(-1);
                                batch_id = reader["batch_id"].GetString().ToInt(-1);
                                roll = reader["roll"].GetString().ToInt(0);
                            }
                            catch { }
                        }
                    }
                }
                catch { }

                // A direct hit counts only when its batch is in Batches and permits overriding
                // generated IDs; otherwise the outputs are reset so the pattern search below runs.
                if (student_index > 0 && batch_id > 0)
                {
                    int bid = batch_id;
                    // Batches is filled by ConstructIDPatternDictionary; a batch missing from that
                    // list (or no list yet) is treated as not allowing overrides.
                    found_batch = (Batches == null) ? null : Batches.Find(delegate(Batch b)
                    {
                        return (b.BatchID == bid);
                    });
                    if (found_batch == null || !found_batch.DoAllowOverrideAutogeneratedStudentIDs)
                    {
                        student_index = -1;
                        batch_id = -1;
                        roll = -1;
                    }
                }

                if (student_index <= 0)
                {
                    Regex pattern;
                    Match match;
                    // Tries batches in the dictionary's enumeration order; the first batch whose
                    // pattern matches and whose roll exists in the database ends the loop, and a
                    // match whose roll does not parse is passed over.
                    foreach (KeyValuePair<Batch, string> pattern_batch in IDPatternDict)
                    {
                        pattern = new Regex(pattern_batch.Value, RegexOptions.IgnoreCase);
                        match = pattern.Match(id);
                        if (match.Success)
                        {
                            try
                            {
                                found_roll = int.Parse(match.Groups["roll"].ToString());
                                found_batch = pattern_batch.Key;
                                // After a failed check found_batch stays set, but found_roll goes
                                // back to -1, so the test after the loop rejects it.
                                if (DBClient.DoesStudentExists(found_batch.BatchID, found_roll))
                                    break;
                                else
                                    found_roll = -1;
                            }
                            catch
                            {
                            }
                        }
                    }

                    // Needs both a batch and a positive roll; the student index comes from a
                    // second lookup, and if that throws the method returns false.
                    if ((found_batch != null) && (found_roll > 0))
                    {
                        try
                        {
                            student_index = DBClient.GetStudentIndexFromBatchIDAndRoll(found_batch.BatchID, found_roll);
                            batch_id = found_batch.BatchID;
                            roll = found_roll;
                        }
                        catch
                        {
                            student_index = -1;
                        }
                    }
                }
            }
            // Success is judged only by a positive student index.
            return (student_index > 0);
        }
    }
}

/*
 * Checks the SQL Server scripts under 002_MIBENIX/Database against the C# sources of that part.
 * LoadRoutines parses a script with ScriptDom, fails on any parse error and indexes the
 * procedures, functions and table types it creates by name. The test then scans every .cs file
 * under 002_MIBENIX/src line by line for EXEC calls, dbo function calls and table type names. Each
 * match is checked against the script of the database that file uses, and all mismatches are
 * reported together in one assertion.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Xunit;

namespace Enterprise.Tests
{
    /// <summary>
    /// As far as it can be checked here: the schema scripts in 002_MIBENIX/Database parse as T-SQL, and every
    /// procedure, function and table type that part 002 calls or passes is created by the script of the database that
    /// the call goes to.
    /// </summary>
    public class SchemaTests
    {
        /// <summary>
        /// The script names without .sql, which also serve as the keys of the routine tables.
        /// </summary>
        private const string Credentials = "MIBENIXCredentials", Main = "NRCDB";

        // "EXEC dbo.X @a, @b;" and "dbo.F(@a, @b)" as written in the C# sources: the name, and the arguments up to the
        // end of the statement or the closing parenthesis.
        private static readonly Regex ExecCall = new Regex(@"\bEXEC(?:UTE)?\s+\[?dbo\]?\.\[?(?<name>\w+)\]?(?<args>[^;""\\]*)", RegexOptions.IgnoreCase);
        /// <summary>
        /// The lookbehind rejects a dbo. preceded by a word character, dot or bracket, so a name
        /// qualified by a database, or one inside a longer identifier, is not taken as a call. The
        /// arguments may hold no parentheses.
        /// </summary>
        private static readonly Regex FunctionCall = new Regex(@"(?<![\w.\[])\[?dbo\]?\.\[?(?<name>\w+)\]?\s*\((?<args>[^()]*)\)", RegexOptions.IgnoreCase);
        // The table type of a table-valued parameter: TypeName = "dbo.X"; kept among the routines as "TYPE X".
        private static readonly Regex TableType = new Regex(@"\bTypeName\s*=\s*""\[?dbo\]?\.\[?(?<name>\w+)\]?""");

        /// <summary>
        /// Holds what the check needs of a created routine. Required counts the parameters without
        /// a default. Table types are stored with every field left at its default.
        /// </summary>
        private class Routine
        {
            public bool IsProcedure, SetsNoCountOn;
            public int Required, Total;
        }

        private class NoCountFinder : TSqlFragmentVisitor
        {
            public bool Found;
            /// <summary>
            /// Once any SET NOCOUNT ON is seen, Found stays true, even if a later statement turns
            /// the option off.
            /// </summary>
            public override void Visit(PredicateSetStatement node)
            {
                Found |= node.IsOn && (node.Options & SetOptions.NoCount) == SetOptions.NoCount;
            }
        }

        [Fact]
        public void EveryCallOfPart002IsCreatedByTheScriptOfItsDatabaseWithAsManyParameters()
        {
            // Both scripts are parsed first, so a parse error in either fails the test before any
            // source is scanned.
            var scripts = new Dictionary<string, Dictionary<string, Routine>>
            {
                { Credentials, LoadRoutines(Credentials) },
                { Main, LoadRoutines(Main) }
            };
            var faults = new List<string>();
            int held = 0;

            foreach (string file in Directory.GetFiles(Path.Combine(RootFolder, "002_MIBENIX", "src"), "*.cs", SearchOption.AllDirectories))
            {
                // AuC works on the credentials database; DBClient, the settings managers and the data classes on NRCDB.
                string database = Path.GetFileName(file) == "AuC.cs" ? Credentials : Main;
                string[] lines = File.ReadAllLines(file);
                for (int i = 0; i < lines.Length; i++)
                {
                    // A literal \t in a C# string becomes a space, so EXEC followed by an escaped
                    // tab still matches. Other backslashes end an EXEC argument list.
                    string line = lines[i].Replace("\\t", " ");
                    // Only whole-line // comments are skipped; a call in a trailing or block
                    // comment is still checked.
                    if (line.TrimStart().StartsWith("//"))
                        continue;
                    foreach (Match type in TableType.Matches(line))
                        if (!scripts[database].ContainsKey("TYPE " + type.Groups["name"].Value))
                            faults.Add(Path.GetFileName(file) + ":" + (i + 1) + " " + type.Groups["name"].Value + " in " + database + ".sql: no such table type");
                    // EXEC matches are checked as procedures and function-call matches as
                    // functions, so a name found with the wrong kind is reported as missing.
                    var calls = ExecCall.Matches(line).Cast<Match>().Select(m => new { m, IsProcedure = true })
                        .Concat(FunctionCall.Matches(line).Cast<Match>().Select(m => new { m, IsProcedure = false }));
                    foreach (var call in calls)
                    {
                        string name = call.m.Groups["name"].Value, args = call.m.Groups["args"].Value.Trim();
                        // Arguments are counted by commas: "@a, @b" counts 2, and an empty list
                        // counts 0.
                        int passed = args.Length == 0 ? 0 : args.Split(',').Length;
                        string site = Path.GetFileName(file) + ":" + (i + 1) + " " + name + " (" + passed + " arguments) in " + database + ".sql: ";

                        Routine routine;
                        if (!scripts[database].TryGetValue(name, out routine) || routine.IsProcedure != call.IsProcedure)
                        {
                            faults.Add(site + "no such " + (call.IsProcedure ? "procedure" : "function"));
                            continue;
                        }
                        // held counts only the calls resolved to a routine, so the final check
                        // fails if nothing matched the scripts.
                        held++;
                        // Example: three parameters, one with a default, give 2..3, so a call with
                        // 1 or 4 arguments is reported.
                        if (passed < routine.Required || passed > routine.Total)
                            faults.Add(site + "takes " + routine.Required + ".." + routine.Total + " parameters");
                        // This is reported at every resolved call of such a routine, whatever the
                        // call site does with the row count.
                        if (routine.SetsNoCountOn)
                            faults.Add(site + "sets NOCOUNT ON, so its callers cannot count the affected rows");
                    }
                }
            }

            Assert.True(faults.Count == 0, string.Join(Environment.NewLine, faults));
            Assert.True(held > 0, "no call of part 002 was found");
        }

        private static string RootFolder
        {
            get
            {
                var folder = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                // Enterprise.sln must lie in some ancestor of the test output folder; otherwise
                // Parent reaches null and reading FullName throws.
                while (!File.Exists(Path.Combine(folder.FullName, "Enterprise.sln")))
                    folder = folder.Parent;
                return folder.FullName;
            }
        }

        private static TSqlFragment Parse(string database, out IList<ParseError> errors)
        {
            string script = Path.Combine(RootFolder, "002_MIBENIX", "Database", database + ".sql");
            using (var reader = new StreamReader(script))
                return new TSql160Parser(true).Parse(reader, out errors);
        }

        /// <summary>
        /// The procedures, functions and table types that a script creates, by name (SQL Server compares names case-insensitively).
        /// </summary>
        private static Dictionary<string, Routine> LoadRoutines(string database)
        {
            IList<ParseError> errors;
            var script = (TSqlScript)Parse(database, out errors);
            Assert.True(errors.Count == 0, database + ".sql: " + string.Join("; ", errors.Select(e => "line " + e.Line + ": " + e.Message)));

            var routines = new Dictionary<string, Routine>(StringComparer.OrdinalIgnoreCase);
            foreach (TSqlStatement statement in script.Batches.SelectMany(b => b.Statements))
            {
                var type = statement as CreateTypeTableStatement;
                if (type != null)
                    routines["TYPE " + type.Name.BaseIdentifier.Value] = new Routine();
                var procedure = statement as ProcedureStatementBody;
                var function = statement as FunctionStatementBody;
                if (procedure == null && function == null)
                    continue;
                IList<ProcedureParameter> parameters = procedure != null ? procedure.Parameters : function.Parameters;
                var finder = new NoCountFinder();
                // The visitor walks the whole statement, nested blocks included, before the
                // routine is recorded.
                statement.Accept(finder);
                // Only the base name is kept, so a later definition with the same name, in any
                // schema, replaces an earlier one.
                string name = procedure != null ? procedure.ProcedureReference.Name.BaseIdentifier.Value : function.Name.BaseIdentifier.Value;
                // Required counts the parameters with no default value (p.Value is null); Total
                // counts all of them.
                routines[name] = new Routine
                {
                    IsProcedure = procedure != null,
                    SetsNoCountOn = finder.Found,
                    Required = parameters.Count(p => p.Value == null),
                    Total = parameters.Count
                };
            }
            return routines;
        }
    }
}

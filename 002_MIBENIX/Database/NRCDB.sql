/*
    NRCDB.sql - schema of the main database of MIBENIX.API (used by MIBENIX.DB_Manager.DBClient, SettingsManager,
    BatchwiseSettingsManager, ReportSettingsManager, StudentwiseSettingsManager and the Data_Structures classes):
    students, teachers, degrees, courses, batches, curriculum, marks, results, histories, settings.

    Run it once, on an empty database with a case-insensitive collation (e.g. SQL_Latin1_General_CP1_CI_AS; the
    code's own SQL writes table names in more than one case), with
        sqlcmd -S .\SQLEXPRESS -E -d NRCDB -i NRCDB.sql
    or open it in SSMS against that database and execute it (GO separates the batches).

    Keys are the primary keys and identities the code looks rows up by; references between tables are kept by the
    procedures, not by foreign-key constraints. Procedures whose caller tests the affected rows do not SET NOCOUNT ON;
    where the caller reads @@IDENTITY after the EXEC, the new row is the procedure's last identity insert.
*/

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Types                                                                                                           */
/* ---------------------------------------------------------------------------------------------------------------- */

CREATE TYPE dbo.IntArrayType AS TABLE (item int);
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Tables                                                                                                          */
/* ---------------------------------------------------------------------------------------------------------------- */

/* University and department (one row each) ----------------------------------------------------------------------- */

CREATE TABLE dbo.varsity_info
(
    varsity_name                nvarchar(255)   NULL,
    varsity_shortname           nvarchar(100)   NULL,
    varsity_address             nvarchar(500)   NULL,
    varsity_web                 nvarchar(255)   NULL,
    varsity_email               nvarchar(255)   NULL,
    varsity_telephone           nvarchar(100)   NULL,
    varsity_fax                 nvarchar(100)   NULL
);
GO

CREATE TABLE dbo.department_info
(
    department_type             nvarchar(50)    NULL,   -- DepartmentTypes name
    department_id               nvarchar(50)    NULL,
    faculty_id                  nvarchar(50)    NULL,
    department_name             nvarchar(255)   NULL,
    department_shortname        nvarchar(100)   NULL,
    department_fulltitleformat  nvarchar(255)   NULL,
    department_shorttitleformat nvarchar(255)   NULL,
    faculty_name                nvarchar(255)   NULL,
    department_head             int             NULL    -- teachers.id
);
GO

CREATE TABLE dbo.images
(
    image_id                    nvarchar(100)   NOT NULL PRIMARY KEY,
    image                       varbinary(max)  NULL
);
GO

/* Settings -------------------------------------------------------------------------------------------------------- */

CREATE TABLE dbo.settings
(
    settings_group              nvarchar(100)   NOT NULL DEFAULT 'General',
    property                    nvarchar(100)   NOT NULL,
    value                       nvarchar(max)   NULL,
    PRIMARY KEY (settings_group, property)
);
GO

CREATE TABLE dbo.batchwise_settings
(
    batch_id                    int             NOT NULL,
    subkey                      nvarchar(100)   NOT NULL,
    property                    nvarchar(100)   NOT NULL,
    value                       nvarchar(max)   NULL,
    PRIMARY KEY (batch_id, subkey, property)
);
GO

CREATE TABLE dbo.report_settings
(
    report                      nvarchar(100)   NOT NULL,
    subkey                      nvarchar(100)   NOT NULL,
    property                    nvarchar(100)   NOT NULL,
    value                       nvarchar(max)   NULL,
    PRIMARY KEY (report, subkey, property)
);
GO

CREATE TABLE dbo.studentwise_settings
(
    student_index               int             NOT NULL,
    subkey                      nvarchar(100)   NOT NULL,
    property                    nvarchar(100)   NOT NULL,
    value                       nvarchar(max)   NULL,
    PRIMARY KEY (student_index, subkey, property)
);
GO

/* Degrees, courses, grading ---------------------------------------------------------------------------------------- */

CREATE TABLE dbo.degrees
(
    degree_name                     nvarchar(100)   NOT NULL PRIMARY KEY,
    degree_identifier               nvarchar(100)   NULL,
    degree_level                    nvarchar(50)    NULL,
    degree_type                     nvarchar(50)    NULL,
    full_degree_title               nvarchar(255)   NULL,
    abbreviated_degree_title        nvarchar(100)   NULL,
    minimum_credits_required        int             NULL,
    medium_of_instruction           nvarchar(100)   NULL,
    allow_multiple_batches_per_year bit             NULL DEFAULT 0
);
GO

/* version 0 with degree NULL or '' is a course of any degree */
CREATE TABLE dbo.courses
(
    course_id                   nvarchar(100)   NOT NULL,
    version                     int             NOT NULL DEFAULT 0,
    course_title                nvarchar(255)   NULL,
    course_type                 nvarchar(50)    NULL,   -- CourseType name
    course_value                nvarchar(50)    NULL,   -- CourseValue name
    degree                      nvarchar(100)   NULL
);
GO

CREATE TABLE dbo.course_versions
(
    version                     int             NOT NULL,
    degree                      nvarchar(100)   NOT NULL,
    session_from                int             NULL,
    session_to                  int             NULL
);
GO

/* schema_definition: <grade_scale_schema title=".."><grades><grade from=".." to=".." grade_point=".." grade_letter=".."/>... */
CREATE TABLE dbo.grade_scale_schemas
(
    schema_name                 nvarchar(100)   NOT NULL PRIMARY KEY,
    schema_definition           xml             NULL
);
GO

/* policy_definition: <repeat_policy use_repeat_policy=".."><maximum_repeat_policy/><deduct_policy/><fixed_grade_policy/></repeat_policy> */
CREATE TABLE dbo.repeat_policies
(
    policy_name                 nvarchar(100)   NOT NULL PRIMARY KEY,
    policy_definition           xml             NULL
);
GO

/* columns in this order: AddCustomMDSTemplate inserts VALUES(@title, @mds_xml, '') */
CREATE TABLE dbo.custom_mds_templates
(
    title                       nvarchar(255)   NULL,
    mark_distribution_schema    xml             NULL,
    description                 nvarchar(max)   NULL
);
GO

/* Halls, batches ------------------------------------------------------------------------------------------------- */

CREATE TABLE dbo.halls
(
    hall_id                     nvarchar(100)   NOT NULL PRIMARY KEY,
    hall_name                   nvarchar(255)   NULL,
    hall_shortname              nvarchar(100)   NULL,
    hall_for                    nvarchar(10)    NULL    -- 'Male' / 'Female'
);
GO

CREATE TABLE dbo.batches
(
    batch_id                    int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    batch_name                  nvarchar(255)   NULL,
    degree                      nvarchar(100)   NULL,   -- degrees.degree_name
    session_start               int             NULL,   -- year
    custom_session_name         nvarchar(100)   NULL,
    number_of_terms             int             NULL,
    terms_per_year              int             NULL,
    is_current                  bit             NULL DEFAULT 0,
    current_term                int             NULL,
    minimum_credits_required    int             NULL,
    allow_override_student_ids  bit             NULL DEFAULT 0,
    course_version              int             NULL,
    classes_started_on          datetime        NULL,
    classes_ended_on            datetime        NULL,
    final_result_published_on   datetime        NULL,
    is_sealed                   bit             NULL DEFAULT 0,
    student_id_format           nvarchar(255)   NULL,
    extra_identifier            nvarchar(100)   NULL,
    session_identifier_for_id   nvarchar(100)   NULL,
    enable_improvement_option   bit             NULL DEFAULT 0,
    coordinator                 int             NULL,   -- teachers.id
    grade_scale_schema          nvarchar(100)   NULL,   -- grade_scale_schemas.schema_name
    repeat_policy               nvarchar(100)   NULL,   -- repeat_policies.policy_name
    improvement_policy          nvarchar(100)   NULL    -- repeat_policies.policy_name
);
GO

/* term_names: the names joined with '|' */
CREATE TABLE dbo.batches_custom_term_names
(
    batch_id                    int             NOT NULL PRIMARY KEY,
    use_custom_term_names       bit             NULL DEFAULT 0,
    term_names                  nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.batch_term_schedules
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    batch_id                    int             NOT NULL,
    term                        int             NULL,
    event_name                  nvarchar(255)   NULL,
    event_date                  datetime        NULL,
    event_enddate               datetime        NULL,
    tag_color_index             int             NULL DEFAULT 0,
    remarks                     nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.result_visibility_for_students
(
    batch_id                    int             NOT NULL PRIMARY KEY,
    results_visible_upto        int             NULL
);
GO

/* Curriculum ----------------------------------------------------------------------------------------------------- */

/* course_teachers: <course_teachers><course_teacher is_external="..">teacher id</course_teacher>...</course_teachers> */
CREATE TABLE dbo.curriculum
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,   -- curriculum_course_id, AssignedCourse.DB_Index
    batch_id                    int             NOT NULL,
    course_id                   nvarchar(100)   NOT NULL,
    batch_specific_course_title nvarchar(255)   NULL,
    course_teachers             xml             NULL,
    term                        int             NULL,
    credits                     float           NULL,
    credit_hours                float           NULL,
    mark_distribution_schema    xml             NULL,
    is_elective                 bit             NULL DEFAULT 0,
    exam_held                   bit             NULL DEFAULT 0,
    exam_held_on                datetime        NULL,
    remarks                     nvarchar(max)   NULL,
    is_marks_finalized          bit             NULL DEFAULT 0
);
GO

CREATE TABLE dbo.batches_concentrations
(
    concentration_id            int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    batch_id                    int             NOT NULL,
    concentration_name          nvarchar(255)   NULL,
    description                 nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.concentration_curriculum
(
    concentration_id            int             NOT NULL,
    curriculum_course_id        int             NOT NULL    -- curriculum.id
);
GO

CREATE TABLE dbo.students_concentration_membership
(
    student_id                  int             NOT NULL,
    concentration_id            int             NOT NULL
);
GO

CREATE TABLE dbo.students_course_enrollments
(
    curriculum_course_id        int             NOT NULL,   -- curriculum.id
    student_id                  int             NOT NULL,
    is_enrolled                 bit             NULL
);
GO

CREATE TABLE dbo.batches_group_types
(
    group_type_id               int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    batch_id                    int             NOT NULL,
    type_name                   nvarchar(255)   NULL,
    is_mutually_exclusive       bit             NULL DEFAULT 0,
    domain                      nvarchar(100)   NULL,   -- e.g. 'Academic'
    description                 nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.batches_groups
(
    group_id                    int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    group_type_id               int             NOT NULL,
    group_name                  nvarchar(255)   NULL,
    priority                    int             NULL,
    description                 nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.students_group_membership
(
    student_id                  int             NOT NULL,
    group_id                    int             NOT NULL
);
GO

/* Students ------------------------------------------------------------------------------------------------------- */

CREATE TABLE dbo.students
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,   -- student_index, Student.DB_Index
    roll                        int             NULL,
    batch_id                    int             NULL,   -- the batch of admission
    first_name                  nvarchar(100)   NULL,
    last_name                   nvarchar(100)   NULL,
    student_type                nvarchar(50)    NULL,   -- StudentType name
    sex                         nvarchar(10)    NULL,   -- 'Male' / 'Female'
    hall                        nvarchar(100)   NULL,   -- halls.hall_id
    photo                       varbinary(max)  NULL,
    is_active                   bit             NULL DEFAULT 1,
    actual_student_id           nvarchar(100)   NULL,
    degree_completed_on         datetime        NULL
);
GO

CREATE TABLE dbo.students_personal_info
(
    id                          int             NOT NULL PRIMARY KEY,   -- students.id
    father_name                 nvarchar(255)   NULL,
    mother_name                 nvarchar(255)   NULL,
    birthday                    datetime        NULL,
    birthday_certificate        datetime        NULL,
    religion                    nvarchar(50)    NULL,   -- Religions name
    bloodgroup                  nvarchar(20)    NULL,   -- BloodGroups name
    address                     nvarchar(500)   NULL,
    city                        nvarchar(100)   NULL,
    country                     nvarchar(100)   NULL,
    emergency_contact           nvarchar(255)   NULL,
    mobile                      nvarchar(50)    NULL,
    email                       nvarchar(255)   NULL
);
GO

/* activities: the text UpdateOrSaveStudentExtracurricularInfo receives */
CREATE TABLE dbo.students_extracurricular_info
(
    student_id                  int             NOT NULL PRIMARY KEY,   -- students.id
    activities                  nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.readmitters
(
    student_id                  int             NOT NULL,
    batch_id                    int             NOT NULL    -- the batch readmitted into
);
GO

CREATE TABLE dbo.year_droppers
(
    student_id                  int             NOT NULL,
    current_batch_id            int             NOT NULL    -- the batch dropped into
);
GO

CREATE TABLE dbo.year_droppers_records
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    student_id                  int             NOT NULL,
    batch_id                    int             NULL,
    term_from                   int             NULL,
    term_to                     int             NULL,
    dropping_reason             nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.student_notes
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    student_id                  int             NOT NULL,
    note                        nvarchar(max)   NULL,
    [datetime]                  datetime        NULL,
    last_edited                 datetime        NULL
);
GO

CREATE TABLE dbo.previous_academic_records
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    student_id                  int             NOT NULL,
    certificate                 nvarchar(255)   NULL,
    board                       nvarchar(255)   NULL,
    pass_year                   nvarchar(20)    NULL,
    result                      nvarchar(100)   NULL,
    remarks                     nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.internship_trainings
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    type                        nvarchar(100)   NULL,
    institution                 nvarchar(255)   NULL,
    start_date                  datetime        NULL,
    end_date                    datetime        NULL
);
GO

CREATE TABLE dbo.internship_trainings_participants
(
    id                          int             NOT NULL,   -- internship_trainings.id
    student_id                  int             NOT NULL,
    remarks                     nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.theses_projects
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    type                        nvarchar(50)    NULL,   -- ThesisProjectTypes name
    title                       nvarchar(500)   NULL,
    abstract                    nvarchar(max)   NULL,
    supervisor                  int             NULL,   -- teachers.id
    term                        int             NULL,
    remarks                     nvarchar(max)   NULL,
    keywords                    nvarchar(max)   NULL    -- comma-separated
);
GO

/* contributors XML as the callers send it: <contributors><contributor id="student id" faod="True|False"/>...</contributors> */
CREATE TABLE dbo.theses_projects_contributors
(
    id                          int             NOT NULL,   -- theses_projects.id
    student_id                  int             NOT NULL,
    for_award_of_degree         bit             NULL DEFAULT 0
);
GO

/* Marks and histories -------------------------------------------------------------------------------------------- */

/* one row per (student_id, course_id); marks: <mark_elements><mark_element element_type=".." title=".." marks=".."/>... */
CREATE TABLE dbo.marks
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    student_id                  int             NOT NULL,
    course_id                   nvarchar(100)   NOT NULL,
    marks                       xml             NULL,
    remarks                     nvarchar(max)   NULL,
    updated_on                  datetime        NULL,
    updated_by                  nvarchar(100)   NULL,
    input_source                nvarchar(100)   NULL,
    attendance_type             nvarchar(20)    NULL DEFAULT 'Regular',   -- 'Regular' / 'Incourse' / 'Contempt'
    attended                    bit             NULL DEFAULT 1,
    repeat_count                int             NULL DEFAULT 0
);
GO

/* one row per edit of a marks row, holding the row as it was before the edit (see trigger add_to_history_on_edit) */
CREATE TABLE dbo.marks_edit_history
(
    id                              int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    student_id                      int             NOT NULL,
    course_id                       nvarchar(100)   NOT NULL,
    marks                           xml             NULL,
    remarks                         nvarchar(max)   NULL,
    added_on                        datetime        NULL,   -- when the replaced marks were entered
    added_by                        nvarchar(100)   NULL,   -- who entered them
    updated_on                      datetime        NOT NULL DEFAULT GETDATE(),   -- when they were replaced
    input_source                    nvarchar(100)   NULL,
    associated_backlog_history_id   int             NULL    -- backlog_history.id
);
GO

CREATE TABLE dbo.backlog_history
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    student_id                  int             NOT NULL,
    course_id                   nvarchar(100)   NOT NULL,
    backlog_type                nvarchar(50)    NULL,
    backlogged_with             int             NULL,
    remarks                     nvarchar(max)   NULL
);
GO

/* Teachers ------------------------------------------------------------------------------------------------------- */

CREATE TABLE dbo.teachers
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    name                        nvarchar(255)   NULL,
    alias                       nvarchar(100)   NULL,
    sex                         nvarchar(10)    NULL,
    designation                 nvarchar(255)   NULL,
    joining_date                datetime        NULL,
    email                       nvarchar(255)   NULL,
    mobile                      nvarchar(50)    NULL,
    address                     nvarchar(500)   NULL,
    status                      nvarchar(50)    NULL,   -- 'Left' for a teacher who has left
    photo                       varbinary(max)  NULL
);
GO

CREATE TABLE dbo.teachers_external
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    name                        nvarchar(255)   NULL,
    alias                       nvarchar(100)   NULL,
    sex                         nvarchar(10)    NULL,
    designation                 nvarchar(255)   NULL,
    department                  nvarchar(255)   NULL,
    institution                 nvarchar(255)   NULL,
    workplace_shortname         nvarchar(100)   NULL,
    joining_date                datetime        NULL,
    email                       nvarchar(255)   NULL,
    mobile                      nvarchar(50)    NULL,
    address                     nvarchar(500)   NULL,
    status                      nvarchar(50)    NULL,
    photo                       varbinary(max)  NULL
);
GO

/* Exam committees and examiners ---------------------------------------------------------------------------------- */

CREATE TABLE dbo.exam_committee_members
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,   -- the member's RefID
    batch_id                    int             NOT NULL,
    term                        int             NOT NULL,
    member_id                   int             NOT NULL,   -- teachers.id or teachers_external.id
    is_external                 bit             NULL DEFAULT 0,
    role                        nvarchar(20)    NULL,   -- 'Chairman' / 'Member'
    rank                        int             NULL,
    is_finalized                bit             NULL DEFAULT 0
);
GO

CREATE TABLE dbo.exam_committee_member_details
(
    ref                         int             NOT NULL PRIMARY KEY,   -- exam_committee_members.id
    is_tabulator                bit             NULL DEFAULT 0,
    remarks                     nvarchar(max)   NULL,
    has_billed                  bit             NULL DEFAULT 0,
    bill_amount                 float           NULL,
    bill_ref                    nvarchar(100)   NULL,
    billed_on                   datetime        NULL,
    is_paid                     bit             NULL DEFAULT 0,
    payment_amount              float           NULL,
    payment_ref                 nvarchar(100)   NULL,
    paid_on                     datetime        NULL
);
GO

CREATE TABLE dbo.course_examiners
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,   -- the examiner's RefID
    batch_id                    int             NOT NULL,
    course_id                   nvarchar(100)   NOT NULL,
    examiner_order              int             NOT NULL,   -- 1..4
    examiner_id                 int             NOT NULL,   -- teachers.id or teachers_external.id
    is_external                 bit             NULL DEFAULT 0,
    is_finalized                bit             NULL DEFAULT 0
);
GO

CREATE TABLE dbo.course_examiners_details
(
    ref                         int             NOT NULL PRIMARY KEY,   -- course_examiners.id
    qs_type                     int             NULL,
    evaluated_as                int             NULL,
    evaluation_count            int             NULL,
    remarks                     nvarchar(max)   NULL,
    has_billed                  bit             NULL DEFAULT 0,
    bill_amount                 float           NULL,
    bill_ref                    nvarchar(100)   NULL,
    billed_on                   datetime        NULL,
    is_paid                     bit             NULL DEFAULT 0,
    payment_amount              float           NULL,
    payment_ref                 nvarchar(100)   NULL,
    paid_on                     datetime        NULL
);
GO

/* Chronicle ------------------------------------------------------------------------------------------------------ */

CREATE TABLE dbo.chronicles
(
    id                          int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    event_key                   nvarchar(100)   NOT NULL,
    event_data                  nvarchar(max)   NULL,
    description                 nvarchar(max)   NULL,
    event_datetime              datetime        NOT NULL DEFAULT GETDATE()
);
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Trigger                                                                                                         */
/* ---------------------------------------------------------------------------------------------------------------- */

/* An edit of the marks of a marks row keeps the marks as they were in marks_edit_history (DBClient also disables the
   trigger around remarks-only edits). */
CREATE TRIGGER dbo.add_to_history_on_edit ON dbo.marks
AFTER UPDATE
AS
    IF UPDATE(marks)
        INSERT INTO marks_edit_history (student_id, course_id, marks, remarks, added_on, added_by, updated_on, input_source)
        SELECT student_id, course_id, marks, remarks, updated_on, updated_by, GETDATE(), input_source
        FROM deleted
        WHERE marks IS NOT NULL;
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Functions                                                                                                       */
/* ---------------------------------------------------------------------------------------------------------------- */

/*  Each function is created after the functions it calls. The result functions rest on a few rules written once:
    GetResultProcessingFlag, IsThirdExaminerNeededForMarks and CalculateFinalExamMarks (the settings and the final-exam
    rule of ResultProcessingSettings and ResultProcessor), GetCurrentBatchOfStudent (Student.CurrentBatch),
    GetStudentsOfBatch (the student list of DBClient.GetStudentListOfBatch as ResultProcessor asks for it),
    GetCourseOfBatch (the catalogue row of a batch's course) and EvaluateStudentCourse (a student's marks in a course
    against the course's mark distribution schema, by the rules of MarkDistributionSchema, MarkElement, BestOfGroup and
    Attendance). */

/* Settings --------------------------------------------------------------------------------------------------------- */

/* A ResultProcessing flag of the settings table, read as ResultProcessingSettings reads it (ToBool with a default);
   called by GetStudentsOfBatch. */
CREATE FUNCTION dbo.GetResultProcessingFlag (@property nvarchar(100), @default bit)
RETURNS bit
AS
BEGIN
    DECLARE @value nvarchar(max) = (SELECT LTRIM(RTRIM(value)) FROM settings
                                    WHERE settings_group = 'ResultProcessing' AND property = @property);
    RETURN CASE WHEN @value IN ('true', '1') THEN 1 WHEN @value IN ('false', '0') THEN 0 ELSE @default END;
END
GO

/* ResultProcessor.IsThirdExaminerNeeded(ex1, ex2, final_exam_marks) with the settings MinDiffBtn1Ex&2ExToCall3Ex (0.1 to
   0.5, else 0.2) and FinalExaminersMarksComparison ('G': greater, else greater or equal); called by
   CalculateFinalExamMarks and EvaluateStudentCourse. */
CREATE FUNCTION dbo.IsThirdExaminerNeededForMarks (@ex1 float, @ex2 float, @final_exam_marks float)
RETURNS bit
AS
BEGIN
    DECLARE @min_diff float = TRY_CAST((SELECT value FROM settings
                                        WHERE settings_group = 'ResultProcessing' AND property = 'MinDiffBtn1Ex&2ExToCall3Ex') AS float);
    IF @min_diff IS NULL OR @min_diff < 0.1 OR @min_diff > 0.5
        SET @min_diff = 0.2;

    IF (SELECT UPPER(value) FROM settings WHERE settings_group = 'ResultProcessing' AND property = 'FinalExaminersMarksComparison') = 'G'
        RETURN CASE WHEN ABS(@ex1 - @ex2) > @final_exam_marks * @min_diff THEN 1 ELSE 0 END;
    RETURN CASE WHEN ABS(@ex1 - @ex2) >= @final_exam_marks * @min_diff THEN 1 ELSE 0 END;
END
GO

/* ResultProcessor.CalculateFinalExamMarks(final_exam, ex1, ex2, ex3): the examiners' raw marks (NULL where the C# side
   has NaN) converted from @marks to @convert_to; NULL when neither examiner 1 nor 2 gave marks. Called by
   EvaluateStudentCourse. */
CREATE FUNCTION dbo.CalculateFinalExamMarks (@marks float, @convert_to float, @ex1 float, @ex2 float, @ex3 float)
RETURNS float
AS
BEGIN
    DECLARE @c1 float = @ex1 * @convert_to / NULLIF(@marks, 0),
            @c2 float = @ex2 * @convert_to / NULLIF(@marks, 0),
            @c3 float = @ex3 * @convert_to / NULLIF(@marks, 0);

    IF @ex1 IS NULL OR @ex2 IS NULL
        RETURN ISNULL(@c1, @c2);

    IF @ex3 IS NULL OR dbo.IsThirdExaminerNeededForMarks(@ex1, @ex2, @marks) = 0
        RETURN (@c1 + @c2) / 2;

    -- three examiners: the two closer marks are averaged, the upper pair on a tie
    DECLARE @high float, @middle float, @low float;
    SELECT @high = MAX(CASE WHEN n = 1 THEN v END), @middle = MAX(CASE WHEN n = 2 THEN v END), @low = MAX(CASE WHEN n = 3 THEN v END)
    FROM (SELECT v, ROW_NUMBER() OVER (ORDER BY v DESC) AS n FROM (VALUES (@c1), (@c2), (@c3)) AS t(v)) AS sorted;

    RETURN CASE WHEN @high - @middle <= @middle - @low THEN (@high + @middle) / 2 ELSE (@middle + @low) / 2 END;
END
GO

/* University and department ---------------------------------------------------------------------------------------- */

/* DBClient.LoadVarsityInfo (DBClient.QueryExecution.cs) */
CREATE FUNCTION dbo.LoadVarsityInfo ()
RETURNS TABLE
AS
RETURN
    SELECT TOP 1 varsity_name, varsity_shortname, varsity_address, varsity_web, varsity_email, varsity_telephone, varsity_fax
    FROM varsity_info;
GO

/* Department.LoadDepartmentInfo */
CREATE FUNCTION dbo.LoadDepartmentInfo ()
RETURNS TABLE
AS
RETURN
    SELECT TOP 1 department_type, department_id, faculty_id, department_name, department_shortname,
                 department_fulltitleformat, department_shorttitleformat, faculty_name, department_head
    FROM department_info;
GO

/* Grading schemes and repeat policies ----------------------------------------------------------------------------- */

/* DBClient.LoadGradingSchema; reads GradeScaleSchema.ToXML: <grade_scale_schema><grades><grade from to grade_point grade_letter/> */
CREATE FUNCTION dbo.LoadGradingSchema (@schema_name nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT g.value('@from', 'nvarchar(20)') AS range_start,
           g.value('@to', 'nvarchar(20)') AS range_end,
           g.value('@grade_point', 'nvarchar(20)') AS grade_point,
           g.value('@grade_letter', 'nvarchar(20)') AS grade_letter
    FROM grade_scale_schemas s CROSS APPLY s.schema_definition.nodes('/grade_scale_schema/grades/grade') AS x(g)
    WHERE s.schema_name = @schema_name;
GO

/* DBClient.LoadRepeatPolicy; reads RepeatPolicy.ToXML */
CREATE FUNCTION dbo.LoadRepeatPolicy (@policy_name nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT p.value('@use_repeat_policy', 'nvarchar(10)') AS urp,
           p.value('(maximum_repeat_policy/@use_maximum_repeat_policy)[1]', 'nvarchar(10)') AS umrp,
           p.value('(deduct_policy/@use_deduct_policy)[1]', 'nvarchar(10)') AS udp,
           p.value('(fixed_grade_policy/@use_fixed_grade_policy)[1]', 'nvarchar(10)') AS ufgp,
           p.value('(maximum_repeat_policy/@maximum_repeat)[1]', 'nvarchar(20)') AS mrp_mr,
           p.value('(maximum_repeat_policy/@fixed_grade)[1]', 'nvarchar(20)') AS mrp_fg,
           p.value('(maximum_repeat_policy/@maximum_grade)[1]', 'nvarchar(20)') AS mrp_mg,
           p.value('(deduct_policy/@number_to_deduct)[1]', 'nvarchar(20)') AS dp_ntd,
           p.value('(deduct_policy/@maximum_grade)[1]', 'nvarchar(20)') AS dp_mg,
           p.value('(deduct_policy/@fixed_grade_if_F)[1]', 'nvarchar(10)') AS dp_fgif,
           p.value('(deduct_policy/@fixed_grade)[1]', 'nvarchar(20)') AS dp_fg,
           p.value('(deduct_policy/@repeat_if_F)[1]', 'nvarchar(10)') AS dp_rif,
           p.value('(fixed_grade_policy/@fixed_grade)[1]', 'nvarchar(20)') AS fgp_fg
    FROM repeat_policies r CROSS APPLY r.policy_definition.nodes('/repeat_policy') AS x(p)
    WHERE r.policy_name = @policy_name;
GO

/* Students and their batches --------------------------------------------------------------------------------------- */

/* DBClient.GetSessionList (DBClient.AssignedCoursesAndDegrees.cs): 2012 gives '2012-13', as Batch.Session */
CREATE FUNCTION dbo.ToSession (@session_start int)
RETURNS nvarchar(20)
AS
BEGIN
    RETURN CAST(@session_start AS nvarchar(10)) + '-' + RIGHT('0' + CAST((@session_start + 1) % 100 AS nvarchar(2)), 2);
END
GO

/* DBClient.LoadStudentInfo, DBClient.GetStudentListOfBatch; the batch a student is readmitted to, NULL for none */
CREATE FUNCTION dbo.GetReAdmittedBatch (@student_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT MAX(batch_id) FROM readmitters WHERE student_id = @student_id);
END
GO

/* DBClient.LoadStudentInfo, DBClient.GetStudentListOfBatch; the batch a student dropped a year to, NULL for none */
CREATE FUNCTION dbo.GetDroppedBatch (@student_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT MAX(current_batch_id) FROM year_droppers WHERE student_id = @student_id);
END
GO

/* Student.CurrentBatch: the batch dropped to, else readmitted to, else of admission; called by the functions below */
CREATE FUNCTION dbo.GetCurrentBatchOfStudent (@student_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT COALESCE(dbo.GetDroppedBatch(id), dbo.GetReAdmittedBatch(id), batch_id) FROM students WHERE id = @student_id);
END
GO

/* DBClient.GetStudentBatchIDInTerm, WasInTerm, GetStudentResults: the batch of the year-dropping record that covers the
   term, else the current batch */
CREATE FUNCTION dbo.GetStudentBatchIDInTerm (@student_id int, @term int)
RETURNS int
AS
BEGIN
    RETURN ISNULL((SELECT TOP 1 batch_id FROM year_droppers_records
                   WHERE student_id = @student_id AND term_from <= @term AND term_to >= @term
                   ORDER BY id DESC),
                  dbo.GetCurrentBatchOfStudent(@student_id));
END
GO

/* DBClient.WasStudentInTerm */
CREATE FUNCTION dbo.WasInTerm (@batch_id int, @student_id int, @term int)
RETURNS bit
AS
BEGIN
    RETURN CASE WHEN dbo.GetStudentBatchIDInTerm(@student_id, @term) = @batch_id THEN 1 ELSE 0 END;
END
GO

/* DBClient.GetHashtagStudentNoteSearchResults, and the columns DBClient.GetStudentSearchResults reads */
CREATE FUNCTION dbo.BasicStudentInfoTable ()
RETURNS TABLE
AS
RETURN
    SELECT id AS db_index, first_name, last_name, roll, student_type, sex, photo, hall AS hall_id,
           batch_id AS admitted_batch_id, dbo.GetCurrentBatchOfStudent(id) AS current_batch_id, actual_student_id
    FROM students;
GO

/* DBClient.GetTotalStudentCount, LoadBatchSummary: the active students whose current batch it is */
CREATE FUNCTION dbo.GetTotalStudentsOfBatch (@batch_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(*) FROM students WHERE is_active = 1 AND dbo.GetCurrentBatchOfStudent(id) = @batch_id);
END
GO

/* DBClient.GetTotalMaleStudentCount, LoadBatchSummary */
CREATE FUNCTION dbo.GetTotalMaleStudentsOfBatch (@batch_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(*) FROM students WHERE is_active = 1 AND sex = 'Male' AND dbo.GetCurrentBatchOfStudent(id) = @batch_id);
END
GO

/* DBClient.GetTotalFemaleStudentCount, LoadBatchSummary */
CREATE FUNCTION dbo.GetTotalFemaleStudentsOfBatch (@batch_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(*) FROM students WHERE is_active = 1 AND sex = 'Female' AND dbo.GetCurrentBatchOfStudent(id) = @batch_id);
END
GO

/* The active students of a batch in a term (-1: any) as DBClient.GetStudentListOfBatch lists them when ResultProcessor
   asks with the settings IncludeReadmittersTo/From and IncludeYearDroppersTo/From; called by GetCourseResult. */
CREATE FUNCTION dbo.GetStudentsOfBatch (@batch_id int, @term int)
RETURNS TABLE
AS
RETURN
    SELECT s.*
    FROM students s
    WHERE s.is_active = 1 AND (
          (s.batch_id = @batch_id
           AND (dbo.GetResultProcessingFlag('IncludeReadmittersFrom', 0) = 1
                OR s.id NOT IN (SELECT student_id FROM readmitters WHERE batch_id != @batch_id))
           AND (dbo.GetResultProcessingFlag('IncludeYearDroppersFrom', 0) = 1
                OR s.id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id)))
       OR (dbo.GetResultProcessingFlag('IncludeReadmittersTo', 1) = 1
           AND s.id IN (SELECT student_id FROM readmitters WHERE batch_id = @batch_id)
           AND s.id NOT IN (SELECT student_id FROM year_droppers WHERE current_batch_id != @batch_id))
       OR (dbo.GetResultProcessingFlag('IncludeYearDroppersTo', 1) = 1
           AND s.id IN (SELECT student_id FROM year_droppers WHERE current_batch_id = @batch_id)
           AND (@term <= 0 OR @term > (SELECT ISNULL(MAX(term_to), 0) FROM year_droppers_records WHERE student_id = s.id)))
       OR (@term > 0
           AND s.id IN (SELECT student_id FROM year_droppers_records WHERE batch_id = @batch_id AND term_from <= @term AND term_to >= @term)));
GO

/* Student activities: <activities><activity cat="arts|sports">text</activity>...</activities>, the text
   UpdateOrSaveStudentExtracurricularInfo stores; DBClient.LoadStudentsExtraCurricularInfo */
CREATE FUNCTION dbo.GetStudentActivities (@student_id int)
RETURNS TABLE
AS
RETURN
    SELECT a.value('@cat', 'nvarchar(20)') AS cat, a.value('.', 'nvarchar(500)') AS activity
    FROM students_extracurricular_info e
         CROSS APPLY (SELECT TRY_CONVERT(xml, e.activities) AS doc) AS d
         CROSS APPLY d.doc.nodes('/activities/activity') AS x(a)
    WHERE e.student_id = @student_id;
GO

/* Courses and curriculum ------------------------------------------------------------------------------------------- */

/* DBClient.GetCourseVersionOfBatch: the batch's own version, else the course_versions range of its session, else 1 */
CREATE FUNCTION dbo.GetCourseVersionOfBatch (@batch_id int)
RETURNS int
AS
BEGIN
    RETURN (SELECT ISNULL(b.course_version,
                          ISNULL((SELECT TOP 1 v.version FROM course_versions v
                                  WHERE v.degree = b.degree AND b.session_start >= v.session_from AND b.session_start <= v.session_to
                                  ORDER BY v.version DESC), 1))
            FROM batches b WHERE b.batch_id = @batch_id);
END
GO

/* The catalogue row of a batch's course: of the batch's degree and course version, else degree-less, else any row of
   that course ID; called by LoadCurriculum. */
CREATE FUNCTION dbo.GetCourseOfBatch (@batch_id int, @course_id nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT TOP 1 co.course_title, co.course_type, co.course_value, co.version, co.degree
    FROM courses co CROSS JOIN batches b
    WHERE b.batch_id = @batch_id AND co.course_id = @course_id
    ORDER BY CASE WHEN co.degree = b.degree AND co.version = dbo.GetCourseVersionOfBatch(@batch_id) THEN 0
                  WHEN co.degree IS NULL OR co.degree = '' THEN 1
                  ELSE 2 END;
GO

/* DBClient.LoadCurriculum; also the curriculum rows of the functions below */
CREATE FUNCTION dbo.LoadCurriculum (@batch_id int)
RETURNS TABLE
AS
RETURN
    SELECT c.id AS db_index, c.batch_id, c.course_id, ISNULL(c.batch_specific_course_title, co.course_title) AS course_title,
           co.course_type, co.course_value, co.version AS course_version, c.term, c.credits, c.credit_hours, c.is_elective,
           c.exam_held, c.exam_held_on, c.remarks, c.is_marks_finalized, c.course_teachers, c.mark_distribution_schema
    FROM curriculum c OUTER APPLY dbo.GetCourseOfBatch(c.batch_id, c.course_id) co
    WHERE c.batch_id = @batch_id;
GO

/* DBClient.LoadTermCurriculum */
CREATE FUNCTION dbo.LoadTermCurriculum (@batch_id int, @term int)
RETURNS TABLE
AS
RETURN
    SELECT * FROM dbo.LoadCurriculum(@batch_id) WHERE term = @term;
GO

/* DBClient.GetTotalCurriculumCredits */
CREATE FUNCTION dbo.GetTotalBatchCredits (@batch_id int)
RETURNS float
AS
BEGIN
    RETURN (SELECT SUM(credits) FROM curriculum WHERE batch_id = @batch_id);
END
GO

/* DBClient.GetTermCredits */
CREATE FUNCTION dbo.GetBatchTermCredits (@batch_id int, @term int)
RETURNS float
AS
BEGIN
    RETURN (SELECT SUM(credits) FROM curriculum WHERE batch_id = @batch_id AND term = @term);
END
GO

/* DBClient.GetNotAssignedCourses: the courses of the batch's degree and course version (as CountTotalAssignableCourses
   counts them) that its curriculum lacks */
CREATE FUNCTION dbo.GetNotAssignedCourses (@batch_id int)
RETURNS TABLE
AS
RETURN
    SELECT co.course_id, co.course_title, co.course_type, co.course_value
    FROM courses co JOIN batches b ON b.batch_id = @batch_id
    WHERE co.degree = b.degree AND co.version = dbo.GetCourseVersionOfBatch(@batch_id)
      AND co.course_id NOT IN (SELECT course_id FROM curriculum WHERE batch_id = @batch_id);
GO

/* DBClient.IsCourseInCurriculum: whether a batch's curriculum holds that version of the course */
CREATE FUNCTION dbo.IsCourseInCurriculum (@course_id nvarchar(100), @version int)
RETURNS bit
AS
BEGIN
    RETURN CASE WHEN EXISTS (SELECT 1 FROM batches b CROSS APPLY dbo.LoadCurriculum(b.batch_id) c
                             WHERE c.course_id = @course_id AND c.course_version = @version) THEN 1 ELSE 0 END;
END
GO

/* DBClient.GetCurriculumInclusionData: the batches whose curriculum holds that version of the course (@degree NULL: of any degree) */
CREATE FUNCTION dbo.GetCurriculumInclusionData (@course_id nvarchar(100), @version int, @degree nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT b.batch_id, b.batch_name, b.degree, b.session_start, b.custom_session_name, c.db_index AS curriculum_course_id, c.term
    FROM batches b CROSS APPLY dbo.LoadCurriculum(b.batch_id) c
    WHERE c.course_id = @course_id AND c.course_version = @version AND (@degree IS NULL OR b.degree = @degree);
GO

/* DBClient.LoadCourseTeachers, LoadCourseTeachers2, LoadCourseTeachers3; reads AssignedCourse.CourseTeachersToXML
   (remarks: a remarks attribute, if any) */
CREATE FUNCTION dbo.LoadCourseTeachers (@batch_id int, @course_id nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT TRY_CAST(t.value('.', 'nvarchar(50)') AS int) AS teacher_id,
           CAST(CASE WHEN t.value('@is_external', 'nvarchar(10)') IN ('true', '1') THEN 1 ELSE 0 END AS bit) AS is_external,
           t.value('@remarks', 'nvarchar(max)') AS remarks
    FROM curriculum c CROSS APPLY c.course_teachers.nodes('/course_teachers/course_teacher') AS x(t)
    WHERE c.batch_id = @batch_id AND c.course_id = @course_id;
GO

/* DBClient.LoadTeacherCourses: the curriculum courses a teacher teaches, of current batches only if @current_only */
CREATE FUNCTION dbo.LoadTeacherCourses (@index int, @is_external bit, @current_only bit)
RETURNS TABLE
AS
RETURN
    SELECT c.batch_id, c.course_id, c.course_title, c.course_type, c.course_value, c.course_version, c.term, c.credits,
           c.credit_hours, c.course_teachers, c.mark_distribution_schema
    FROM batches b CROSS APPLY dbo.LoadCurriculum(b.batch_id) c
    WHERE (@current_only = 0 OR b.is_current = 1)
      AND EXISTS (SELECT 1 FROM dbo.LoadCourseTeachers(b.batch_id, c.course_id) t
                  WHERE t.teacher_id = @index AND t.is_external = @is_external);
GO

/* Marks and results ------------------------------------------------------------------------------------------------ */

/* DBClient.GetObtainedMarkElements; reads the marks XML <mark_elements><mark_element element_type title marks/> */
CREATE FUNCTION dbo.GetObtainedMarkElements (@student_id int, @course_id nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT e.value('@element_type', 'nvarchar(50)') AS element_type,
           e.value('@title', 'nvarchar(255)') AS title,
           e.value('@marks', 'nvarchar(50)') AS marks
    FROM marks m CROSS APPLY m.marks.nodes('/mark_elements/mark_element') AS x(e)
    WHERE m.student_id = @student_id AND m.course_id = @course_id;
GO

/* A student's marks row of a course, evaluated against the course's mark distribution schema: the marks obtained are
   the sum of the schema's parts (attendance, standalone elements, best-of groups, the final exam), each converted as
   Attendance, MarkElement, BestOfGroup and CalculateFinalExamMarks convert it, NULL when no part has marks; the
   evaluation is incomplete when some part has none (the final exam: examiner 1 or 2). Without a marks row the student
   counts as attended, Regular, not repeated (the marks table's defaults). Called by GetCourseResult and
   GetStudentResults. */
CREATE FUNCTION dbo.EvaluateStudentCourse (@student_id int, @course_id nvarchar(100), @mds xml)
RETURNS @result TABLE (attended bit, repeat_count int, attendance_type nvarchar(20), marks_obtained float NULL,
                       third_examiner_needed bit, incomplete_evaluation bit)
AS
BEGIN
    -- the marks entered (unreadable ones, NaN among them, are not entered)
    DECLARE @entered TABLE (element_type nvarchar(50), title nvarchar(255), marks float);
    INSERT INTO @entered (element_type, title, marks)
    SELECT element_type, title, TRY_CAST(marks AS float) FROM dbo.GetObtainedMarkElements(@student_id, @course_id)
    WHERE TRY_CAST(marks AS float) IS NOT NULL;

    -- the schema's elements, standalone (group_name NULL) and in best-of groups; unreadable ones are left out, as Load does
    DECLARE @elements TABLE (group_name nvarchar(255), element_type nvarchar(50), title nvarchar(255), marks float,
                             convert_to float, converted float);
    INSERT INTO @elements (group_name, element_type, title, marks, convert_to)
    SELECT NULL, x.value('@element_type', 'nvarchar(50)'), x.value('@title', 'nvarchar(255)'),
           TRY_CAST(x.value('@marks', 'nvarchar(50)') AS float), TRY_CAST(x.value('@convert_to', 'nvarchar(50)') AS float)
    FROM @mds.nodes('/mark_distribution/mark_elements/mark_element') AS n(x);
    INSERT INTO @elements (group_name, element_type, title, marks, convert_to)
    SELECT g.value('@group_name', 'nvarchar(255)'), x.value('@element_type', 'nvarchar(50)'), x.value('@title', 'nvarchar(255)'),
           TRY_CAST(x.value('@marks', 'nvarchar(50)') AS float), TRY_CAST(x.value('@convert_to', 'nvarchar(50)') AS float)
    FROM @mds.nodes('/mark_distribution/mark_elements/best_of_group') AS ng(g) CROSS APPLY g.nodes('mark_element') AS n(x);
    DELETE FROM @elements WHERE marks IS NULL OR convert_to IS NULL;

    -- MarkElement.Converted: marks obtained x ConvertTo / Marks (the final exam is converted by CalculateFinalExamMarks)
    UPDATE el SET converted = e.marks * el.convert_to / NULLIF(el.marks, 0)
    FROM @elements el CROSS APPLY (SELECT TOP 1 marks FROM @entered
                                   WHERE element_type = el.element_type AND title = el.title) AS e
    WHERE el.element_type != 'finalexam';

    -- each part of the schema: its converted marks (NULL: none entered) and whether its marks are all in
    DECLARE @parts TABLE (converted float, is_complete bit);

    -- attendance counts when its marks are above 0; it converts to its own marks
    IF TRY_CAST(@mds.value('(/mark_distribution/mark_elements/attendance/@marks)[1]', 'nvarchar(50)') AS float) > 0
        INSERT INTO @parts (converted, is_complete)
        SELECT MAX(marks), CASE WHEN COUNT(*) > 0 THEN 1 ELSE 0 END FROM @entered WHERE element_type = 'attendance';

    INSERT INTO @parts (converted, is_complete)
    SELECT converted, CASE WHEN converted IS NULL THEN 0 ELSE 1 END
    FROM @elements WHERE group_name IS NULL AND element_type != 'finalexam';

    -- BestOfGroup.Converted: the best BestOf (0 or too many: all) converted marks, a missing one as 0, summed (averaged
    -- if DoAverage) and scaled from the best elements' own ConvertTo to the group's ConvertTo (0: left at that scale)
    DECLARE @groups TABLE (group_name nvarchar(255), convert_to float, do_average bit, best_of int, counted int);
    INSERT INTO @groups (group_name, convert_to, do_average, best_of)
    SELECT x.value('@group_name', 'nvarchar(255)'), ISNULL(TRY_CAST(x.value('@convert_to', 'nvarchar(50)') AS float), 0),
           CASE WHEN x.value('@do_average', 'nvarchar(10)') IN ('true', '1') THEN 1 ELSE 0 END,
           ISNULL(TRY_CAST(x.value('@best_of', 'nvarchar(20)') AS int), 0)
    FROM @mds.nodes('/mark_distribution/mark_elements/best_of_group') AS n(x);
    UPDATE g SET counted = CASE WHEN g.best_of > 0 AND g.best_of < e.n THEN g.best_of ELSE e.n END
    FROM @groups g JOIN (SELECT group_name, COUNT(*) AS n FROM @elements GROUP BY group_name) AS e ON e.group_name = g.group_name;

    INSERT INTO @parts (converted, is_complete)
    SELECT CASE WHEN has_marks = 1 AND full_scale > 0
                THEN obtained * (CASE WHEN convert_to > 0 THEN convert_to ELSE full_scale END) / full_scale END,
           has_marks
    FROM (SELECT g.convert_to,
                 MAX(CASE WHEN e.converted IS NULL THEN 0 ELSE 1 END) AS has_marks,
                 SUM(CASE WHEN e.marks_rank <= g.counted THEN ISNULL(e.converted, 0) ELSE 0 END)
                     / CASE WHEN g.do_average = 1 THEN g.counted ELSE 1 END AS obtained,
                 SUM(CASE WHEN e.scale_rank <= g.counted THEN e.convert_to ELSE 0 END)
                     / CASE WHEN g.do_average = 1 THEN g.counted ELSE 1 END AS full_scale
          FROM @groups g
               JOIN (SELECT group_name, convert_to, converted,
                            ROW_NUMBER() OVER (PARTITION BY group_name ORDER BY ISNULL(converted, 0) DESC) AS marks_rank,
                            ROW_NUMBER() OVER (PARTITION BY group_name ORDER BY convert_to DESC) AS scale_rank
                     FROM @elements) AS e ON e.group_name = g.group_name
          GROUP BY g.group_name, g.convert_to, g.do_average, g.counted) AS grp;

    -- the final exam: examiner 1, 2 and 3's raw marks, titled MarkElement.Examiner1Title..Examiner3Title
    DECLARE @third_examiner_needed bit = 0;
    DECLARE @fe_marks float, @fe_convert_to float;
    SELECT TOP 1 @fe_marks = marks, @fe_convert_to = convert_to FROM @elements WHERE group_name IS NULL AND element_type = 'finalexam';
    IF @fe_marks IS NOT NULL
    BEGIN
        DECLARE @ex1 float = (SELECT TOP 1 marks FROM @entered WHERE element_type = 'finalexam' AND title = 'Examiner 1'),
                @ex2 float = (SELECT TOP 1 marks FROM @entered WHERE element_type = 'finalexam' AND title = 'Examiner 2'),
                @ex3 float = (SELECT TOP 1 marks FROM @entered WHERE element_type = 'finalexam' AND title = 'Examiner 3');

        INSERT INTO @parts (converted, is_complete)
        VALUES (dbo.CalculateFinalExamMarks(@fe_marks, @fe_convert_to, @ex1, @ex2, @ex3),
                CASE WHEN @ex1 IS NOT NULL AND @ex2 IS NOT NULL THEN 1 ELSE 0 END);

        IF @ex1 IS NOT NULL AND @ex2 IS NOT NULL AND @ex3 IS NULL
            SET @third_examiner_needed = dbo.IsThirdExaminerNeededForMarks(@ex1, @ex2, @fe_marks);
    END

    DECLARE @attended bit = 1, @repeat_count int = 0, @attendance_type nvarchar(20) = 'Regular';
    SELECT @attended = ISNULL(attended, 1), @repeat_count = ISNULL(repeat_count, 0), @attendance_type = ISNULL(attendance_type, 'Regular')
    FROM marks WHERE student_id = @student_id AND course_id = @course_id;

    INSERT INTO @result (attended, repeat_count, attendance_type, marks_obtained, third_examiner_needed, incomplete_evaluation)
    SELECT @attended, @repeat_count, @attendance_type, SUM(converted), @third_examiner_needed,
           CASE WHEN SUM(converted) IS NOT NULL AND MIN(CAST(is_complete AS int)) = 0 THEN 1 ELSE 0 END
    FROM @parts;

    RETURN;
END
GO

/* DBClient.LoadCourseResults (ResultProcessor.GetCourseResult, GetCourseResultForAnalysis): the course's result of
   each student of the batch in the course's term */
CREATE FUNCTION dbo.GetCourseResult (@batch_id int, @course_id nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT s.id AS student_index, s.batch_id, s.actual_student_id, s.roll, s.hall, s.sex, s.first_name, s.last_name,
           LTRIM(RTRIM(ISNULL(s.first_name, ''))) + ' ' + LTRIM(RTRIM(ISNULL(s.last_name, ''))) AS name,
           r.attended, r.repeat_count, r.attendance_type, r.marks_obtained, r.third_examiner_needed, r.incomplete_evaluation
    FROM curriculum c
         CROSS APPLY dbo.GetStudentsOfBatch(c.batch_id, ISNULL(c.term, -1)) s
         CROSS APPLY dbo.EvaluateStudentCourse(s.id, c.course_id, c.mark_distribution_schema) r
    WHERE c.batch_id = @batch_id AND c.course_id = @course_id;
GO

/* DBClient.LoadCourseMarksTabulation (ResultProcessor.GetCourseMarksTabulation, GetCourseMarksTabulationforQMI) */
CREATE FUNCTION dbo.GetCourseTabulation (@batch_id int, @course_id nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT r.student_index, r.batch_id, r.actual_student_id, r.name, r.roll, r.hall, r.sex, r.marks_obtained, r.repeat_count,
           r.attended, r.attendance_type, r.third_examiner_needed, m.marks AS marks_details
    FROM dbo.GetCourseResult(@batch_id, @course_id) r
         LEFT JOIN marks m ON m.student_id = r.student_index AND m.course_id = @course_id;
GO

/* The results of every course of the batch whose exam is held; called by the three lists below */
CREATE FUNCTION dbo.GetBatchCourseResults (@batch_id int)
RETURNS TABLE
AS
RETURN
    SELECT r.student_index, r.batch_id, r.actual_student_id, r.roll, r.hall, r.sex, r.name, c.course_id, c.course_title, c.term,
           r.attended, r.third_examiner_needed, r.incomplete_evaluation
    FROM dbo.LoadCurriculum(@batch_id) c CROSS APPLY dbo.GetCourseResult(@batch_id, c.course_id) r
    WHERE c.exam_held = 1;
GO

/* DBClient.GetIncompleteEvaluationList (ResultProcessor.GetIncompleteEvaluationList) */
CREATE FUNCTION dbo.GetIncompleteEvaluationList (@batch_id int)
RETURNS TABLE
AS
RETURN
    SELECT student_index, batch_id, actual_student_id, roll, hall, sex, name, course_id, course_title, term
    FROM dbo.GetBatchCourseResults(@batch_id) WHERE attended = 1 AND incomplete_evaluation = 1;
GO

/* DBClient.GetThirdExaminerNeededList (ResultProcessor.GetThirdExaminerNeededList) */
CREATE FUNCTION dbo.GetThirdExaminerNeededList (@batch_id int)
RETURNS TABLE
AS
RETURN
    SELECT student_index, batch_id, actual_student_id, roll, hall, sex, name, course_id, course_title, term
    FROM dbo.GetBatchCourseResults(@batch_id) WHERE attended = 1 AND third_examiner_needed = 1;
GO

/* DBClient.GetExamSkippersList (ResultProcessor.GetExamSkipperList) */
CREATE FUNCTION dbo.GetExamSkippersList (@batch_id int)
RETURNS TABLE
AS
RETURN
    SELECT student_index, batch_id, actual_student_id, roll, hall, sex, name, course_id, course_title, term
    FROM dbo.GetBatchCourseResults(@batch_id) WHERE attended = 0;
GO

/* DBClient.LoadStudentResults (ResultProcessor.GetStudentResults, LoadStudentResults): the student's result in each
   curriculum course of the batch the student was in at the course's term */
CREATE FUNCTION dbo.GetStudentResults (@student_id int)
RETURNS TABLE
AS
RETURN
    SELECT c.db_index AS curriculum_course_index, c.term, c.is_elective, c.course_id, c.course_title, c.course_type,
           c.course_value, c.credits, c.exam_held, r.repeat_count, r.attended, r.attendance_type, r.marks_obtained AS marks,
           r.third_examiner_needed, r.incomplete_evaluation
    FROM batches b
         CROSS APPLY dbo.LoadCurriculum(b.batch_id) c
         CROSS APPLY dbo.EvaluateStudentCourse(@student_id, c.course_id, c.mark_distribution_schema) r
    WHERE b.batch_id = dbo.GetStudentBatchIDInTerm(@student_id, c.term);
GO

/* DBClient.LoadStudentTermResults */
CREATE FUNCTION dbo.GetStudentTermResults (@student_id int, @term int)
RETURNS TABLE
AS
RETURN
    SELECT * FROM dbo.GetStudentResults(@student_id) WHERE term = @term;
GO

/* DBClient.LoadStudentTermRangeResults */
CREATE FUNCTION dbo.GetStudentTermRangeResults (@student_id int, @term_start int, @term_end int)
RETURNS TABLE
AS
RETURN
    SELECT * FROM dbo.GetStudentResults(@student_id) WHERE term >= @term_start AND term <= @term_end;
GO

/* DBClient.GetMarksObtainedFromSchema: the marks obtained in the course, NULL when none */
CREATE FUNCTION dbo.GetMarksObtainedFromSchema (@student_id int, @course_id nvarchar(100))
RETURNS float
AS
BEGIN
    RETURN (SELECT TOP 1 marks FROM dbo.GetStudentResults(@student_id) WHERE course_id = @course_id ORDER BY term DESC);
END
GO

/* DBClient.GetMarksObtained (ResultProcessor.GetMarks): the marks table keeps no total, so the marks are the schema's */
CREATE FUNCTION dbo.GetMarksObtained (@student_id int, @course_id nvarchar(100))
RETURNS float
AS
BEGIN
    RETURN dbo.GetMarksObtainedFromSchema(@student_id, @course_id);
END
GO

/* DBClient.IsThirdExaminerNeeded */
CREATE FUNCTION dbo.IsThirdExaminerNeeded (@student_id int, @course_id nvarchar(100))
RETURNS bit
AS
BEGIN
    RETURN ISNULL((SELECT TOP 1 third_examiner_needed FROM dbo.GetStudentResults(@student_id)
                   WHERE course_id = @course_id ORDER BY term DESC), 0);
END
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Procedures                                                                                                      */
/* ---------------------------------------------------------------------------------------------------------------- */

/* ReportSettingsManager.SaveSettings(report, key, property, value) */
CREATE PROCEDURE dbo.SaveReportSettings @report nvarchar(100), @key nvarchar(100), @property nvarchar(100), @value nvarchar(max)
AS
    UPDATE report_settings SET value = @value WHERE report = @report AND subkey = @key AND property = @property;
    IF @@ROWCOUNT = 0
        INSERT INTO report_settings (report, subkey, property, value) VALUES (@report, @key, @property, @value);
GO

/* DB_Manager.StudentwiseSettingsManager.SaveSettings(student_index, key, property, value) */
CREATE PROCEDURE dbo.SaveStudentwiseSettings @student_index int, @key nvarchar(100), @property nvarchar(100), @value nvarchar(max)
AS
    UPDATE studentwise_settings SET value = @value WHERE student_index = @student_index AND subkey = @key AND property = @property;
    IF @@ROWCOUNT = 0
        INSERT INTO studentwise_settings (student_index, subkey, property, value) VALUES (@student_index, @key, @property, @value);
GO

/* Settings, university, department, images ----------------------------------------------------------------------- */

/* SettingsManager.SetSettings(settings_group, property, value); bool and number values arrive as their text ('1'/'0') */
CREATE PROCEDURE dbo.SaveSettings @settings_group nvarchar(100), @property nvarchar(100), @value nvarchar(max)
AS
    UPDATE settings SET value = @value WHERE settings_group = @settings_group AND property = @property;
    IF @@ROWCOUNT = 0
        INSERT INTO settings (settings_group, property, value) VALUES (@settings_group, @property, @value);
GO

/* BatchwiseSettingsManager.SaveSettings(batch_id, key, property, value) */
CREATE PROCEDURE dbo.SaveBatchwiseSettings @batch_id int, @key nvarchar(100), @property nvarchar(100), @value nvarchar(max)
AS
    UPDATE batchwise_settings SET value = @value WHERE batch_id = @batch_id AND subkey = @key AND property = @property;
    IF @@ROWCOUNT = 0
        INSERT INTO batchwise_settings (batch_id, subkey, property, value) VALUES (@batch_id, @key, @property, @value);
GO

/* DBClient.SetStudentIDFormat(format, extra_identifier, nord, nosd): the four settings its getters read */
CREATE PROCEDURE dbo.SetStudentIDFormat @format nvarchar(255), @extra_identifier nvarchar(100), @nord int, @nosd int
AS
    EXEC dbo.SaveSettings 'General', 'default_student_id_format', @format;
    EXEC dbo.SaveSettings 'General', 'default_student_id_extra_identifier', @extra_identifier;
    EXEC dbo.SaveSettings 'General', 'student_id_format_no_of_roll_digits', @nord;
    EXEC dbo.SaveSettings 'General', 'student_id_format_no_of_session_digits', @nosd;
GO

/* DBClient.SaveVarsityInfo: the one university row, overwritten */
CREATE PROCEDURE dbo.SaveVarsityInfo @v_name nvarchar(255), @v_shortname nvarchar(100), @v_address nvarchar(500), @v_web nvarchar(255),
                                     @v_email nvarchar(255), @v_telephone nvarchar(100), @v_fax nvarchar(100)
AS
    UPDATE varsity_info SET varsity_name = @v_name, varsity_shortname = @v_shortname, varsity_address = @v_address,
                            varsity_web = @v_web, varsity_email = @v_email, varsity_telephone = @v_telephone, varsity_fax = @v_fax;
    IF @@ROWCOUNT = 0
        INSERT INTO varsity_info (varsity_name, varsity_shortname, varsity_address, varsity_web, varsity_email, varsity_telephone,
                                  varsity_fax)
        VALUES (@v_name, @v_shortname, @v_address, @v_web, @v_email, @v_telephone, @v_fax);
GO

/* DBClient.SaveDepartmentInfo and Department.Save: the one department row, overwritten (IDs come as text or as numbers) */
CREATE PROCEDURE dbo.SaveDepartmentInfo @d_type nvarchar(50), @d_name nvarchar(255), @d_shortname nvarchar(100), @d_ftf nvarchar(255),
                                        @d_stf nvarchar(255), @d_id nvarchar(50), @f_name nvarchar(255), @f_id nvarchar(50), @dept_head int
AS
    UPDATE department_info SET department_type = @d_type, department_name = @d_name, department_shortname = @d_shortname,
                               department_fulltitleformat = @d_ftf, department_shorttitleformat = @d_stf, department_id = @d_id,
                               faculty_name = @f_name, faculty_id = @f_id, department_head = @dept_head;
    IF @@ROWCOUNT = 0
        INSERT INTO department_info (department_type, department_name, department_shortname, department_fulltitleformat,
                                     department_shorttitleformat, department_id, faculty_name, faculty_id, department_head)
        VALUES (@d_type, @d_name, @d_shortname, @d_ftf, @d_stf, @d_id, @f_name, @f_id, @dept_head);
GO

/* DBClient.AddImage(image_id, image): adds or replaces the image */
CREATE PROCEDURE dbo.AddImage @image_id nvarchar(100), @image varbinary(max)
AS
    UPDATE images SET image = @image WHERE image_id = @image_id;
    IF @@ROWCOUNT = 0
        INSERT INTO images (image_id, image) VALUES (@image_id, @image);
GO

/* Degrees, courses, grade scales, repeat policies ---------------------------------------------------------------- */

/* DBClient.SaveDegreeInfo */
CREATE PROCEDURE dbo.SaveDegreeInfo @dn nvarchar(100), @di nvarchar(100), @dl nvarchar(50), @dt nvarchar(50), @fdt nvarchar(255),
                                    @adt nvarchar(100), @mcr int, @moi nvarchar(100), @mbpy bit
AS
    INSERT INTO degrees (degree_name, degree_identifier, degree_level, degree_type, full_degree_title, abbreviated_degree_title,
                         minimum_credits_required, medium_of_instruction, allow_multiple_batches_per_year)
    VALUES (@dn, @di, @dl, @dt, @fdt, @adt, @mcr, @moi, @mbpy);
GO

/* DBClient.UpdateDegreeInfo: a new name is carried into the batches, courses and course versions of the degree */
CREATE PROCEDURE dbo.UpdateDegreeInfo @old_dn nvarchar(100), @dn nvarchar(100), @di nvarchar(100), @dl nvarchar(50), @dt nvarchar(50),
                                      @fdt nvarchar(255), @adt nvarchar(100), @mcr int, @moi nvarchar(100), @mbpy bit
AS
    UPDATE degrees SET degree_name = @dn, degree_identifier = @di, degree_level = @dl, degree_type = @dt, full_degree_title = @fdt,
                       abbreviated_degree_title = @adt, minimum_credits_required = @mcr, medium_of_instruction = @moi,
                       allow_multiple_batches_per_year = @mbpy
    WHERE degree_name = @old_dn;
    IF @@ROWCOUNT > 0
    BEGIN
        UPDATE batches SET degree = @dn WHERE degree = @old_dn;
        UPDATE courses SET degree = @dn WHERE degree = @old_dn;
        UPDATE course_versions SET degree = @dn WHERE degree = @old_dn;
    END
GO

/* DBClient.DeleteDegreeInfo */
CREATE PROCEDURE dbo.DeleteDegreeInfo @dn nvarchar(100)
AS
    DELETE FROM degrees WHERE degree_name = @dn;
GO

/* DBClient.SaveCourseInfo and ChangeCourses: adds the catalogue course (course_id, version, degree) or overwrites it */
CREATE PROCEDURE dbo.SaveCourseInfo @cid nvarchar(100), @version int, @c_title nvarchar(255), @c_type nvarchar(50), @c_val nvarchar(50),
                                    @degree nvarchar(100)
AS
    UPDATE courses SET course_title = @c_title, course_type = @c_type, course_value = @c_val
    WHERE course_id = @cid AND version = @version AND ISNULL(degree, '') = ISNULL(@degree, '');
    IF @@ROWCOUNT = 0
        INSERT INTO courses (course_id, version, course_title, course_type, course_value, degree)
        VALUES (@cid, @version, @c_title, @c_type, @c_val, @degree);
GO

/* DBClient.DeleteCourseInfo, ChangeCourses and DeleteCourses: unless forced, only a course that no curriculum includes */
CREATE PROCEDURE dbo.DeleteCourseInfo @course_id nvarchar(100), @version int, @force bit
AS
    IF @force = 1 OR dbo.IsCourseInCurriculum(@course_id, @version) = 0
        DELETE FROM courses WHERE course_id = @course_id AND version = @version;
GO

/* DBClient.AddGradeScaleSchema */
CREATE PROCEDURE dbo.AddGradeScaleSchema @schema_name nvarchar(100), @schema_definition xml
AS
    INSERT INTO grade_scale_schemas (schema_name, schema_definition) VALUES (@schema_name, @schema_definition);
GO

/* DBClient.UpdateGradeScaleSchema: a new name is carried into the batches that use the scale */
CREATE PROCEDURE dbo.UpdateGradeScaleSchema @old_schema_name nvarchar(100), @new_schema_name nvarchar(100), @schema_definition xml
AS
    UPDATE grade_scale_schemas SET schema_name = @new_schema_name, schema_definition = @schema_definition
    WHERE schema_name = @old_schema_name;
    IF @@ROWCOUNT > 0
        UPDATE batches SET grade_scale_schema = @new_schema_name WHERE grade_scale_schema = @old_schema_name;
GO

/* DBClient.AddRepeatPolicy */
CREATE PROCEDURE dbo.AddRepeatPolicy @policy_name nvarchar(100), @policy_definition xml
AS
    INSERT INTO repeat_policies (policy_name, policy_definition) VALUES (@policy_name, @policy_definition);
GO

/* DBClient.UpdateRepeatPolicy: a new name is carried into the batches that use the policy for repeats or improvements */
CREATE PROCEDURE dbo.UpdateRepeatPolicy @old_policy_name nvarchar(100), @new_policy_name nvarchar(100), @policy_definition xml
AS
    UPDATE repeat_policies SET policy_name = @new_policy_name, policy_definition = @policy_definition
    WHERE policy_name = @old_policy_name;
    IF @@ROWCOUNT > 0
    BEGIN
        UPDATE batches SET repeat_policy = @new_policy_name WHERE repeat_policy = @old_policy_name;
        UPDATE batches SET improvement_policy = @new_policy_name WHERE improvement_policy = @old_policy_name;
    END
GO

/* Halls ---------------------------------------------------------------------------------------------------------- */

/* DBClient.SaveHallInfo */
CREATE PROCEDURE dbo.SaveHallInfo @h_id nvarchar(100), @h_name nvarchar(255), @h_sname nvarchar(100), @h_for nvarchar(10)
AS
    INSERT INTO halls (hall_id, hall_name, hall_shortname, hall_for) VALUES (@h_id, @h_name, @h_sname, @h_for);
GO

/* DBClient.UpdateHallInfo: a new hall ID is carried into the students of the hall */
CREATE PROCEDURE dbo.UpdateHallInfo @old_h_id nvarchar(100), @h_id nvarchar(100), @h_name nvarchar(255), @h_sname nvarchar(100),
                                    @h_for nvarchar(10)
AS
    UPDATE halls SET hall_id = @h_id, hall_name = @h_name, hall_shortname = @h_sname, hall_for = @h_for WHERE hall_id = @old_h_id;
    IF @@ROWCOUNT > 0
        UPDATE students SET hall = @h_id WHERE hall = @old_h_id;
GO

/* DBClient.DeleteHallInfo */
CREATE PROCEDURE dbo.DeleteHallInfo @h_id nvarchar(100)
AS
    DELETE FROM halls WHERE hall_id = @h_id;
GO

/* Curriculum ----------------------------------------------------------------------------------------------------- */

/* DBClient.AddCourse and UpdateAssignedCourse (+ @@IDENTITY): the course of the batch is (re)written as a new row, which gets a
   fresh DB_Index; what the call does not pass (elective, exam held, remarks, finalized) and the rows that refer to the old
   DB_Index (concentrations, enrollments) move to the new row. */
CREATE PROCEDURE dbo.AddCourseToCurriculum @batch_id int, @course_id nvarchar(100), @bsct nvarchar(255), @course_teachers xml,
                                           @term int, @credits float, @credit_hours float, @mark_distribution_schema xml
AS
    DECLARE @old_id int = (SELECT id FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id);
    INSERT INTO curriculum (batch_id, course_id, batch_specific_course_title, course_teachers, term, credits, credit_hours,
                            mark_distribution_schema, is_elective, exam_held, exam_held_on, remarks, is_marks_finalized)
    SELECT @batch_id, @course_id, @bsct, @course_teachers, @term, @credits, @credit_hours, @mark_distribution_schema,
           ISNULL(old.is_elective, 0), ISNULL(old.exam_held, 0), old.exam_held_on, old.remarks, ISNULL(old.is_marks_finalized, 0)
    FROM (VALUES (@old_id)) AS new_row (old_id) LEFT JOIN curriculum AS old ON old.id = new_row.old_id;
    DECLARE @new_id int = SCOPE_IDENTITY();
    UPDATE concentration_curriculum SET curriculum_course_id = @new_id WHERE curriculum_course_id = @old_id;
    UPDATE students_course_enrollments SET curriculum_course_id = @new_id WHERE curriculum_course_id = @old_id;
    DELETE FROM curriculum WHERE id = @old_id;
GO

/* DBClient.UpdateCourseTeachers */
CREATE PROCEDURE dbo.UpdateCourseTeachers @batch_id int, @course_id nvarchar(100), @cts xml
AS
    UPDATE curriculum SET course_teachers = @cts WHERE batch_id = @batch_id AND course_id = @course_id;
GO

/* DBClient.SetHasExamHeld */
CREATE PROCEDURE dbo.SetExamHeld @batch_id int, @course_id nvarchar(100), @exam_held bit
AS
    UPDATE curriculum SET exam_held = @exam_held WHERE batch_id = @batch_id AND course_id = @course_id;
GO

/* DBClient.SetExamHeldDate */
CREATE PROCEDURE dbo.SetExamHeldDate @batch_id int, @course_id nvarchar(100), @exam_held_on datetime
AS
    UPDATE curriculum SET exam_held_on = @exam_held_on WHERE batch_id = @batch_id AND course_id = @course_id;
GO

/* DBClient.DeleteCourseFromCurriculum: the course of the batch with its concentration links and enrollments */
CREATE PROCEDURE dbo.DeleteCourseFromCurriculum @batch_id int, @course_id nvarchar(100)
AS
    DELETE FROM concentration_curriculum
    WHERE curriculum_course_id IN (SELECT id FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id);
    DELETE FROM students_course_enrollments
    WHERE curriculum_course_id IN (SELECT id FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id);
    DELETE FROM curriculum WHERE batch_id = @batch_id AND course_id = @course_id;
GO

/* DBClient.ClearCurriculum: every course of the batch with its concentration links and enrollments */
CREATE PROCEDURE dbo.ClearCurriculum @batch_id int
AS
    DELETE FROM concentration_curriculum WHERE curriculum_course_id IN (SELECT id FROM curriculum WHERE batch_id = @batch_id);
    DELETE FROM students_course_enrollments WHERE curriculum_course_id IN (SELECT id FROM curriculum WHERE batch_id = @batch_id);
    DELETE FROM curriculum WHERE batch_id = @batch_id;
GO

/* DBClient.RereferenceCourseID: the batch's course, its examiners and its students' marks and histories take the new course ID */
CREATE PROCEDURE dbo.RereferenceCourseID @old_course_id nvarchar(100), @new_course_id nvarchar(100), @batch_id int
AS
    UPDATE curriculum SET course_id = @new_course_id WHERE batch_id = @batch_id AND course_id = @old_course_id;
    UPDATE course_examiners SET course_id = @new_course_id WHERE batch_id = @batch_id AND course_id = @old_course_id;
    UPDATE marks SET course_id = @new_course_id
    WHERE course_id = @old_course_id AND student_id IN (SELECT id FROM students WHERE batch_id = @batch_id);
    UPDATE marks_edit_history SET course_id = @new_course_id
    WHERE course_id = @old_course_id AND student_id IN (SELECT id FROM students WHERE batch_id = @batch_id);
    UPDATE backlog_history SET course_id = @new_course_id
    WHERE course_id = @old_course_id AND student_id IN (SELECT id FROM students WHERE batch_id = @batch_id);
GO

/* Batches -------------------------------------------------------------------------------------------------------- */

/* DBClient.SaveBatchInfo (+ @@IDENTITY) */
CREATE PROCEDURE dbo.SaveBatchInfo @bn nvarchar(255), @degree nvarchar(100), @ss int, @csn nvarchar(100), @no_of_terms int, @spy int,
                                   @ic bit, @cur_sem int, @cso datetime, @ceo datetime, @frpo datetime, @co int, @mcr int,
                                   @idf nvarchar(255)
AS
    INSERT INTO batches (batch_name, degree, session_start, custom_session_name, number_of_terms, terms_per_year, is_current,
                         current_term, classes_started_on, classes_ended_on, final_result_published_on, coordinator,
                         minimum_credits_required, student_id_format)
    VALUES (@bn, @degree, @ss, @csn, @no_of_terms, @spy, @ic, @cur_sem, @cso, @ceo, @frpo, @co, @mcr, @idf);
GO

/* DBClient.UpdateBatchInfo */
CREATE PROCEDURE dbo.UpdateBatchInfo @bid int, @bn nvarchar(255), @degree nvarchar(100), @ss int, @csn nvarchar(100), @no_of_terms int,
                                     @spy int, @ic bit, @cur_sem int, @cso datetime, @ceo datetime, @frpo datetime, @co int, @mcr int
AS
    UPDATE batches SET batch_name = @bn, degree = @degree, session_start = @ss, custom_session_name = @csn,
                       number_of_terms = @no_of_terms, terms_per_year = @spy, is_current = @ic, current_term = @cur_sem,
                       classes_started_on = @cso, classes_ended_on = @ceo, final_result_published_on = @frpo, coordinator = @co,
                       minimum_credits_required = @mcr
    WHERE batch_id = @bid;
GO

/* DBClient.SealBatch */
CREATE PROCEDURE dbo.SealBatch @bid int
AS
    UPDATE batches SET is_sealed = 1 WHERE batch_id = @bid;
GO

/* DBClient.UnsealBatch */
CREATE PROCEDURE dbo.UnsealBatch @bid int
AS
    UPDATE batches SET is_sealed = 0 WHERE batch_id = @bid;
GO

/* DBClient.SetCourseVersionOfBatch */
CREATE PROCEDURE dbo.SetBatchCourseVersion @bid int, @course_version int
AS
    UPDATE batches SET course_version = @course_version WHERE batch_id = @bid;
GO

/* DBClient.SetBatchGradingScheme */
CREATE PROCEDURE dbo.SetBatchGradingScheme @bid int, @gss nvarchar(100)
AS
    UPDATE batches SET grade_scale_schema = @gss WHERE batch_id = @bid;
GO

/* DBClient.SetBatchRepeatPolicy */
CREATE PROCEDURE dbo.SetBatchRepeatPolicy @bid int, @rp nvarchar(100)
AS
    UPDATE batches SET repeat_policy = @rp WHERE batch_id = @bid;
GO

/* DBClient.SetBatchImprovementOption */
CREATE PROCEDURE dbo.SetBatchImprovementOption @bid int, @is_enabled bit
AS
    UPDATE batches SET enable_improvement_option = @is_enabled WHERE batch_id = @bid;
GO

/* DBClient.SetBatchImprovementPolicy */
CREATE PROCEDURE dbo.SetBatchImprovementPolicy @bid int, @ip nvarchar(100)
AS
    UPDATE batches SET improvement_policy = @ip WHERE batch_id = @bid;
GO

/* DBClient.UpdateBatchStudentIDFormat */
CREATE PROCEDURE dbo.UpdateBatchStudentIDFormat @bid int, @if nvarchar(255), @eid nvarchar(100), @sid nvarchar(100)
AS
    UPDATE batches SET student_id_format = @if, extra_identifier = @eid, session_identifier_for_id = @sid WHERE batch_id = @bid;
GO

/* DBClient.SetCustomTermNames */
CREATE PROCEDURE dbo.SetCustomTermNames @batch_id int, @use bit, @term_names nvarchar(max)
AS
    UPDATE batches_custom_term_names SET use_custom_term_names = @use, term_names = @term_names WHERE batch_id = @batch_id;
    IF @@ROWCOUNT = 0
        INSERT INTO batches_custom_term_names (batch_id, use_custom_term_names, term_names) VALUES (@batch_id, @use, @term_names);
GO

/* DBClient.SetUseCustomTermNames */
CREATE PROCEDURE dbo.SetUseCustomTermNames @batch_id int, @use bit
AS
    UPDATE batches_custom_term_names SET use_custom_term_names = @use WHERE batch_id = @batch_id;
    IF @@ROWCOUNT = 0
        INSERT INTO batches_custom_term_names (batch_id, use_custom_term_names) VALUES (@batch_id, @use);
GO

/* DBClient.SetStudentResultVisibilityUptoTerm */
CREATE PROCEDURE dbo.SetStudentResultVisibilityUptoTerm @batch_id int, @term int
AS
    UPDATE result_visibility_for_students SET results_visible_upto = @term WHERE batch_id = @batch_id;
    IF @@ROWCOUNT = 0
        INSERT INTO result_visibility_for_students (batch_id, results_visible_upto) VALUES (@batch_id, @term);
GO

/* DBClient.DeleteBatchInfo: the batch with what belongs to it (its students are checked for by IsBatchReferencedByStudents) */
CREATE PROCEDURE dbo.DeleteBatchInfo @bid int
AS
    EXEC dbo.ClearCurriculum @bid;
    DELETE FROM exam_committee_member_details WHERE ref IN (SELECT id FROM exam_committee_members WHERE batch_id = @bid);
    DELETE FROM exam_committee_members WHERE batch_id = @bid;
    DELETE FROM course_examiners_details WHERE ref IN (SELECT id FROM course_examiners WHERE batch_id = @bid);
    DELETE FROM course_examiners WHERE batch_id = @bid;
    DELETE FROM students_concentration_membership
    WHERE concentration_id IN (SELECT concentration_id FROM batches_concentrations WHERE batch_id = @bid);
    DELETE FROM batches_concentrations WHERE batch_id = @bid;
    DELETE FROM students_group_membership WHERE group_id IN (SELECT group_id FROM batches_groups WHERE group_type_id IN
                                                             (SELECT group_type_id FROM batches_group_types WHERE batch_id = @bid));
    DELETE FROM batches_groups WHERE group_type_id IN (SELECT group_type_id FROM batches_group_types WHERE batch_id = @bid);
    DELETE FROM batches_group_types WHERE batch_id = @bid;
    DELETE FROM batches_custom_term_names WHERE batch_id = @bid;
    DELETE FROM batch_term_schedules WHERE batch_id = @bid;
    DELETE FROM result_visibility_for_students WHERE batch_id = @bid;
    DELETE FROM batchwise_settings WHERE batch_id = @bid;
    DELETE FROM batches WHERE batch_id = @bid;
GO

/* Students ------------------------------------------------------------------------------------------------------- */

/* DBClient.SaveStudent (+ @@IDENTITY) */
CREATE PROCEDURE dbo.SaveStudentInfo @roll int, @batch_id int, @first_name nvarchar(100), @last_name nvarchar(100),
                                     @student_type nvarchar(50), @hall nvarchar(100), @sex nvarchar(10), @photo varbinary(max),
                                     @dco datetime, @asid nvarchar(100)
AS
    INSERT INTO students (roll, batch_id, first_name, last_name, student_type, hall, sex, photo, degree_completed_on, actual_student_id)
    VALUES (@roll, @batch_id, @first_name, @last_name, @student_type, @hall, @sex, @photo, @dco, @asid);
GO

/* DBClient.UpdateStudent */
CREATE PROCEDURE dbo.UpdateStudentInfo @db_index int, @roll int, @batch_id int, @first_name nvarchar(100), @last_name nvarchar(100),
                                       @student_type nvarchar(50), @hall nvarchar(100), @sex nvarchar(10), @photo varbinary(max),
                                       @dco datetime, @asid nvarchar(100)
AS
    UPDATE students SET roll = @roll, batch_id = @batch_id, first_name = @first_name, last_name = @last_name,
                        student_type = @student_type, hall = @hall, sex = @sex, photo = @photo, degree_completed_on = @dco,
                        actual_student_id = @asid
    WHERE id = @db_index;
GO

/* DBClient.SaveStudentsPersonalInfo */
CREATE PROCEDURE dbo.UpdateOrSaveStudentPersonalInfo @db_index int, @father nvarchar(255), @mother nvarchar(255), @bg nvarchar(20),
                                                     @religion nvarchar(50), @bday datetime, @cbday datetime, @address nvarchar(500),
                                                     @city nvarchar(100), @country nvarchar(100), @email nvarchar(255),
                                                     @mobile nvarchar(50), @ec nvarchar(255)
AS
    IF NOT EXISTS (SELECT id FROM students_personal_info WHERE id = @db_index)
        INSERT INTO students_personal_info (id) VALUES (@db_index);
    UPDATE students_personal_info SET father_name = @father, mother_name = @mother, bloodgroup = @bg, religion = @religion,
                                      birthday = @bday, birthday_certificate = @cbday, address = @address, city = @city,
                                      country = @country, email = @email, mobile = @mobile, emergency_contact = @ec
    WHERE id = @db_index;
GO

/* DBClient.SaveStudentExtracurricularInfo */
CREATE PROCEDURE dbo.UpdateOrSaveStudentExtracurricularInfo @db_index int, @activities nvarchar(max)
AS
    UPDATE students_extracurricular_info SET activities = @activities WHERE student_id = @db_index;
    IF @@ROWCOUNT = 0
        INSERT INTO students_extracurricular_info (student_id, activities) VALUES (@db_index, @activities);
GO

/* DBClient.SetStudentsReadmittedBatch(student_index, batch_id): the one batch the student is readmitted into */
CREATE PROCEDURE dbo.SetStudentsReadmittedBatch1 @s_id int, @b_id int
AS
    UPDATE readmitters SET batch_id = @b_id WHERE student_id = @s_id;
    IF @@ROWCOUNT = 0
        INSERT INTO readmitters (student_id, batch_id) VALUES (@s_id, @b_id);
GO

/* DBClient.SetStudentsReadmittedBatch(student_index, degree, session): the batch of the degree that started in that session */
CREATE PROCEDURE dbo.SetStudentsReadmittedBatch2 @s_id int, @degree nvarchar(100), @session int
AS
    DECLARE @b_id int = (SELECT batch_id FROM batches WHERE degree = @degree AND session_start = @session);
    IF @b_id IS NOT NULL
        EXEC dbo.SetStudentsReadmittedBatch1 @s_id, @b_id;
GO

/* DBClient.SetStudentsDroppedBatch(student_index, batch_id): the one batch the student has dropped into */
CREATE PROCEDURE dbo.SetStudentsDroppedBatch1 @s_id int, @b_id int
AS
    UPDATE year_droppers SET current_batch_id = @b_id WHERE student_id = @s_id;
    IF @@ROWCOUNT = 0
        INSERT INTO year_droppers (student_id, current_batch_id) VALUES (@s_id, @b_id);
GO

/* DBClient.SetStudentsDroppedBatch(student_index, degree, session): the batch of the degree that started in that session */
CREATE PROCEDURE dbo.SetStudentsDroppedBatch2 @s_id int, @degree nvarchar(100), @session int
AS
    DECLARE @b_id int = (SELECT batch_id FROM batches WHERE degree = @degree AND session_start = @session);
    IF @b_id IS NOT NULL
        EXEC dbo.SetStudentsDroppedBatch1 @s_id, @b_id;
GO

/* DBClient.DeleteStudentYearDroppingRecord: the student's year-dropping records of that batch */
CREATE PROCEDURE dbo.DeleteStudentYearDroppingRecord @student_id int, @batch_id int
AS
    DELETE FROM year_droppers_records WHERE student_id = @student_id AND batch_id = @batch_id;
GO

/* DBClient.AddNote (+ @@IDENTITY) */
CREATE PROCEDURE dbo.AddStudentNote @s_id int, @note nvarchar(max), @datetime datetime
AS
    INSERT INTO student_notes (student_id, note, [datetime]) VALUES (@s_id, @note, @datetime);
GO

/* DBClient.UpdateNote */
CREATE PROCEDURE dbo.UpdateStudentNote @id int, @note nvarchar(max), @last_edited datetime
AS
    UPDATE student_notes SET note = @note, last_edited = @last_edited WHERE id = @id;
GO

/* DBClient.AddPreviousAcademicRecord (+ @@IDENTITY) */
CREATE PROCEDURE dbo.AddPreviousAcademicRecord @student_id int, @certificate nvarchar(255), @board nvarchar(255), @pass_year nvarchar(20),
                                               @result nvarchar(100), @remarks nvarchar(max)
AS
    INSERT INTO previous_academic_records (student_id, certificate, board, pass_year, result, remarks)
    VALUES (@student_id, @certificate, @board, @pass_year, @result, @remarks);
GO

/* DBClient.UpdatePreviousAcademicRecord */
CREATE PROCEDURE dbo.UpdatePreviousAcademicRecord @id int, @student_id int, @certificate nvarchar(255), @board nvarchar(255),
                                                  @pass_year nvarchar(20), @result nvarchar(100), @remarks nvarchar(max)
AS
    UPDATE previous_academic_records SET student_id = @student_id, certificate = @certificate, board = @board, pass_year = @pass_year,
                                         result = @result, remarks = @remarks
    WHERE id = @id;
GO

/* DBClient.DeleteStudent(student_index) and DeleteStudent(batch_id, roll): the student with every row that belongs to the student */
CREATE PROCEDURE dbo.DeleteStudent @db_index int
AS
    DELETE FROM students_personal_info WHERE id = @db_index;
    DELETE FROM students_extracurricular_info WHERE student_id = @db_index;
    DELETE FROM studentwise_settings WHERE student_index = @db_index;
    DELETE FROM readmitters WHERE student_id = @db_index;
    DELETE FROM year_droppers WHERE student_id = @db_index;
    DELETE FROM year_droppers_records WHERE student_id = @db_index;
    DELETE FROM student_notes WHERE student_id = @db_index;
    DELETE FROM previous_academic_records WHERE student_id = @db_index;
    DELETE FROM internship_trainings_participants WHERE student_id = @db_index;
    DELETE FROM theses_projects_contributors WHERE student_id = @db_index;
    DELETE FROM students_concentration_membership WHERE student_id = @db_index;
    DELETE FROM students_group_membership WHERE student_id = @db_index;
    DELETE FROM students_course_enrollments WHERE student_id = @db_index;
    DELETE FROM marks WHERE student_id = @db_index;
    DELETE FROM marks_edit_history WHERE student_id = @db_index;
    DELETE FROM backlog_history WHERE student_id = @db_index;
    DELETE FROM students WHERE id = @db_index;
GO

/* DBClient.DeleteAllStudents(batch_id): every student admitted to the batch, each as DeleteStudent deletes one */
CREATE PROCEDURE dbo.DeleteAllStudents @batch_id int
AS
    DECLARE @id int = (SELECT MIN(id) FROM students WHERE batch_id = @batch_id);
    WHILE @id IS NOT NULL
    BEGIN
        EXEC dbo.DeleteStudent @id;
        SET @id = (SELECT MIN(id) FROM students WHERE batch_id = @batch_id AND id > @id);
    END
GO

/* Theses and projects, internships and trainings ----------------------------------------------------------------- */

/* DBClient.SetThesisProjectContributors: the project's contributors become those of the XML (see theses_projects_contributors) */
CREATE PROCEDURE dbo.SetThesisProjectContributors @id int, @contributors xml
AS
    DELETE FROM theses_projects_contributors WHERE id = @id;
    INSERT INTO theses_projects_contributors (id, student_id, for_award_of_degree)
    SELECT @id, contributor.value('@id', 'int'), contributor.value('@faod', 'bit')
    FROM @contributors.nodes('/contributors/contributor') AS list (contributor);
GO

/* DBClient.AddThesisProject: the project and its contributors */
CREATE PROCEDURE dbo.AddThesisProject @type nvarchar(50), @title nvarchar(500), @abstract nvarchar(max), @supervisor int, @term int,
                                      @remarks nvarchar(max), @keywords nvarchar(max), @contributors xml
AS
    INSERT INTO theses_projects (type, title, abstract, supervisor, term, remarks, keywords)
    VALUES (@type, @title, @abstract, @supervisor, @term, @remarks, @keywords);
    DECLARE @id int = SCOPE_IDENTITY();
    EXEC dbo.SetThesisProjectContributors @id, @contributors;
GO

/* DBClient.UpdateThesisProject: the project and its contributors */
CREATE PROCEDURE dbo.UpdateThesisProject @id int, @type nvarchar(50), @title nvarchar(500), @abstract nvarchar(max), @supervisor int,
                                         @term int, @remarks nvarchar(max), @keywords nvarchar(max), @contributors xml
AS
    UPDATE theses_projects SET type = @type, title = @title, abstract = @abstract, supervisor = @supervisor, term = @term,
                               remarks = @remarks, keywords = @keywords
    WHERE id = @id;
    IF @@ROWCOUNT > 0
        EXEC dbo.SetThesisProjectContributors @id, @contributors;
GO

/* DBClient.UpdateThesisProjectAbstract */
CREATE PROCEDURE dbo.UpdateThesisProjectAbstract @id int, @abstract nvarchar(max)
AS
    UPDATE theses_projects SET abstract = @abstract WHERE id = @id;
GO

/* DBClient.DeleteThesisProject: the project and its contributors */
CREATE PROCEDURE dbo.DeleteThesisProject @id int
AS
    DELETE FROM theses_projects_contributors WHERE id = @id;
    DELETE FROM theses_projects WHERE id = @id;
GO

/* DBClient.AddInternshipTraining (+ @@IDENTITY) */
CREATE PROCEDURE dbo.AddInternshipOrTraining @type nvarchar(100), @institution nvarchar(255), @start_date datetime, @end_date datetime
AS
    INSERT INTO internship_trainings (type, institution, start_date, end_date) VALUES (@type, @institution, @start_date, @end_date);
GO

/* DBClient.AddInternshipTrainingParticipant */
CREATE PROCEDURE dbo.AddInternshipOrTrainingParticipant @id int, @student_id int, @remarks nvarchar(max)
AS
    INSERT INTO internship_trainings_participants (id, student_id, remarks) VALUES (@id, @student_id, @remarks);
GO

/* DBClient.AddInternshipTrainingParticipants: one participant row for each student index of @students */
CREATE PROCEDURE dbo.AddInternshipOrTrainingParticipants @id int, @students dbo.IntArrayType READONLY, @remarks nvarchar(max)
AS
    INSERT INTO internship_trainings_participants (id, student_id, remarks) SELECT @id, item, @remarks FROM @students;
GO

/* Marks (one row per student and course; the setters first make sure the row is there) --------------------------- */

/* DBClient.AddEntryInMarksTableIfNotPresent */
CREATE PROCEDURE dbo.AddEntryInMarksTableIfNotPresent @student_id int, @course_id nvarchar(100)
AS
    IF NOT EXISTS (SELECT id FROM marks WHERE student_id = @student_id AND course_id = @course_id)
        INSERT INTO marks (student_id, course_id) VALUES (@student_id, @course_id);
GO

/* DBClient.SetStudentCourseMarks(student_index, course_id, marks, ...); the marks replaced go to the history by the trigger */
CREATE PROCEDURE dbo.SetStudentCourseMarks @student_id int, @course_id nvarchar(100), @marks xml, @remarks nvarchar(max),
                                           @updated_by nvarchar(100), @input_source nvarchar(100)
AS
    EXEC dbo.AddEntryInMarksTableIfNotPresent @student_id, @course_id;
    UPDATE marks SET marks = @marks, remarks = @remarks, updated_on = GETDATE(), updated_by = @updated_by, input_source = @input_source
    WHERE student_id = @student_id AND course_id = @course_id;
GO

/* DBClient.SetStudentCourseMarks(student_index, course_id, has_attended, marks, repeat_count, ...) */
CREATE PROCEDURE dbo.SetStudentCourseMarks3 @student_id int, @course_id nvarchar(100), @attended bit, @marks xml, @repeat_count int,
                                            @remarks nvarchar(max), @updated_by nvarchar(100), @input_source nvarchar(100)
AS
    EXEC dbo.AddEntryInMarksTableIfNotPresent @student_id, @course_id;
    UPDATE marks SET attended = @attended, marks = @marks, repeat_count = @repeat_count, remarks = @remarks, updated_on = GETDATE(),
                     updated_by = @updated_by, input_source = @input_source
    WHERE student_id = @student_id AND course_id = @course_id;
GO

/* DBClient.SetStudentCourseMarks(batch_id, roll, course_id, has_attended, marks, repeat_count, ...): the student found by batch and roll */
CREATE PROCEDURE dbo.SetStudentCourseMarks2 @batch_id int, @roll int, @course_id nvarchar(100), @attended bit, @marks xml,
                                            @repeat_count int, @remarks nvarchar(max), @updated_by nvarchar(100),
                                            @input_source nvarchar(100)
AS
    DECLARE @student_id int = (SELECT id FROM students WHERE batch_id = @batch_id AND roll = @roll);
    IF @student_id IS NOT NULL
        EXEC dbo.SetStudentCourseMarks3 @student_id, @course_id, @attended, @marks, @repeat_count, @remarks, @updated_by, @input_source;
GO

/* DBClient.SetStudentAttendedExam */
CREATE PROCEDURE dbo.SetStudentAttendedExam @student_id int, @course_id nvarchar(100), @attended bit
AS
    EXEC dbo.AddEntryInMarksTableIfNotPresent @student_id, @course_id;
    UPDATE marks SET attended = @attended WHERE student_id = @student_id AND course_id = @course_id;
GO

/* DBClient.SetStudentCourseExamAttendanceType */
CREATE PROCEDURE dbo.SetStudentCourseExamAttendanceType @student_id int, @course_id nvarchar(100), @attnd_type nvarchar(20)
AS
    EXEC dbo.AddEntryInMarksTableIfNotPresent @student_id, @course_id;
    UPDATE marks SET attendance_type = @attnd_type WHERE student_id = @student_id AND course_id = @course_id;
GO

/* DBClient.SetStudentCourseRepeatCount */
CREATE PROCEDURE dbo.SetStudentCourseRepeatCount @student_id int, @course_id nvarchar(100), @rc int
AS
    EXEC dbo.AddEntryInMarksTableIfNotPresent @student_id, @course_id;
    UPDATE marks SET repeat_count = @rc WHERE student_id = @student_id AND course_id = @course_id;
GO

/* DBClient.SetStudentCourseRemarks (called with the history trigger disabled) */
CREATE PROCEDURE dbo.SetStudentCourseRemarks @student_id int, @course_id nvarchar(100), @remarks nvarchar(max)
AS
    UPDATE marks SET remarks = @remarks WHERE student_id = @student_id AND course_id = @course_id;
GO

/* DBClient.DeleteAllBatchMarkEntries: the marks of the batch's students in the batch's courses */
CREATE PROCEDURE dbo.DeleteAllBatchMarkEntries @batch_id int
AS
    DELETE FROM marks
    WHERE student_id IN (SELECT id FROM students WHERE batch_id = @batch_id)
      AND course_id IN (SELECT course_id FROM curriculum WHERE batch_id = @batch_id);
GO

/* Teachers ------------------------------------------------------------------------------------------------------- */

/* DBClient.SaveTeacherInfo (+ @@IDENTITY) */
CREATE PROCEDURE dbo.SaveTeacherInfo @name nvarchar(255), @alias nvarchar(100), @sex nvarchar(10), @designation nvarchar(255),
                                     @joining_date datetime, @email nvarchar(255), @mobile nvarchar(50), @address nvarchar(500),
                                     @photo varbinary(max), @status nvarchar(50)
AS
    INSERT INTO teachers (name, alias, sex, designation, joining_date, email, mobile, address, photo, status)
    VALUES (@name, @alias, @sex, @designation, @joining_date, @email, @mobile, @address, @photo, @status);
GO

/* DBClient.UpdateTeacherInfo */
CREATE PROCEDURE dbo.UpdateTeacherInfo @db_index int, @name nvarchar(255), @alias nvarchar(100), @sex nvarchar(10),
                                       @designation nvarchar(255), @joining_date datetime, @email nvarchar(255), @mobile nvarchar(50),
                                       @address nvarchar(500), @photo varbinary(max), @status nvarchar(50)
AS
    UPDATE teachers SET name = @name, alias = @alias, sex = @sex, designation = @designation, joining_date = @joining_date,
                        email = @email, mobile = @mobile, address = @address, photo = @photo, status = @status
    WHERE id = @db_index;
GO

/* DBClient.DeleteTeacherInfo: the teacher; batches, projects and the department that name the teacher are left with none */
CREATE PROCEDURE dbo.DeleteTeacher @db_index int
AS
    UPDATE batches SET coordinator = NULL WHERE coordinator = @db_index;
    UPDATE theses_projects SET supervisor = NULL WHERE supervisor = @db_index;
    UPDATE department_info SET department_head = NULL WHERE department_head = @db_index;
    DELETE FROM teachers WHERE id = @db_index;
GO

/* DBClient.SaveExternalTeacherInfo (+ @@IDENTITY) */
CREATE PROCEDURE dbo.SaveExternalTeacherInfo @name nvarchar(255), @alias nvarchar(100), @sex nvarchar(10), @designation nvarchar(255),
                                             @dept nvarchar(255), @inst nvarchar(255), @wpsn nvarchar(100), @joining_date datetime,
                                             @email nvarchar(255), @mobile nvarchar(50), @address nvarchar(500),
                                             @photo varbinary(max), @status nvarchar(50)
AS
    INSERT INTO teachers_external (name, alias, sex, designation, department, institution, workplace_shortname, joining_date, email,
                                   mobile, address, photo, status)
    VALUES (@name, @alias, @sex, @designation, @dept, @inst, @wpsn, @joining_date, @email, @mobile, @address, @photo, @status);
GO

/* DBClient.UpdateExternalTeacherInfo */
CREATE PROCEDURE dbo.UpdateExternalTeacherInfo @db_index int, @name nvarchar(255), @alias nvarchar(100), @sex nvarchar(10),
                                               @designation nvarchar(255), @dept nvarchar(255), @inst nvarchar(255),
                                               @wpsn nvarchar(100), @joining_date datetime, @email nvarchar(255),
                                               @mobile nvarchar(50), @address nvarchar(500), @photo varbinary(max),
                                               @status nvarchar(50)
AS
    UPDATE teachers_external SET name = @name, alias = @alias, sex = @sex, designation = @designation, department = @dept,
                                 institution = @inst, workplace_shortname = @wpsn, joining_date = @joining_date, email = @email,
                                 mobile = @mobile, address = @address, photo = @photo, status = @status
    WHERE id = @db_index;
GO

/* Exam committees and course examiners --------------------------------------------------------------------------- */

/* DBClient.SetExamCommitteeMember (+ @@IDENTITY): always a new row, so the caller sees a new RefID; it replaces the person's
   earlier row in the committee and, for a chairman, the earlier chairman */
CREATE PROCEDURE dbo.SetExamCommitteeMember @batch_id int, @term int, @member_id int, @is_external bit, @role nvarchar(20), @rank int
AS
    DELETE FROM exam_committee_member_details WHERE ref IN
        (SELECT id FROM exam_committee_members WHERE batch_id = @batch_id AND term = @term
         AND ((member_id = @member_id AND is_external = @is_external) OR (role = 'Chairman' AND @role = 'Chairman')));
    DELETE FROM exam_committee_members WHERE batch_id = @batch_id AND term = @term
         AND ((member_id = @member_id AND is_external = @is_external) OR (role = 'Chairman' AND @role = 'Chairman'));
    INSERT INTO exam_committee_members (batch_id, term, member_id, is_external, role, rank)
    VALUES (@batch_id, @term, @member_id, @is_external, @role, @rank);
GO

/* DBClient.RemoveExamCommitteeMember */
CREATE PROCEDURE dbo.RemoveExamCommitteeMember @id int
AS
    DELETE FROM exam_committee_member_details WHERE ref = @id;
    DELETE FROM exam_committee_members WHERE id = @id;
GO

/* DBClient.CheckExamCommitteeMemberDetailsTableAffinity */
CREATE PROCEDURE dbo.CheckExamCommitteeMemberDetailsTableAffinity @ref int
AS
    IF NOT EXISTS (SELECT ref FROM exam_committee_member_details WHERE ref = @ref)
        INSERT INTO exam_committee_member_details (ref) VALUES (@ref);
GO

/* DBClient.SetExamCommitteeMemberIsFinalized */
CREATE PROCEDURE dbo.SetExamCommitteeMemberIsFinalized @id int, @is_finalized bit
AS
    UPDATE exam_committee_members SET is_finalized = @is_finalized WHERE id = @id;
GO

/* DBClient.SetExamCommitteeMemberRemarks */
CREATE PROCEDURE dbo.SetExamCommitteeMemberRemarks @id int, @remarks nvarchar(max)
AS
    UPDATE exam_committee_member_details SET remarks = @remarks WHERE ref = @id;
GO

/* DBClient.SetCourseExaminer (+ @@IDENTITY): a new row for the slot (batch, course, order), replacing the examiner it held */
CREATE PROCEDURE dbo.SetCourseExaminer @batch_id int, @course_id nvarchar(100), @examiner_order int, @examiner_id int, @is_external bit
AS
    DELETE FROM course_examiners_details WHERE ref IN
        (SELECT id FROM course_examiners WHERE batch_id = @batch_id AND course_id = @course_id AND examiner_order = @examiner_order);
    DELETE FROM course_examiners WHERE batch_id = @batch_id AND course_id = @course_id AND examiner_order = @examiner_order;
    INSERT INTO course_examiners (batch_id, course_id, examiner_order, examiner_id, is_external)
    VALUES (@batch_id, @course_id, @examiner_order, @examiner_id, @is_external);
GO

/* DBClient.RemoveCourseExaminer */
CREATE PROCEDURE dbo.RemoveCourseExaminer @id int
AS
    DELETE FROM course_examiners_details WHERE ref = @id;
    DELETE FROM course_examiners WHERE id = @id;
GO

/* DBClient.CheckCourseExaminerDetailsTableAffinity */
CREATE PROCEDURE dbo.CheckCourseExaminerDetailsTableAffinity @ref int
AS
    IF NOT EXISTS (SELECT ref FROM course_examiners_details WHERE ref = @ref)
        INSERT INTO course_examiners_details (ref) VALUES (@ref);
GO

/* DBClient.SetCourseExaminerIsFinalized */
CREATE PROCEDURE dbo.SetCourseExaminerIsFinalized @id int, @is_finalized bit
AS
    UPDATE course_examiners SET is_finalized = @is_finalized WHERE id = @id;
GO

/* DBClient.SetCourseExaminerRemarks */
CREATE PROCEDURE dbo.SetCourseExaminerRemarks @id int, @remarks nvarchar(max)
AS
    UPDATE course_examiners_details SET remarks = @remarks WHERE ref = @id;
GO

/* Chronicle ------------------------------------------------------------------------------------------------------ */

/* DBClient.AddEventToChronicle */
CREATE PROCEDURE dbo.AddEventToChronicle @event_key nvarchar(100), @event_data nvarchar(max), @description nvarchar(max)
AS
    INSERT INTO chronicles (event_key, event_data, description) VALUES (@event_key, @event_data, @description);
GO

/* DBClient.AddDistinctEventToChronicle: nothing when the key already holds the same data */
CREATE PROCEDURE dbo.AddDistinctEventToChronicle @event_key nvarchar(100), @event_data nvarchar(max), @description nvarchar(max)
AS
    IF NOT EXISTS (SELECT id FROM chronicles WHERE event_key = @event_key AND event_data = @event_data)
        INSERT INTO chronicles (event_key, event_data, description) VALUES (@event_key, @event_data, @description);
GO

/* DBClient.RemoveEventToChronicle(event_id) */
CREATE PROCEDURE dbo.RemoveEventFromChronicle @id int
AS
    DELETE FROM chronicles WHERE id = @id;
GO

/* DBClient.RemoveEventsToChronicle(event_key, before, keep): the key's events older than @before, but never its newest @keep */
CREATE PROCEDURE dbo.RemoveEventsFromChronicle @event_key nvarchar(100), @before datetime, @keep int
AS
    DELETE FROM chronicles
    WHERE event_key = @event_key AND event_datetime < @before
      AND id NOT IN (SELECT TOP (@keep) id FROM chronicles WHERE event_key = @event_key ORDER BY event_datetime DESC, id DESC);
GO

/* Maintenance ---------------------------------------------------------------------------------------------------- */

/* DBClient.MasterReset: for its key only (compared byte for byte), deletes all data; the settings of group 'DB' (database_version,
   DBSyncKey) stay */
CREATE PROCEDURE dbo.MasterReset @key nvarchar(100)
AS
    IF @key IS NULL OR CONVERT(varbinary(200), @key) <> CONVERT(varbinary(200), N'MASTER_RESET_KEY_PLACEHOLDER')
    BEGIN
        RAISERROR('MasterReset refused: wrong key.', 16, 1);
        RETURN;
    END
    DELETE FROM settings WHERE settings_group <> 'DB';
    DELETE FROM varsity_info; DELETE FROM department_info; DELETE FROM images; DELETE FROM batchwise_settings;
    DELETE FROM report_settings; DELETE FROM studentwise_settings; DELETE FROM chronicles;
    DELETE FROM degrees; DELETE FROM courses; DELETE FROM course_versions; DELETE FROM grade_scale_schemas;
    DELETE FROM repeat_policies; DELETE FROM custom_mds_templates; DELETE FROM halls;
    DELETE FROM batches; DELETE FROM batches_custom_term_names; DELETE FROM batch_term_schedules;
    DELETE FROM result_visibility_for_students; DELETE FROM curriculum; DELETE FROM batches_concentrations;
    DELETE FROM concentration_curriculum; DELETE FROM students_concentration_membership; DELETE FROM students_course_enrollments;
    DELETE FROM batches_group_types; DELETE FROM batches_groups; DELETE FROM students_group_membership;
    DELETE FROM students; DELETE FROM students_personal_info; DELETE FROM students_extracurricular_info; DELETE FROM readmitters;
    DELETE FROM year_droppers; DELETE FROM year_droppers_records; DELETE FROM student_notes; DELETE FROM previous_academic_records;
    DELETE FROM internship_trainings; DELETE FROM internship_trainings_participants; DELETE FROM theses_projects;
    DELETE FROM theses_projects_contributors; DELETE FROM marks; DELETE FROM marks_edit_history; DELETE FROM backlog_history;
    DELETE FROM teachers; DELETE FROM teachers_external; DELETE FROM exam_committee_members;
    DELETE FROM exam_committee_member_details; DELETE FROM course_examiners; DELETE FROM course_examiners_details;
GO

/* DBClient.ShrinkDatabase */
CREATE PROCEDURE dbo.ShrinkDatabase
AS
    DBCC SHRINKDATABASE (0);
GO

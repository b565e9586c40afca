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


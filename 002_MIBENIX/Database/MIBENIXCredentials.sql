/*
    MIBENIXCredentials.sql - schema of the credentials database of MIBENIX.API (used by MIBENIX.DB_Manager.AuC):
    administrators, privileged users, teacher and student accounts, login settings, privileges and the access-event log.

    Run it once, on an empty database with a case-insensitive collation (e.g. SQL_Latin1_General_CP1_CI_AS), with
        sqlcmd -S .\SQLEXPRESS -E -d MIBENIXCredentials -i MIBENIXCredentials.sql
    or open it in SSMS against that database and execute it (GO separates the batches).

    Passwords are kept the way the callers send or hash them:
      administrators, users   : HASHBYTES('MD5', password) - the varchar form for administrators and the nvarchar form for
                                users, as AuC.ResetAdminPassword / AuC.ResetUserPassword hash them;
      teacher_accounts        : HASHBYTES('MD5', password) of the text AuC sends;
      student_accounts        : the text as AuC sends it (already encrypted by the caller).
    Procedures that AuC judges by the affected rows do not SET NOCOUNT ON.
*/

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Types                                                                                                           */
/* ---------------------------------------------------------------------------------------------------------------- */

/* AuC.DeleteUnreferencedTeacherAccounts / DeleteUnreferencedStudentAccounts: the indices to keep */
CREATE TYPE dbo.IntArrayType AS TABLE (item int);
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Tables                                                                                                          */
/* ---------------------------------------------------------------------------------------------------------------- */

CREATE TABLE dbo.administrators
(
    admin_id        nvarchar(100)   NOT NULL PRIMARY KEY,
    password        varbinary(16)   NULL,
    screen_name     nvarchar(255)   NULL,
    avatar          varbinary(max)  NULL,
    enabled         bit             NOT NULL DEFAULT 1,
    is_super_admin  bit             NOT NULL DEFAULT 0
);
GO

/* privileges: XML <privileges><privilege>privilege_id</privilege>...</privileges>, as AddUser / SetUserPrivileges send it */
CREATE TABLE dbo.users
(
    user_id         nvarchar(100)   NOT NULL PRIMARY KEY,
    password        varbinary(16)   NULL,
    screen_name     nvarchar(255)   NULL,
    avatar          varbinary(max)  NULL,
    enabled         bit             NOT NULL DEFAULT 1,
    privileges      xml             NULL
);
GO

CREATE TABLE dbo.settings
(
    property        nvarchar(100)   NOT NULL PRIMARY KEY,
    value           nvarchar(max)   NULL
);
GO

CREATE TABLE dbo.teacher_accounts
(
    teacher_index   int             NOT NULL PRIMARY KEY,   -- teachers.id in the main database
    password        varbinary(16)   NULL,
    enabled         bit             NOT NULL DEFAULT 1
);
GO

CREATE TABLE dbo.student_accounts
(
    student_index   int             NOT NULL PRIMARY KEY,   -- students.id in the main database
    password        nvarchar(500)   NULL,
    enabled         bit             NOT NULL DEFAULT 1
);
GO

/* privileges of the teacher and the student group: group_name 'teacher' or 'student' (the first argument of SetPrivileges) */
CREATE TABLE dbo.group_privileges
(
    group_name      nvarchar(20)    NOT NULL PRIMARY KEY,
    privileges      xml             NULL
);
GO

CREATE TABLE dbo.access_events
(
    id              int IDENTITY(1,1) NOT NULL PRIMARY KEY,
    event_time      datetime        NOT NULL DEFAULT GETDATE(),
    event_type      nvarchar(100)   NULL,
    user_type       nvarchar(100)   NULL,
    user_id         nvarchar(100)   NULL,
    device_info     nvarchar(max)   NULL,
    extra_info      nvarchar(max)   NULL
);
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Procedures                                                                                                      */
/* ---------------------------------------------------------------------------------------------------------------- */

CREATE PROCEDURE dbo.SaveSettings @property nvarchar(100), @value nvarchar(max)
AS
    UPDATE settings SET value = @value WHERE property = @property;
    IF @@ROWCOUNT = 0
        INSERT INTO settings (property, value) VALUES (@property, @value);
GO

CREATE PROCEDURE dbo.SetUserLoginAbility @login_enabled nvarchar(10)
AS
    EXEC dbo.SaveSettings 'is_user_login_enabled', @login_enabled;
GO

CREATE PROCEDURE dbo.SetTeacherLoginAbility @login_enabled nvarchar(10)
AS
    EXEC dbo.SaveSettings 'is_teacher_login_enabled', @login_enabled;
GO

CREATE PROCEDURE dbo.SetStudentLoginAbility @login_enabled nvarchar(10)
AS
    EXEC dbo.SaveSettings 'is_student_login_enabled', @login_enabled;
GO

/* Administrators ------------------------------------------------------------------------------------------------- */

CREATE PROCEDURE dbo.AddAdministrator @admin_id nvarchar(100), @password varchar(100), @screen_name nvarchar(255)
AS
    INSERT INTO administrators (admin_id, password, screen_name)
    VALUES (@admin_id, HASHBYTES('MD5', @password), @screen_name);
GO

CREATE PROCEDURE dbo.ChangeAdminCredentials @old_admin_id nvarchar(100), @old_password varchar(100),
                                            @new_admin_id nvarchar(100), @new_password varchar(100)
AS
    UPDATE administrators SET admin_id = @new_admin_id, password = HASHBYTES('MD5', @new_password)
    WHERE admin_id = @old_admin_id AND password = HASHBYTES('MD5', @old_password);
GO

CREATE PROCEDURE dbo.ChangeAdminID @old_admin_id nvarchar(100), @new_admin_id nvarchar(100)
AS
    UPDATE administrators SET admin_id = @new_admin_id WHERE admin_id = @old_admin_id;
GO

CREATE PROCEDURE dbo.ChangeAdminPassword @admin_id nvarchar(100), @old_password varchar(100), @new_password varchar(100)
AS
    UPDATE administrators SET password = HASHBYTES('MD5', @new_password)
    WHERE admin_id = @admin_id AND password = HASHBYTES('MD5', @old_password);
GO

CREATE PROCEDURE dbo.ChangeAdminStatus @admin_id nvarchar(100), @enabled bit
AS
    UPDATE administrators SET enabled = @enabled WHERE admin_id = @admin_id;
GO

CREATE PROCEDURE dbo.SetAdminScreenName @admin_id nvarchar(100), @screen_name nvarchar(255)
AS
    UPDATE administrators SET screen_name = @screen_name WHERE admin_id = @admin_id;
GO

CREATE PROCEDURE dbo.SetAdminAvatar @admin_id nvarchar(100), @avatar varbinary(max)
AS
    UPDATE administrators SET avatar = @avatar WHERE admin_id = @admin_id;
GO

/* Privileged users ----------------------------------------------------------------------------------------------- */

CREATE PROCEDURE dbo.AddUser @user_id nvarchar(100), @password nvarchar(100), @screen_name nvarchar(255), @privileges xml
AS
    INSERT INTO users (user_id, password, screen_name, privileges)
    VALUES (@user_id, HASHBYTES('MD5', @password), @screen_name, @privileges);
GO

CREATE PROCEDURE dbo.ChangeUserCredentials @old_user_id nvarchar(100), @old_password nvarchar(100),
                                           @new_user_id nvarchar(100), @new_password nvarchar(100)
AS
    UPDATE users SET user_id = @new_user_id, password = HASHBYTES('MD5', @new_password)
    WHERE user_id = @old_user_id AND password = HASHBYTES('MD5', @old_password);
GO

CREATE PROCEDURE dbo.ChangeUserID @old_user_id nvarchar(100), @new_user_id nvarchar(100)
AS
    UPDATE users SET user_id = @new_user_id WHERE user_id = @old_user_id;
GO

CREATE PROCEDURE dbo.ChangeUserPassword @user_id nvarchar(100), @old_password nvarchar(100), @new_password nvarchar(100)
AS
    UPDATE users SET password = HASHBYTES('MD5', @new_password)
    WHERE user_id = @user_id AND password = HASHBYTES('MD5', @old_password);
GO

CREATE PROCEDURE dbo.ChangeUserStatus @user_id nvarchar(100), @enabled bit
AS
    UPDATE users SET enabled = @enabled WHERE user_id = @user_id;
GO

CREATE PROCEDURE dbo.SetUserScreenName @user_id nvarchar(100), @screen_name nvarchar(255)
AS
    UPDATE users SET screen_name = @screen_name WHERE user_id = @user_id;
GO

CREATE PROCEDURE dbo.SetUserAvatar @user_id nvarchar(100), @avatar varbinary(max)
AS
    UPDATE users SET avatar = @avatar WHERE user_id = @user_id;
GO

CREATE PROCEDURE dbo.SetUserPrivileges @user_id nvarchar(100), @privileges xml
AS
    UPDATE users SET privileges = @privileges WHERE user_id = @user_id;
GO

/* Teacher and student groups ------------------------------------------------------------------------------------- */

CREATE PROCEDURE dbo.SetPrivileges @group_name nvarchar(20), @privileges xml
AS
    UPDATE group_privileges SET privileges = @privileges WHERE group_name = @group_name;
    IF @@ROWCOUNT = 0
        INSERT INTO group_privileges (group_name, privileges) VALUES (@group_name, @privileges);
GO

/* Teacher accounts ----------------------------------------------------------------------------------------------- */

CREATE PROCEDURE dbo.AddTeacherAccount @index int, @password nvarchar(100)
AS
    INSERT INTO teacher_accounts (teacher_index, password) VALUES (@index, HASHBYTES('MD5', @password));
GO

CREATE PROCEDURE dbo.ChangeTeacherPassword @index int, @old_password nvarchar(100), @new_password nvarchar(100)
AS
    UPDATE teacher_accounts SET password = HASHBYTES('MD5', @new_password)
    WHERE teacher_index = @index AND password = HASHBYTES('MD5', @old_password);
GO

CREATE PROCEDURE dbo.ResetTeacherPassword @index int, @password nvarchar(100)
AS
    UPDATE teacher_accounts SET password = HASHBYTES('MD5', @password) WHERE teacher_index = @index;
GO

CREATE PROCEDURE dbo.ChangeTeacherStatus @index int, @enabled bit
AS
    UPDATE teacher_accounts SET enabled = @enabled WHERE teacher_index = @index;
GO

/* Student accounts (passwords arrive encrypted and are stored as they come) --------------------------------------- */

CREATE PROCEDURE dbo.AddStudentAccount @index int, @password nvarchar(500)
AS
    INSERT INTO student_accounts (student_index, password) VALUES (@index, @password);
GO

CREATE PROCEDURE dbo.ChangeStudentPassword @index int, @old_password nvarchar(500), @new_password nvarchar(500)
AS
    UPDATE student_accounts SET password = @new_password
    WHERE student_index = @index AND password = @old_password;
GO

CREATE PROCEDURE dbo.ResetStudentPassword @index int, @password nvarchar(500)
AS
    UPDATE student_accounts SET password = @password WHERE student_index = @index;
GO

CREATE PROCEDURE dbo.ChangeStudentStatus @index int, @enabled bit
AS
    UPDATE student_accounts SET enabled = @enabled WHERE student_index = @index;
GO

/* Access-event log ----------------------------------------------------------------------------------------------- */

CREATE PROCEDURE dbo.AddEventToLog @et nvarchar(100), @ut nvarchar(100), @uid nvarchar(100), @di nvarchar(max), @ei nvarchar(max)
AS
    INSERT INTO access_events (event_type, user_type, user_id, device_info, extra_info)
    VALUES (@et, @ut, @uid, @di, @ei);
GO

/* ---------------------------------------------------------------------------------------------------------------- */
/*  Functions                                                                                                       */
/* ---------------------------------------------------------------------------------------------------------------- */

/*  The Verify* functions answer 'OK' for a matching, enabled account, 'DISABLED' for a matching, disabled one and
    'INVALID' for an unknown ID or a wrong password. */

CREATE FUNCTION dbo.VerifyAdmin (@admin_id nvarchar(100), @password varchar(100))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @enabled bit = (SELECT enabled FROM administrators
                            WHERE admin_id = @admin_id AND password = HASHBYTES('MD5', @password));
    RETURN CASE WHEN @enabled IS NULL THEN 'INVALID' WHEN @enabled = 1 THEN 'OK' ELSE 'DISABLED' END;
END
GO

CREATE FUNCTION dbo.VerifySuperAdmin (@admin_id nvarchar(100), @password varchar(100))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @enabled bit = (SELECT enabled FROM administrators
                            WHERE admin_id = @admin_id AND password = HASHBYTES('MD5', @password) AND is_super_admin = 1);
    RETURN CASE WHEN @enabled IS NULL THEN 'INVALID' WHEN @enabled = 1 THEN 'OK' ELSE 'DISABLED' END;
END
GO

CREATE FUNCTION dbo.VerifyUser (@user_id nvarchar(100), @password nvarchar(100))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @enabled bit = (SELECT enabled FROM users
                            WHERE user_id = @user_id AND password = HASHBYTES('MD5', @password));
    RETURN CASE WHEN @enabled IS NULL THEN 'INVALID' WHEN @enabled = 1 THEN 'OK' ELSE 'DISABLED' END;
END
GO

CREATE FUNCTION dbo.VerifyTeacher (@teacher_index int, @password nvarchar(100))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @enabled bit = (SELECT enabled FROM teacher_accounts
                            WHERE teacher_index = @teacher_index AND password = HASHBYTES('MD5', @password));
    RETURN CASE WHEN @enabled IS NULL THEN 'INVALID' WHEN @enabled = 1 THEN 'OK' ELSE 'DISABLED' END;
END
GO

CREATE FUNCTION dbo.VerifyStudent (@student_index int, @password nvarchar(500))
RETURNS nvarchar(10)
AS
BEGIN
    DECLARE @enabled bit = (SELECT enabled FROM student_accounts
                            WHERE student_index = @student_index AND password = @password);
    RETURN CASE WHEN @enabled IS NULL THEN 'INVALID' WHEN @enabled = 1 THEN 'OK' ELSE 'DISABLED' END;
END
GO

CREATE FUNCTION dbo.LoadUserPrivileges (@user_id nvarchar(100))
RETURNS TABLE
AS
RETURN
    SELECT p.value('.', 'nvarchar(100)') AS privilege
    FROM users CROSS APPLY privileges.nodes('//privilege') AS x(p)
    WHERE user_id = @user_id;
GO

CREATE FUNCTION dbo.LoadTeachersPrivileges ()
RETURNS TABLE
AS
RETURN
    SELECT p.value('.', 'nvarchar(100)') AS privilege
    FROM group_privileges CROSS APPLY privileges.nodes('//privilege') AS x(p)
    WHERE group_name = 'teacher';
GO

CREATE FUNCTION dbo.LoadStudentsPrivileges ()
RETURNS TABLE
AS
RETURN
    SELECT p.value('.', 'nvarchar(100)') AS privilege
    FROM group_privileges CROSS APPLY privileges.nodes('//privilege') AS x(p)
    WHERE group_name = 'student';
GO

/*  Event filters: an empty, NULL or 'All' event type, user type or user ID matches every event; @df..@dt bounds the
    event time. LoadEventLog returns the newest first, 100 a page (@pn = 1, 2, ...); @pn = 0 returns all. */

CREATE FUNCTION dbo.CountEventLog (@et nvarchar(100), @ut nvarchar(100), @uid nvarchar(100), @df datetime, @dt datetime)
RETURNS int
AS
BEGIN
    RETURN (SELECT COUNT(*) FROM access_events
            WHERE (ISNULL(@et, '') IN ('', 'All') OR event_type = @et)
              AND (ISNULL(@ut, '') IN ('', 'All') OR user_type = @ut)
              AND (ISNULL(@uid, '') IN ('', 'All') OR user_id = @uid)
              AND event_time BETWEEN @df AND @dt);
END
GO

CREATE FUNCTION dbo.LoadEventLog (@et nvarchar(100), @ut nvarchar(100), @uid nvarchar(100), @df datetime, @dt datetime, @pn int)
RETURNS TABLE
AS
RETURN
    SELECT event_time, event_type, user_type, user_id, device_info, extra_info
    FROM (SELECT *, ROW_NUMBER() OVER (ORDER BY event_time DESC, id DESC) AS row_no
          FROM access_events
          WHERE (ISNULL(@et, '') IN ('', 'All') OR event_type = @et)
            AND (ISNULL(@ut, '') IN ('', 'All') OR user_type = @ut)
            AND (ISNULL(@uid, '') IN ('', 'All') OR user_id = @uid)
            AND event_time BETWEEN @df AND @dt) AS e
    WHERE @pn <= 0 OR row_no BETWEEN (@pn - 1) * 100 + 1 AND @pn * 100;
GO

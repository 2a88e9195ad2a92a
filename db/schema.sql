-- Tables and stored procedures of one account's database (SQL Server). Batches are separated by
-- lines holding GO. Kept to SQL that SQLite also runs, so the stand-in in stubs/SqlServer runs it.

CREATE TABLE MRUList (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    EmpId BIGINT NOT NULL,
    Details NVARCHAR(200),
    ModeId BIGINT NOT NULL,
    FuncId NVARCHAR(50),
    ADate DATETIME NOT NULL
);
CREATE TABLE Country (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    Country_Name NVARCHAR(64) NOT NULL
);
CREATE TABLE Currency (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    Currency_Code NVARCHAR(10) NOT NULL,
    Currency_Name NVARCHAR(50) NOT NULL
);
-- StartDate is text "day,MonthName", such as "1,April".
CREATE TABLE LeaveSetting (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    StartDate NVARCHAR(20) NOT NULL,
    LeaveYear INT NOT NULL
);
-- TimeZones is the display text, such as "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi";
-- TimeZonesId the system zone id, such as "India Standard Time".
CREATE TABLE TimeZoneMaster (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    TimeZones NVARCHAR(100) NOT NULL,
    TimeZonesId NVARCHAR(100) NOT NULL
);
CREATE TABLE Branch (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    BranchName NVARCHAR(100) NOT NULL,
    TimeZoneId BIGINT NOT NULL REFERENCES TimeZoneMaster (Id)
);
CREATE TABLE MobileErrorLog (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    EmpId BIGINT NOT NULL,
    ErrorDateTime DATETIME NOT NULL,
    Message NVARCHAR(200)
);
CREATE TABLE ApprovalFlow (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    ApprovalName NVARCHAR(50) NOT NULL,
    Status TINYINT NOT NULL,
    CreatedBy BIGINT,
    CreatedOn DATETIME
);
CREATE TABLE JobRole (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    RoleName NVARCHAR(50) NOT NULL
);
-- DateFormat is "dd/mm/yyyy" or "mm/dd/yyyy".
CREATE TABLE LocaleMaster (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    DateFormat NVARCHAR(20) NOT NULL
);
CREATE TABLE CompanyMaster (
    Id BIGINT IDENTITY(1,1) PRIMARY KEY,
    CompanyName NVARCHAR(100),
    LocaleId BIGINT REFERENCES LocaleMaster (Id)
);
GO
CREATE PROCEDURE spGetRoleMRUList @vEmpId BIGINT
AS
    SELECT Id, EmpId, Details, ModeId, FuncId, ADate FROM MRUList WHERE EmpId = @vEmpId;
GO
CREATE PROCEDURE spCheckRoleMRUList @vEmpId BIGINT, @ModuleId BIGINT, @FunctionId NVARCHAR(50)
AS
    SELECT Id FROM MRUList WHERE EmpId = @vEmpId AND ModeId = @ModuleId AND FuncId = @FunctionId;
GO
CREATE PROCEDURE spAddMRUList @vEmpId BIGINT, @vDetails NVARCHAR(200), @vModeId BIGINT, @vFuncId NVARCHAR(50), @ADate DATETIME
AS
    INSERT INTO MRUList (EmpId, Details, ModeId, FuncId, ADate) VALUES (@vEmpId, @vDetails, @vModeId, @vFuncId, @ADate);
GO
CREATE PROCEDURE spDeleteMRUList @Id BIGINT
AS
    DELETE FROM MRUList WHERE Id = @Id;
GO
CREATE PROCEDURE spUpdateMRUList @Id BIGINT, @vEmpId BIGINT, @vDetails NVARCHAR(200), @vModeId BIGINT, @vFuncId NVARCHAR(50), @ADate DATETIME
AS
    UPDATE MRUList SET EmpId = @vEmpId, Details = @vDetails, ModeId = @vModeId, FuncId = @vFuncId, ADate = @ADate WHERE Id = @Id;
GO
CREATE PROCEDURE spGetCountryName @ConName NVARCHAR(64)
AS
    SELECT Id, Country_Name FROM Country WHERE Country_Name LIKE CONCAT(@ConName, '%');
GO
CREATE PROCEDURE spGetCurrencyListLike @vLike NVARCHAR(50)
AS
    SELECT Id, Currency_Code, Currency_Name FROM Currency WHERE Currency_Name LIKE CONCAT('%', @vLike, '%');
GO
CREATE PROCEDURE spFindLeaveDate
AS
    SELECT StartDate, LeaveYear FROM LeaveSetting;
GO
CREATE PROCEDURE spGetTimeZoneLike
AS
    SELECT Id, TimeZones FROM TimeZoneMaster;
GO
CREATE PROCEDURE spGetTimeZoneLikeWise @TimeZoneLike NVARCHAR(50)
AS
    SELECT Id, TimeZones FROM TimeZoneMaster WHERE TimeZones LIKE CONCAT('%', @TimeZoneLike, '%');
GO
-- TimeZones without its leading "(GMT", so that it starts with the sign, or ")" on GMT itself.
CREATE PROCEDURE sp_gettimezoneusingbranchid @vbranchid BIGINT
AS
    SELECT SUBSTRING(t.TimeZones, 5, 100) AS TimeZones, t.TimeZonesId
    FROM Branch b INNER JOIN TimeZoneMaster t ON t.Id = b.TimeZoneId
    WHERE b.Id = @vbranchid;
GO
CREATE PROCEDURE spAddMobileErrorLog @EmpId BIGINT, @DateTime DATETIME, @Message NVARCHAR(200)
AS
    INSERT INTO MobileErrorLog (EmpId, ErrorDateTime, Message) VALUES (@EmpId, @DateTime, @Message);
GO
CREATE PROCEDURE spGetApprovalFlowByName @vName NVARCHAR(50), @vStatus TINYINT
AS
    SELECT Id, ApprovalName, Status, CreatedBy, CreatedOn FROM ApprovalFlow WHERE ApprovalName = @vName AND Status = @vStatus;
GO
CREATE PROCEDURE spUpdateApprovalFlowStatus @vApprovalName NVARCHAR(50), @vStatus TINYINT
AS
    UPDATE ApprovalFlow SET Status = @vStatus WHERE ApprovalName = @vApprovalName;
GO
CREATE PROCEDURE spGetApprovalFlowStatus @vApprovalName NVARCHAR(50)
AS
    SELECT Status FROM ApprovalFlow WHERE ApprovalName = @vApprovalName;
GO
CREATE PROCEDURE spGetJobRoleDetails @JobRoleLikeWise NVARCHAR(50)
AS
    SELECT Id, RoleName FROM JobRole WHERE RoleName LIKE CONCAT('%', @JobRoleLikeWise, '%');
GO
CREATE PROCEDURE spGetCompanyDetails
AS
    SELECT CompanyName FROM CompanyMaster;
GO
CREATE PROCEDURE spGetDateFormate @LocaleId BIGINT
AS
    SELECT DateFormat FROM LocaleMaster WHERE Id = @LocaleId;
GO
CREATE PROCEDURE spGetLocaleIdFromCompanyMaster
AS
    SELECT LocaleId FROM CompanyMaster;
GO

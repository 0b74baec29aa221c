-- Database, user and tables of the time-and-attendance application (MariaDB).
CREATE DATABASE IF NOT EXISTS time_attendance CHARACTER SET utf8mb4;
CREATE USER IF NOT EXISTS 'ta_app'@'localhost' IDENTIFIED BY 'ta_app_pw';
CREATE USER IF NOT EXISTS 'ta_app'@'127.0.0.1' IDENTIFIED BY 'ta_app_pw';
GRANT ALL PRIVILEGES ON time_attendance.* TO 'ta_app'@'localhost';
GRANT ALL PRIVILEGES ON time_attendance.* TO 'ta_app'@'127.0.0.1';
USE time_attendance;

CREATE TABLE TA_Tbl_UserGroup (
    UserGroup_Id INT PRIMARY KEY,
    GroupName VARCHAR(100) NOT NULL,
    hasSpecialRights TINYINT(1) NOT NULL DEFAULT 0,
    ReportsBasedOn VARCHAR(50) NOT NULL DEFAULT '',
    IndividualUsers TINYINT(1) NOT NULL DEFAULT 0,
    LevelId VARCHAR(500) NULL
);

CREATE TABLE TA_Tbl_Grade (
    Grade_Id INT AUTO_INCREMENT PRIMARY KEY,
    GradeName VARCHAR(100) NOT NULL,
    GradeLevel INT NOT NULL
);

CREATE TABLE TA_Tbl_Language (
    Language_Id INT PRIMARY KEY,
    LanguageName VARCHAR(100) NOT NULL,
    Resource_File_Name VARCHAR(100) NOT NULL
);

CREATE TABLE TA_Tbl_Employee (
    Employee_Id INT AUTO_INCREMENT PRIMARY KEY,
    Employee_Code_Id VARCHAR(50) NOT NULL,
    EmployeeName VARCHAR(200) NOT NULL,
    LoginName VARCHAR(100) NOT NULL,
    EmailId VARCHAR(200) NOT NULL DEFAULT '',
    Password VARCHAR(200) NOT NULL DEFAULT '',
    Photo LONGBLOB NULL,
    UserGroup_Id INT NULL,
    Grade_Id INT NULL,
    Language_Id INT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 1,
    LastLoginTime DATETIME NULL,
    LastLogoutTime DATETIME NULL
);

CREATE TABLE TA_Tbl_LoginLock (
    LoginName VARCHAR(200) PRIMARY KEY,
    IsActive TINYINT(1) NOT NULL,
    LockedTime DATETIME NOT NULL
);

CREATE TABLE TA_Tbl_UserRights (
    UserGroup_Id INT NOT NULL,
    PageID INT NOT NULL,
    PRIMARY KEY (UserGroup_Id, PageID)
);

-- The licensed pages
CREATE TABLE TA_Tbl_Page (
    pageId DOUBLE PRIMARY KEY,
    displayName VARCHAR(200) NULL,
    path VARCHAR(500) NULL,
    parentId INT NULL,
    orderBy DOUBLE NULL,
    ParentIdForSubMenu DOUBLE NULL
);

-- The installed licence, each value encrypted
CREATE TABLE TA_Tbl_Protection (
    CustomerId VARCHAR(500), PackageId VARCHAR(500), PackageVersion VARCHAR(500),
    NoOfConcurrentUser VARCHAR(500), NoOfEmployee VARCHAR(500), NoOfTerminal VARCHAR(500),
    MACAddress VARCHAR(500), LicenseGenerationDate VARCHAR(500), ExpiryDate VARCHAR(500),
    ModuleNo VARCHAR(500), Enable VARCHAR(500), TransToLicenseValidationDate VARCHAR(500),
    TransAccessLimitedMode VARCHAR(500), TransToLicenseValidationALM VARCHAR(500),
    ReportsToLicenseValidationDate VARCHAR(500), DisabledPages TEXT
);

CREATE TABLE TA_Tbl_LicenseRequest (
    RequestID BIGINT AUTO_INCREMENT PRIMARY KEY,
    Result VARCHAR(500) NOT NULL DEFAULT '',
    IsPending TINYINT(1) NOT NULL DEFAULT 1
);

CREATE TABLE TA_Tbl_Settings (
    DateFormat VARCHAR(50) NOT NULL,
    TimeFormat VARCHAR(50) NOT NULL,
    isDomain INT NOT NULL DEFAULT 0,
    DomainName VARCHAR(200) NOT NULL DEFAULT '',
    DomainAdminUserName VARCHAR(200) NOT NULL DEFAULT '',
    DomainAdminPassword VARCHAR(500) NOT NULL DEFAULT '',
    MandatoryChecking INT NOT NULL DEFAULT 1
);

CREATE TABLE TA_Tbl_ShiftSettings (
    CumulativeWeekStartDay VARCHAR(20) NOT NULL,
    CumulativeWeekEndDay VARCHAR(20) NOT NULL,
    MonthStartDay INT NOT NULL,
    MonthEndDay INT NOT NULL
);

CREATE TABLE TA_Tbl_YearSettings (
    YearSettings_Id INT AUTO_INCREMENT PRIMARY KEY,
    FromDate DATE NOT NULL,
    ToDate DATE NOT NULL,
    IsActive TINYINT(1) NOT NULL DEFAULT 0
);

CREATE TABLE TA_Tbl_OrgLevel (
    Level_Id INT AUTO_INCREMENT PRIMARY KEY,
    LevelName VARCHAR(200) NOT NULL,
    ParentLevel_Id INT NOT NULL DEFAULT 0
);

INSERT INTO TA_Tbl_UserGroup (UserGroup_Id, GroupName) VALUES (1, 'SuperAdmin'), (2, 'Employee');
INSERT INTO TA_Tbl_Grade (GradeName, GradeLevel) VALUES ('Default', 1);
INSERT INTO TA_Tbl_Language VALUES (1, 'English', 'English');
INSERT INTO TA_Tbl_Employee (Employee_Id, Employee_Code_Id, EmployeeName, LoginName, EmailId, Password, UserGroup_Id, Grade_Id, Language_Id)
    VALUES (1, 'E0001', 'Super Admin', 'admin', 'admin@localhost', 'admin@123', 1, 1, 1);
-- 179: dashboard, 249: help
INSERT INTO TA_Tbl_UserRights VALUES (1, 179), (1, 249), (2, 179);
INSERT INTO TA_Tbl_Settings (DateFormat, TimeFormat) VALUES ('dd/MM/yyyy', 'HH:mm');
INSERT INTO TA_Tbl_ShiftSettings VALUES ('Monday', 'Sunday', 1, 31);
INSERT INTO TA_Tbl_OrgLevel (LevelName) VALUES ('Head Office');

-- The tables that src/Model/AppUserLogin.cs reads and writes, with the columns it names.
-- Plain T-SQL: it runs as it is on SQL Server, and the stand-in in stubs/SqlServer runs it at start.

CREATE TABLE Tbl_HR (
    User_ID INT PRIMARY KEY,
    UserLoginID NVARCHAR(100),
    Password NVARCHAR(100),
    User_Name NVARCHAR(100),
    Mobil_No NVARCHAR(20),
    User_Type NVARCHAR(50),
    Email_ID NVARCHAR(100),
    Status BIT
);

CREATE TABLE Tbl_HR_App_Login (
    App_User_Login_ID INT IDENTITY(1,1) PRIMARY KEY,
    User_ID INT,
    DeviceID INT,
    Imei NVARCHAR(50),
    Token NVARCHAR(100),
    LoginId NVARCHAR(100),
    Password NVARCHAR(100),
    Status BIT,
    LoginTime DATETIME,
    LogoutTime DATETIME
);

CREATE TABLE Tbl_Site (
    Site_ID INT PRIMARY KEY,
    Site_Name NVARCHAR(100),
    Address NVARCHAR(250),
    SiteType BIT,
    SiteTypename NVARCHAR(50),
    Max_Receipt_No INT,
    Receipt_Initials NVARCHAR(10),
    GSTNumber NVARCHAR(20)
);

CREATE TABLE TBL_DEVICE (
    DeviceID INT PRIMARY KEY,
    DeviceName NVARCHAR(100),
    DeviceNumber NVARCHAR(50),
    IMEINumber NVARCHAR(50)
);

CREATE TABLE Tbl_Mapping_Dev_Site_Emp (
    DeviceID INT,
    Site_ID INT
);

CREATE TABLE Tbl_Mapping_Site_Employee (
    Site_ID INT,
    Emp_ID INT
);

CREATE TABLE Tbl_Rate (
    Rate_ID INT PRIMARY KEY,
    SiteID INT,
    Vehicle_Type NVARCHAR(50),
    Veh_type_ID INT,
    R_Amount FLOAT,
    InitialTime INT,
    Free_Minutes INT,
    Status BIT
);

CREATE TABLE Tbl_Rate_Slot (
    Rate_ID INT,
    SubsquenceAmount INT,
    SubsquenceTime FLOAT
);

CREATE TABLE Tbl_VehicleTypes (
    ID INT PRIMARY KEY,
    Vehicles_Type NVARCHAR(50)
);

CREATE TABLE Tbl_UniqueNumber (
    Name NVARCHAR(50),
    Initial NVARCHAR(10),
    MaxSize INT,
    SiteID INT
);

CREATE TABLE Tbl_Parking_Request (
    ParkingReqId INT IDENTITY(1,1) PRIMARY KEY,
    Rate_ID INT,
    Site_Id INT,
    UserId INT,
    Vehicle_No NVARCHAR(20),
    ParkingAmount FLOAT,
    Device_Id INT,
    InTime DATETIME,
    OutTime DATETIME,
    Status BIT,
    IsPrepaid BIT,
    VehicleTypeId INT,
    Veh_Type NVARCHAR(50),
    Receipt_No NVARCHAR(20),
    PassID INT,
    isValidPass BIT,
    OutUserID INT,
    OutDeviceID INT
);

CREATE TABLE Tbl_Penalty (
    Penalty_ID INT PRIMARY KEY,
    Penalty_Type NVARCHAR(50),
    Charges FLOAT,
    Reason NVARCHAR(250),
    SiteID INT,
    Status BIT
);

CREATE TABLE Tbl_Peanalty_Request (
    VehicleNumber NVARCHAR(20),
    PenaltyType NVARCHAR(50),
    PenaltyRate FLOAT,
    No_of_penalty INT,
    PenaltyAmount FLOAT,
    SiteID INT,
    UserID INT,
    DeviceID INT,
    InTime DATETIME,
    Status BIT,
    SiteName NVARCHAR(100),
    Sitetypename NVARCHAR(50),
    PenaltyUniqueNumber NVARCHAR(50)
);

CREATE TABLE Tbl_Pass (
    Pass_ID INT PRIMARY KEY,
    Pass_Type NVARCHAR(50),
    Vehicle_Type NVARCHAR(50),
    Validity NVARCHAR(50),
    Amount FLOAT,
    ValidityDays INT,
    SiteID INT,
    Status BIT
);

CREATE TABLE Tbl_Pass_Request (
    ID INT IDENTITY(1,1) PRIMARY KEY,
    VehicleNumber NVARCHAR(20),
    VehicleType NVARCHAR(50),
    PassType NVARCHAR(50),
    PassAmount FLOAT,
    Validity NVARCHAR(50),
    StartDate DATETIME,
    EndDate DATETIME,
    PassHolderName NVARCHAR(100),
    CompanyName NVARCHAR(100),
    Designation NVARCHAR(100),
    ContactNo NVARCHAR(20),
    EmailID NVARCHAR(100),
    SiteName NVARCHAR(100),
    SiteTypename NVARCHAR(50),
    PassUniqueNumber NVARCHAR(50),
    UserID INT,
    SiteID INT,
    DeviceID INT,
    CreateDateTime DATETIME,
    Status BIT,
    PassExpiredDate DATETIME
);

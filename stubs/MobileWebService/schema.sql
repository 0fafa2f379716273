-- Stand-in for the app's mobile web service: the tables it answers from.
-- DATETIME values are stored as 'yyyy-MM-dd HH:mm:ss' text; BIT values as 0 or 1.

-- Tables the app's own SQL names.
CREATE TABLE IF NOT EXISTS SwQtConstants (
    FieldName TEXT PRIMARY KEY,
    Value TEXT
);

CREATE TABLE IF NOT EXISTS ServiceAgreements (
    ServiceAgreementId INTEGER PRIMARY KEY,
    ServiceAgreementName TEXT,
    EqListID INTEGER,
    ServiceAgreementAcctNumber TEXT
);

CREATE TABLE IF NOT EXISTS EqListItems (
    EqListItemID INTEGER PRIMARY KEY,
    EqListID INTEGER,
    ParentItemID INTEGER DEFAULT 0,
    DisplayOrder INTEGER,
    IsGroup BIT DEFAULT 0,
    Quantity INTEGER DEFAULT 1,
    EqFxCatalog TEXT,
    EqFxType TEXT,
    EqCategoryA TEXT,
    EqCategoryB TEXT,
    EqCategoryC TEXT,
    PartNumber TEXT,
    MfgName TEXT,
    Tag TEXT,
    Location TEXT,
    SerialNumber TEXT,
    IsNotServiced INTEGER DEFAULT 0,
    OverrideCustomerSiteID INTEGER
);

CREATE TABLE IF NOT EXISTS CustomerSites (
    CustomerSiteID INTEGER PRIMARY KEY,
    SiteName TEXT
);

CREATE TABLE IF NOT EXISTS Pz_Eq (
    EqCategoryA TEXT,
    EqCategoryB TEXT,
    PRIMARY KEY (EqCategoryA, EqCategoryB)
);

-- Sign-in: UserID equals the employee id of that person.
CREATE TABLE IF NOT EXISTS Users (
    UserID INTEGER PRIMARY KEY,
    EmailAddress TEXT,
    Password TEXT
);

CREATE TABLE IF NOT EXISTS Employees (
    EmployeeID INTEGER PRIMARY KEY,
    FirstName TEXT,
    LastName TEXT
);

CREATE TABLE IF NOT EXISTS EmployeeGroups (
    GroupID INTEGER PRIMARY KEY,
    GroupName TEXT
);

CREATE TABLE IF NOT EXISTS EmployeeGroupMembers (
    GroupID INTEGER,
    EmployeeID INTEGER,
    PRIMARY KEY (GroupID, EmployeeID)
);

-- Calendar events, with the columns ItemViewModel reads; ExecuteTzView runs the view.
CREATE TABLE IF NOT EXISTS CalendarEvents (
    EventID INTEGER PRIMARY KEY,
    EventDateTime DATETIME,
    EventTitle TEXT,
    EventDetail TEXT,
    EventDescription TEXT,
    CallType TEXT,
    EmployeeID INTEGER,
    EventStatus INTEGER DEFAULT 0,
    WorkOrderNumber TEXT,
    WorkOrderDescription TEXT,
    JobName TEXT,
    JobNumber TEXT,
    TaskCode TEXT,
    CustomerName TEXT,
    Address1 TEXT,
    Address2 TEXT,
    City TEXT,
    State TEXT,
    Zip TEXT,
    ContactName TEXT,
    ContactPhone TEXT,
    ContactEmail TEXT,
    IsCallback BIT DEFAULT 0,
    IsEmergency BIT DEFAULT 0,
    ShowOnCalendar BIT DEFAULT 1
);

CREATE VIEW IF NOT EXISTS CalendarEventsEx AS
    SELECT * FROM CalendarEvents;

-- Projects: each node belongs to one project and one tree ('Project' or 'Network');
-- a root has ParentQtnid NULL.
CREATE TABLE IF NOT EXISTS Projects (
    Id INTEGER PRIMARY KEY,
    Name TEXT,
    Type TEXT,
    Status TEXT,
    JobQuote TEXT,
    ViewProjectTree BIT DEFAULT 1,
    ViewNetworkTree BIT DEFAULT 1
);

CREATE TABLE IF NOT EXISTS ProjectNodes (
    Qtnid INTEGER PRIMARY KEY,
    ProjectId INTEGER,
    ParentQtnid INTEGER,
    TreeType TEXT,
    Name TEXT,
    ImageFileName TEXT,
    DisplayOrder INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS NodeProperties (
    Qtnid INTEGER,
    PropertyCategory TEXT,
    PropertyName TEXT,
    PropertyValue TEXT,
    PRIMARY KEY (Qtnid, PropertyCategory, PropertyName)
);

-- Files of project nodes; Content NULL is a listed file the server cannot find.
CREATE TABLE IF NOT EXISTS Files (
    FileId INTEGER PRIMARY KEY,
    Qtnid INTEGER,
    FileName TEXT,
    FileSize INTEGER,
    FileLastModified DATETIME,
    MimeType TEXT,
    Content BLOB
);

CREATE TABLE IF NOT EXISTS FileProperties (
    FileId INTEGER,
    PropertyCategory TEXT,
    PropertyName TEXT,
    PropertyValue TEXT,
    PRIMARY KEY (FileId, PropertyCategory, PropertyName)
);

-- Tz forms: the layout JSON sent base64 by GetTzForm.
CREATE TABLE IF NOT EXISTS TzForms (
    FormName TEXT PRIMARY KEY,
    LayoutJson TEXT
);

-- Errors the app reports through LogMobileError.
CREATE TABLE IF NOT EXISTS MobileErrors (
    ErrorId TEXT,
    ErrorDateTime DATETIME,
    DeviceInfo TEXT,
    ErrorMessage TEXT,
    DebugLog TEXT,
    ExtraData TEXT,
    ParseMethod TEXT
);

-- Stand-in for the app's mobile web service: a little data for a try by hand.
-- Fixed ids with INSERT OR REPLACE, so it can run again; event dates follow today.

-- Sign in as tech@example.com / secret (user and employee 1).
INSERT OR REPLACE INTO Users (UserID, EmailAddress, Password) VALUES (1, 'tech@example.com', 'secret');

INSERT OR REPLACE INTO Employees (EmployeeID, FirstName, LastName) VALUES
    (1, 'Terry', 'Tech'),
    (2, 'Sam', 'Helper');

INSERT OR REPLACE INTO EmployeeGroups (GroupID, GroupName) VALUES
    (1, 'Field Technicians'),
    (2, 'Service Team');

INSERT OR REPLACE INTO EmployeeGroupMembers (GroupID, EmployeeID) VALUES
    (1, 1),
    (1, 2),
    (2, 1);

INSERT OR REPLACE INTO SwQtConstants (FieldName, Value) VALUES
    ('MobileEnableSchedule', 'True'),
    ('MobileEnableProjects', 'True'),
    ('MobileEnableEquipment', 'True');

-- Calendar events today, in the next days and next week.
INSERT OR REPLACE INTO CalendarEvents (EventID, EventDateTime, EventTitle, EventDetail, EventDescription, CallType, EmployeeID, EventStatus,
    WorkOrderNumber, WorkOrderDescription, JobName, JobNumber, TaskCode, CustomerName, Address1, Address2, City, State, Zip,
    ContactName, ContactPhone, ContactEmail, IsCallback, IsEmergency, ShowOnCalendar) VALUES
    (1, strftime('%Y-%m-%d 09:00:00', 'now', 'localtime'), 'Quarterly maintenance', 'Check air handler', 'Filters and belts', 'Maintenance', 1, 0,
        'WO-1001', 'Quarterly maintenance', 'Main Street Office', 'J-1001', 'PM', 'Main Street Holdings', '12 Main St', 'Suite 4', 'Springfield', 'IL', '62701',
        'Dana Smith', '555-0101', 'dana@example.com', 0, 0, 1),
    (2, strftime('%Y-%m-%d 14:30:00', 'now', 'localtime'), 'No heat', 'Boiler will not start', 'Emergency call', 'Service', 1, 1,
        'WO-1002', 'Boiler repair', 'Oak Lane School', 'J-1002', 'SVC', 'Oak Lane School', '40 Oak Ln', '', 'Springfield', 'IL', '62702',
        'Lee Park', '555-0102', 'lee@example.com', 0, 1, 1),
    (3, strftime('%Y-%m-%d 10:00:00', 'now', 'localtime', '+1 day'), 'Return visit', 'Replace fan belt', 'Callback for WO-1001', 'Service', 2, 2002,
        'WO-1003', 'Fan belt', 'Main Street Office', 'J-1001', 'SVC', 'Main Street Holdings', '12 Main St', 'Suite 4', 'Springfield', 'IL', '62701',
        'Dana Smith', '555-0101', 'dana@example.com', 1, 0, 1),
    (4, strftime('%Y-%m-%d 00:00:00', 'now', 'localtime', '+2 days'), 'Inspection', 'Annual inspection', 'All day', 'Inspection', 1, 0,
        'WO-1004', 'Annual inspection', 'River Mall', 'J-1003', 'INS', 'River Mall', '7 River Rd', '', 'Springfield', 'IL', '62703',
        'Kim Ray', '555-0103', 'kim@example.com', 0, 0, 1),
    (5, strftime('%Y-%m-%d 08:00:00', 'now', 'localtime', '+7 days'), 'Start-up', 'Start new chiller', 'Commissioning', 'Install', 1, 0,
        'WO-1005', 'Chiller start-up', 'River Mall', 'J-1003', 'INST', 'River Mall', '7 River Rd', '', 'Springfield', 'IL', '62703',
        'Kim Ray', '555-0103', 'kim@example.com', 0, 0, 1),
    (6, strftime('%Y-%m-%d 13:00:00', 'now', 'localtime', '+8 days'), 'Pump check', 'Check pump seals', 'Routine', 'Maintenance', 2, 0,
        'WO-1006', 'Pump check', 'Oak Lane School', 'J-1002', 'PM', 'Oak Lane School', '40 Oak Ln', '', 'Springfield', 'IL', '62702',
        'Lee Park', '555-0102', 'lee@example.com', 0, 0, 1);

-- Equipment: one agreement whose list has a parent with two children, a group of two
-- (hidden by the app) and one more item.
INSERT OR REPLACE INTO CustomerSites (CustomerSiteID, SiteName) VALUES (1, 'Main Street Office Roof');

INSERT OR REPLACE INTO ServiceAgreements (ServiceAgreementId, ServiceAgreementName, EqListID, ServiceAgreementAcctNumber) VALUES
    (1, 'Main Street Office', 10, 'SA-1001');

INSERT OR REPLACE INTO EqListItems (EqListItemID, EqListID, ParentItemID, DisplayOrder, IsGroup, Quantity, EqFxCatalog, EqFxType,
    EqCategoryA, EqCategoryB, EqCategoryC, PartNumber, MfgName, Tag, Location, SerialNumber, IsNotServiced, OverrideCustomerSiteID) VALUES
    (101, 10, 0, 1, 0, 1, 'HVAC', 'Air Handler', 'HVAC', 'Air Handler', '', 'AH-200', 'Acme', 'AHU-1', 'Roof', 'SN-1001', 0, 1),
    (102, 10, 101, 1, 0, 1, 'HVAC', 'Fan', 'HVAC', 'Exhaust Fan', 'Supply', 'SF-10', 'Acme', 'SF-1', 'Roof', 'SN-1002', 0, NULL),
    (103, 10, 101, 2, 0, 1, 'HVAC', 'Filter', 'HVAC', 'Air Handler', 'Filter', 'FB-4', 'Acme', 'FB-1', 'Roof', 'SN-1003', 1, NULL),
    (104, 10, 0, 2, 1, 2, 'HVAC', 'Fan', 'HVAC', 'Exhaust Fan', '', 'EF-20', 'Breeze', 'EF', 'Roof', '', 0, NULL),
    (105, 10, 0, 3, 0, 1, 'Plumbing', 'Pump', 'HVAC', 'Pump', '', 'P-5', 'Flow', 'P-1', 'Basement', 'SN-1005', 0, NULL);

INSERT OR REPLACE INTO Pz_Eq (EqCategoryA, EqCategoryB) VALUES
    ('HVAC', 'Air Handler'),
    ('HVAC', 'Exhaust Fan'),
    ('HVAC', 'Pump'),
    ('Electrical', 'Panel'),
    ('Electrical', 'Lighting');

-- One project with a small project tree, a network tree and one file.
INSERT OR REPLACE INTO Projects (Id, Name, Type, Status, JobQuote, ViewProjectTree, ViewNetworkTree) VALUES
    (1, 'Main Street Renovation', 'Construction', 'Active', 'J-1001', 1, 1);

INSERT OR REPLACE INTO ProjectNodes (Qtnid, ProjectId, ParentQtnid, TreeType, Name, ImageFileName, DisplayOrder) VALUES
    (1001, 1, NULL, 'Project', 'Main Street Renovation', 'project.png', 1),
    (1002, 1, 1001, 'Project', 'Building A', 'building.png', 1),
    (1003, 1, 1001, 'Project', 'Building B', 'building.png', 2),
    (1004, 1, 1002, 'Project', 'Floor 1', 'floor.png', 1),
    (2001, 1, NULL, 'Network', 'Network', 'network.png', 1),
    (2002, 1, 2001, 'Network', 'Switch 1', 'switch.png', 1);

INSERT OR REPLACE INTO NodeProperties (Qtnid, PropertyCategory, PropertyName, PropertyValue) VALUES
    (1002, 'General', 'Status', 'Open'),
    (1002, 'Location', 'Address', '12 Main St'),
    (1002, 'General', 'Manager', 'Pat Lee');

INSERT OR REPLACE INTO Files (FileId, Qtnid, FileName, FileSize, FileLastModified, MimeType, Content)
    SELECT 1, 1002, 'floorplan.txt', length(Content), datetime('now', 'localtime', '-1 day'), 'text/plain', Content
    FROM (SELECT CAST('Floor plan of Building A: lobby, two offices, stairs.' AS BLOB) AS Content);

INSERT OR REPLACE INTO FileProperties (FileId, PropertyCategory, PropertyName, PropertyValue) VALUES
    (1, 'General', 'Author', 'Pat Lee');

-- The form the Tz form test page asks for.
INSERT OR REPLACE INTO TzForms (FormName, LayoutJson) VALUES ('SampleTestView',
    '{"Form":{"Controls":{"Row":[
        {"Label":{"@Text":"Name"},"TextBox":{"@Text":"","@PropertyName":"Name"}},
        {"Label":{"@Text":"Kind"},"DropDownList":{"@FixedItems":"A;B;C"}},
        {"CheckBox":{"@Text":"Done","@ID":"chkDone"}},
        {"Button":{"@Text":"Save"}},
        {"Label":{"@Text":"Note"}}
    ]}}}');

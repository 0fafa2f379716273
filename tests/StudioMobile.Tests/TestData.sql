-- The tests' data in the stand-in web service, run after its schema.sql.
-- Calendar dates follow the current week: W is this week's Sunday.

INSERT OR REPLACE INTO Users (UserID, EmailAddress, Password) VALUES (1, 'tech@example.com', 'secret');

INSERT OR REPLACE INTO Employees (EmployeeID, FirstName, LastName) VALUES (1, 'Terry', 'Tech'), (2, 'Sam', 'Helper'), (3, 'Alex', 'Office');
INSERT OR REPLACE INTO EmployeeGroups (GroupID, GroupName) VALUES (10, 'Field Team'), (11, 'Admin');
INSERT OR REPLACE INTO EmployeeGroupMembers (GroupID, EmployeeID) VALUES (10, 1), (10, 2), (11, 1), (11, 3);

INSERT OR REPLACE INTO SwQtConstants (FieldName, Value) VALUES
    ('MobileEnableSchedule', 'True'), ('MobileEnableProjects', 'True'), ('MobileEnableEquipment', 'True');

INSERT OR REPLACE INTO CalendarEvents (EventID, EventDateTime, EventTitle, EventDetail, EventDescription, CallType, EmployeeID, EventStatus,
    WorkOrderNumber, WorkOrderDescription, JobName, JobNumber, TaskCode, CustomerName, Address1, Address2, City, State, Zip,
    ContactName, ContactPhone, ContactEmail, IsCallback, IsEmergency, ShowOnCalendar) VALUES
    (1, date('now', 'localtime', '-6 days', 'weekday 0', '+1 day') || ' 09:00:00', 'Tune-up', 'Check belts', 'Yearly tune-up', 'Service', 1, 0,
        'WO-1', 'Roof unit', 'Alpha Tower', 'J-1', 'TC1', 'Acme', '1 Main St', '', 'Springfield', 'IL', '62701',
        'Dana Smith', '8005551234', 'dana@example.com', 0, 1, 1),
    (2, date('now', 'localtime', '-6 days', 'weekday 0', '+3 days') || ' 13:00:00', 'Inspection', '', '', 'Inspect', 2, 1,
        'WO-2', '', 'Beta Plaza', 'J-2', 'TC2', 'Beta', '', '', '', '', '', '', '', '', 0, 0, 1),
    (3, date('now', 'localtime', '-6 days', 'weekday 0', '+8 days') || ' 10:00:00', 'Next week', '', '', 'Repair', 1, 2,
        'WO-3', '', 'Alpha Tower', 'J-1', 'TC3', 'Acme', '', '', '', '', '', '', '', '', 0, 0, 1);

INSERT OR REPLACE INTO ServiceAgreements (ServiceAgreementId, ServiceAgreementName, EqListID, ServiceAgreementAcctNumber) VALUES
    (1, 'Acme Service', 100, 'A-1'), (2, 'Beta Service', 200, 'B-1'), (3, 'Gamma Service', NULL, NULL);
INSERT OR REPLACE INTO CustomerSites (CustomerSiteID, SiteName) VALUES (1, 'Main Plant');
INSERT OR REPLACE INTO EqListItems (EqListItemID, EqListID, ParentItemID, DisplayOrder, IsGroup, Quantity, EqFxCatalog, EqFxType,
    EqCategoryA, EqCategoryB, EqCategoryC, PartNumber, MfgName, Tag, Location, SerialNumber, IsNotServiced, OverrideCustomerSiteID) VALUES
    (1001, 100, 0, 1, 0, 1, 'Air', 'Handler', 'HVAC', 'AHU', 'Roof', 'P-1', 'Trane', 'AHU-1', 'Roof', 'S-1', 0, 1),
    (1002, 100, 1001, 1, 0, 1, '', '', '', '', '', 'P-2', 'Baldor', 'FAN-1', 'Roof', 'S-2', 0, NULL),
    (1003, 100, 1001, 2, 0, 1, '', '', '', '', '', 'P-3', 'Camfil', 'FLT-1', 'Roof', 'S-3', 1, NULL),
    (1004, 100, 0, 2, 0, 1, 'Heat', 'Boiler', 'Plumbing', 'Boiler', '', 'P-4', 'Weil', 'BLR-1', 'Basement', 'S-4', 1, NULL),
    (1005, 100, 0, 3, 1, 2, '', '', 'Spares', '', '', '', '', 'GRP-1', '', '', 0, NULL);
-- Beta Service: ten top-level items, tagged T1 to T10.
WITH RECURSIVE N(I) AS (SELECT 1 UNION ALL SELECT I + 1 FROM N WHERE I < 10)
INSERT OR REPLACE INTO EqListItems (EqListItemID, EqListID, ParentItemID, DisplayOrder, IsGroup, Quantity, Tag)
    SELECT 2000 + I, 200, 0, I, 0, 1, 'T' || I FROM N;
INSERT OR REPLACE INTO Pz_Eq (EqCategoryA, EqCategoryB) VALUES ('HVAC', 'AHU'), ('HVAC', 'Fan'), ('Plumbing', 'Boiler'), ('Plumbing', 'Pump');

INSERT OR REPLACE INTO Projects (Id, Name, Type, Status, JobQuote, ViewProjectTree, ViewNetworkTree) VALUES
    (1, 'Beta Plaza', 'Service', 'Closed', 'Quote', 1, 0), (2, 'Alpha Tower', 'Design', 'Open', 'Job', 1, 1);
INSERT OR REPLACE INTO ProjectNodes (Qtnid, ProjectId, ParentQtnid, TreeType, Name, ImageFileName, DisplayOrder) VALUES
    (20, 2, NULL, 'Project', 'Alpha Tower', 'Project', 1), (21, 2, 20, 'Project', 'Building A', 'Area', 1),
    (22, 2, 21, 'Project', 'Floor 1', 'Area', 1), (30, 2, NULL, 'Network', 'Network', 'NetworkRoot', 1),
    (10, 1, NULL, 'Project', 'Beta Plaza', 'Project', 1);
INSERT OR REPLACE INTO NodeProperties (Qtnid, PropertyCategory, PropertyName, PropertyValue) VALUES (21, 'General', 'Address', '1 Alpha Way');
INSERT OR REPLACE INTO Files (FileId, Qtnid, FileName, FileSize, FileLastModified, MimeType, Content) VALUES
    (200, 21, 'drawing.pdf', 5, '2026-01-05 10:00:00', 'application/pdf', X'255044462D'),
    (201, 21, 'missing.txt', 10, '2026-01-06 11:00:00', 'text/plain', NULL);
INSERT OR REPLACE INTO FileProperties (FileId, PropertyCategory, PropertyName, PropertyValue) VALUES (200, 'Document', 'Revision', 'B');

INSERT OR REPLACE INTO TzForms (FormName, LayoutJson) VALUES ('SampleTestView', '{"Form":{"Controls":{"Row":[
    {"Label":{"@Text":"Name"},"TextBox":{"@Text":"Pat","@PropertyName":"Name"}},
    {"Label":{"@Text":"Kind"},"DropDownList":{"@FixedItems":"B;A;C"}},
    {"CheckBox":{"@Text":"Done","@ID":"chkDone"}},
    {"Button":{"@Text":"Save"}},
    {"Label":{"@Text":"Note"}}]}}}');

-- Sample data for trying the site: load into a database made from platform.sql + schema.sql.
-- Dates are relative to date('now') so the calendar always shows the current month.

INSERT INTO EMPLOYEE (EMPLOYEEID, NAME, ISINSPECTOR) VALUES
    ('ADMIN', 'Site Administrator', 'N'), ('INSP1', 'Irene Walsh', 'Y'), ('INSP2', 'Marco Diaz', 'Y'), ('CLERK', 'Carla Benson', 'N');

-- Rights are "/"-joined paths; a row grants its path and everything under it.
-- CDR/Building/Application Types/<type>/Inspection/<insp type>/<window>/<action> and
-- CDR/Building/Status Codes/Inspection/<window>/.../Status/<application status> guard the windows;
-- the access items below guard inspection and application detail types.
INSERT INTO USERACCESS (EMPLOYEEID, PATH) VALUES
    ('ADMIN', 'CDR'),
    -- INSP1: every inspection window for both application types, two detail types, application details.
    ('INSP1', 'CDR/Building/Application Types'),
    ('INSP1', 'CDR/Building/Status Codes'),
    ('INSP1', 'CDR/Building/Inspection Details/Electrical Panel'),
    ('INSP1', 'CDR/Building/Inspection Details/Smoke Detectors'),
    ('INSP1', 'CDR/Building/Application Details'),
    -- INSP2: commercial inspections only, every inspection detail type, no application details.
    ('INSP2', 'CDR/Building/Application Types/Commercial'),
    ('INSP2', 'CDR/Building/Status Codes/Inspection'),
    ('INSP2', 'CDR/Building/Inspection Details'),
    -- CLERK: views and creates inspections, may not schedule them nor record results.
    ('CLERK', 'CDR/Building/Application Types/Residential/Inspection/FOOT/View Inspection'),
    ('CLERK', 'CDR/Building/Application Types/Residential/Inspection/FRAME/View Inspection'),
    ('CLERK', 'CDR/Building/Application Types/Residential/Inspection/FINAL/View Inspection'),
    ('CLERK', 'CDR/Building/Application Types/Commercial/Inspection/ELEC/View Inspection'),
    ('CLERK', 'CDR/Building/Application Types/Commercial/Inspection/FIRE/View Inspection'),
    ('CLERK', 'CDR/Building/Status Codes/Inspection/View Inspection'),
    ('CLERK', 'CDR/Building/Status Codes/Inspection/Create Inspection');

-- The last path element is the action; the code replaces it with Add or Delete.
INSERT INTO ACCESSITEM (ACCESSID, PATH) VALUES
    (2, 'CDR/Building/Inspection Details/Electrical Panel/Edit'),
    (3, 'CDR/Building/Inspection Details/Smoke Detectors/Edit'),
    (4, 'CDR/Building/Inspection Details/Special Inspection/Edit'),
    (5, 'CDR/Building/Application Details/Contractor/Edit'),
    (6, 'CDR/Building/Application Details/Energy Compliance/Edit');

INSERT INTO HANDLER (HANDLERKEY, HANDLERDISPLAYNAME, METHOD) VALUES
    (2, 'Working days only', 'Welririx.CDR.Building.ScheduleConditions.WorkingDaysOnly');

INSERT INTO ADDRESS (ADDRKEY, STREET, CITY) VALUES
    (2, '120 Oak Street', 'Millbrook'), (3, '45 Market Avenue', 'Millbrook'), (4, '9 Birch Lane', 'Millbrook'), (5, '300 Harbor Road', 'Millbrook');
INSERT INTO PARCEL (PARCELKEY, PARCELNO) VALUES (2, '14-220-031'), (3, '14-310-007'), (4, '15-102-118'), (5, '16-001-002');
INSERT INTO PROPERTY (PROPERTYKEY, PROPERTYID) VALUES (2, 'P-1022'), (3, 'P-2307'), (4, 'P-3118'), (5, 'P-4002');
INSERT INTO ASSET (ASSETKEY, ASSETID) VALUES (2, 'HARBOR-RD-SEG-4');

INSERT INTO CDRTEMPLATESETUP (PRODUCTFAMILY, PROPERTYOPTION, SHOWASSET) VALUES (1, 0, 'Y');

INSERT INTO APBLDGTYPE (APTYPEKEY, APTYPE) VALUES (2, 'Residential'), (3, 'Commercial');
INSERT INTO APBLDGSTATUS (BLDGAPPLSTATUS, DESCRIPTION) VALUES ('ISSUED', 'Permit issued');
INSERT INTO PROCSTATE (PROCSTATEKEY, DESCRIPTION) VALUES (2, 'Plan Review'), (3, 'Permit Issued');

-- Application 4 expired yesterday, application 3 never expires.
INSERT INTO APBLDG (APBLDGKEY, APNO, APTYPEKEY, BLDGAPPLSTATUS, PROCSTATEKEY, ADDRKEY, PARCELKEY, PROPERTYKEY, ASSETKEY,
                    LINEARFROMFEET, LINEARTOFEET, EXPIREDTTM, INSPECTOR, APPLNAME, APPLLOC, CALCVALUATION, DECLVALUATION,
                    BLDGAREA, WORKTYPE, PRIORITY, OCCUPANCYTYPE, NOOFPLANS, NOOFPAGES, COMMENTS) VALUES
    (2, 'B26-0101', 2, 'ISSUED', 3, 2, 2, 2, NULL, 0, 0, datetime('now', 'start of day', '+180 days'), 'INSP1',
        'Walsh residence addition', 'Rear yard', 185000, 170000, 640, 'ADD', 'N', 'R-3', 6, 24, 'Two-storey rear addition'),
    (3, 'B26-0102', 3, 'ISSUED', 3, 3, 3, 3, NULL, 0, 0, NULL, 'INSP2',
        'Market Avenue retail fit-out', 'Ground floor', 420000, 400000, 5200, 'ALT', 'H', 'M', 14, 60, 'Tenant improvement'),
    (4, 'B25-0877', 2, 'ISSUED', 3, 4, 4, 4, NULL, 0, 0, datetime('now', 'start of day', '-1 day'), ' ',
        'Birch Lane garage', 'Driveway side', 42000, 40000, 480, 'NEW', 'N', 'U', 3, 9, 'Detached garage'),
    (5, 'B26-0140', 3, 'ISSUED', 2, 5, 5, 5, 2, 120, 480, datetime('now', 'start of day', '+365 days'), 'INSP2',
        'Harbor Road pump station', 'Road segment 4', 950000, 900000, 1800, 'NEW', 'H', 'F-1', 22, 110, 'Public works');

INSERT INTO APBLDGDTLTYPE (APBLDGDTLTYPEKEY, APTYPEKEY, ACCESSID, DESCRIPTION) VALUES
    (2, 2, 5, 'Contractor information'), (3, 3, 6, 'Energy compliance');
INSERT INTO APBLDGDTL (APBLDGDTLKEY, APBLDGKEY, APBLDGDTLTYPEKEY) VALUES (2, 2, 2), (3, 3, 3);

-- Fields governed while an application is at "Permit Issued".
INSERT INTO BLDGCONSTRAINT (CONSTRAINTKEY, CONTROLTYPE, PROCSTATEKEY, SETTING) VALUES
    (2, 1, 3, 2), (3, 2, 3, 2), (4, 7, 3, 1), (5, 8, 3, 1), (6, 9, 3, 2);
-- The pump station's site information is not required while it is at "Plan Review".
INSERT INTO BLDGCONSTRAINT (CONSTRAINTKEY, CONTROLTYPE, PROCSTATEKEY, SETTING) VALUES (12, 11, 2, 1);

-- FOOT, FINAL and FIRE may only be scheduled on working days within the application's life.
INSERT INTO BLDGINSPTYPE (INSPTYPEKEY, INSPTYPE, DESCRIPTION, APTYPEKEY, SCHEDCONDHANDLERKEY, ADDONPROCSTATEKEY, EFFECTIVEDATE, EXPIREDATE) VALUES
    (2, 'FOOT', 'Footing', 2, 2, 3, '2020-01-01 00:00:00', NULL),
    (3, 'FRAME', 'Framing', 2, NULL, 3, NULL, NULL),
    (4, 'FINAL', 'Final building', 2, 2, 3, NULL, NULL),
    (5, 'ELEC', 'Electrical rough-in', 3, NULL, 3, NULL, NULL),
    (6, 'FIRE', 'Fire and life safety', 3, 2, 3, NULL, NULL),
    (7, 'PLMB', 'Plumbing (retired)', 2, NULL, 3, NULL, datetime('now', 'start of day', '-30 days'));

INSERT INTO BLDGVIOLSTATUS (CODE, DESCRIPTION, ISCLOSED) VALUES
    ('OPEN', 'Open', 'N'), ('NOTICE', 'Notice issued', 'N'), ('CORR', 'Corrected', 'Y'), ('COMP', 'Complied', 'Y');

-- RESULTACTION: 0 none, 1 re-inspection, 2 complies. APPR closes open violations itself (COMP);
-- COMPLY asks for the compliance information.
INSERT INTO BLDGINSPRESULT (CODE, DESCRIPTION, CHECKFORPARTIAL, RESULTACTION, AUTOCOMPLSTATUS, EFFECTIVEDATE, EXPIREDATE) VALUES
    ('APPR', 'Approved', 'N', 2, 'COMP', '2020-01-01 00:00:00', NULL),
    ('COMPLY', 'Complies with conditions', 'N', 2, ' ', NULL, NULL),
    ('CORR', 'Corrections required', 'N', 1, ' ', NULL, NULL),
    ('NOACC', 'No access', 'N', 1, ' ', NULL, NULL),
    ('PART', 'Partial approval', 'Y', 0, ' ', NULL, NULL),
    ('CANC', 'Cancelled', 'N', 0, ' ', NULL, NULL),
    ('OLD', 'Disapproved (retired code)', 'N', 1, ' ', NULL, datetime('now', 'start of day', '-10 days'));

-- FOOT and FRAME take only the structural codes; FINAL takes every code; ELEC and FIRE have no group (every code).
INSERT INTO BLDGFILTERGROUP (FILTERGROUPKEY, NAME, GROUPTYPE, SHOWALLCODE) VALUES (2, 'Structural', 1, 'N'), (3, 'Final - all codes', 1, 'Y');
INSERT INTO BLDGFILTERGROUPINSPTYPE (LINKKEY, FILTERGROUPKEY, INSPTYPEKEY) VALUES (2, 2, 2), (3, 2, 3), (4, 3, 4);
INSERT INTO BLDGINSPRESULTGROUPLINK (LINKKEY, FILTERGROUPKEY, RESULT) VALUES (2, 2, 'APPR'), (3, 2, 'CORR'), (4, 2, 'PART'), (5, 2, 'NOACC');

INSERT INTO BLDGINSPDTLTYPE (APBLDGINSPDTLTYPEKEY, INSPTYPEKEY, ACCESSID, DESCRIPTION, DISPLAYORDER, PAGEPATH, CLASSNAME, ADDONCONDHANDLERKEY) VALUES
    (2, 5, 2, 'Electrical panel check', 1, 'BldgInspectionDetailBlankPage.ascx', 'Welririx.CDR.Building.ProjInspectionDetailBlankPage', NULL),
    (3, 3, 3, 'Smoke detectors', 2, 'BldgInspectionDetailBlankPage.ascx', 'Welririx.CDR.Building.ProjInspectionDetailBlankPage', NULL),
    (4, 6, 4, 'Special inspection report', 3, 'BldgInspectionDetailBlankPage.ascx', 'Welririx.CDR.Building.ProjInspectionDetailBlankPage', NULL);

-- About a dozen inspections over the current month (day offsets from its first day).
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, CALLDTTM, CALLBY, SCHEDDTTM, SCHEDBY, ASSIGNEDTO,
                      TIMEPREF, INSPECTEDBY, STARTDTTM, COMPLETEDDTTM, RESULT, RESULTDTTM, RESULTBY, ISPARTIAL, INSPHOURS, COMMENTS) VALUES
    (2, 2, 1, 2, 'Rear footing', datetime('now', 'start of month', '-2 days', '+10 hours'), 'CLERK', datetime('now', 'start of month', '+1 days', '+9 hours'), 'CLERK', 'INSP1',
        'AM', 'INSP1', datetime('now', 'start of month', '+1 days', '+9 hours'), datetime('now', 'start of month', '+1 days', '+10 hours'), 'CORR', datetime('now', 'start of month', '+1 days', '+10 hours'), 'INSP1', 'N', 1, 'Rebar cover short at north corner'),
    (3, 2, 2, 2, 'Rear footing', datetime('now', 'start of month', '+1 days', '+11 hours'), 'INSP1', datetime('now', 'start of month', '+4 days', '+9 hours'), 'INSP1', 'INSP1',
        'AM', 'INSP1', datetime('now', 'start of month', '+4 days', '+9 hours'), datetime('now', 'start of month', '+4 days', '+10 hours'), 'APPR', datetime('now', 'start of month', '+4 days', '+10 hours'), 'INSP1', 'N', 0.5, 'Corrected'),
    (4, 3, 1, 2, 'Addition framing', datetime('now', 'start of month', '+5 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+9 days', '+10 hours'), 'CLERK', 'INSP1',
        'AM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, 'Call 30 minutes ahead'),
    (5, 4, 1, 2, 'Whole building', datetime('now', 'start of month', '+6 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+20 days', '+13 hours'), 'CLERK', 'INSP1',
        'PM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, NULL),
    (6, 5, 1, 3, 'Ground floor', datetime('now', 'start of month', '+0 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+2 days', '+11 hours'), 'CLERK', 'INSP2',
        'AM', 'INSP2', datetime('now', 'start of month', '+2 days', '+11 hours'), datetime('now', 'start of month', '+2 days', '+12 hours'), 'PART', datetime('now', 'start of month', '+2 days', '+12 hours'), 'INSP2', 'Y', 1.5, 'Front half only'),
    (7, 5, 2, 3, 'Ground floor', datetime('now', 'start of month', '+2 days', '+13 hours'), 'INSP2', datetime('now', 'start of month', '+8 days', '+14 hours'), 'INSP2', 'INSP2',
        'PM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, 'Rear half'),
    (8, 6, 1, 3, 'Ground floor', datetime('now', 'start of month', '+3 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+14 days', '+9 hours', '+30 minutes'), 'CLERK', 'INSP2',
        'AM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, NULL),
    (9, 6, 2, 3, 'Ground floor', datetime('now', 'start of month', '+7 days', '+9 hours'), 'CLERK', NULL, ' ', ' ',
        ' ', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, 'Waiting for sprinkler certificate'),
    (10, 3, 1, 4, 'Garage framing', datetime('now', 'start of month', '+1 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+6 days', '+9 hours'), 'CLERK', 'INSP1',
        'AM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, NULL),
    (11, 4, 1, 4, 'Garage', datetime('now', 'start of month', '+3 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+24 days', '+10 hours'), 'CLERK', 'INSP2',
        'AM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, NULL),
    (12, 5, 1, 5, 'Pump house', datetime('now', 'start of month', '+4 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+11 days', '+15 hours'), 'CLERK', ' ',
        'PM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, 'Inspector to be assigned'),
    (13, 6, 1, 5, 'Pump house', datetime('now', 'start of month', '+5 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+16 days', '+10 hours'), 'CLERK', 'INSP1',
        'AM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, NULL),
    (14, 5, 2, 5, 'Control room', datetime('now', 'start of month', '+6 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+27 days', '+9 hours'), 'CLERK', 'INSP2',
        'AM', ' ', NULL, NULL, ' ', NULL, ' ', 'N', 0, NULL);
UPDATE BLDGINSP SET ISSCHEDULED = CASE WHEN SCHEDDTTM IS NULL THEN 'N' ELSE 'Y' END,
    ISASSIGNED = CASE WHEN TRIM(ASSIGNEDTO) = '' THEN 'N' ELSE 'Y' END,
    ODOMSTART = 0, ODOMSTOP = 0, SAMETRIPINSP = 0, INSPSTATUS = ' ', LASTMODDTTM = COALESCE(RESULTDTTM, CALLDTTM);

INSERT INTO BLDGINSPCODEVIOL (CODEVIOLKEY, APBLDGINSPKEY, CODEVIOLATION, VIOLDTTM, VIOLSTATUS, STATUSDTTM, LOC) VALUES
    (2, 4, 'IRC R602.3 stud spacing', datetime('now', 'start of month', '+1 days', '+10 hours'), 'OPEN', datetime('now', 'start of month', '+1 days', '+10 hours'), 'East wall'),
    (3, 4, 'IRC R502.6 joist hangers missing', datetime('now', 'start of month', '+1 days', '+10 hours'), 'NOTICE', datetime('now', 'start of month', '+2 days', '+8 hours'), 'Floor 2'),
    (4, 4, 'IRC R311.7 stair headroom', datetime('now', 'start of month', '+1 days', '+10 hours'), 'CORR', datetime('now', 'start of month', '+3 days', '+8 hours'), 'Stair'),
    (5, 8, 'IFC 906 portable extinguisher missing', datetime('now', 'start of month', '+2 days', '+12 hours'), 'OPEN', datetime('now', 'start of month', '+2 days', '+12 hours'), 'Sales floor');

INSERT INTO BLDGINSPDTL (APBLDGINSPDTLKEY, APBLDGINSPKEY, APBLDGINSPDTLTYPEKEY) VALUES (2, 7, 2), (3, 4, 3);
INSERT INTO BLDGINSPDTLLOG (LOGKEY, APBLDGINSPDTLKEY, LOGDTTM, LOGBY, DESCRIPTION) VALUES
    (2, 2, datetime('now', 'start of month', '+2 days', '+13 hours'), 'INSP2', 'Detail added'),
    (3, 2, datetime('now', 'start of month', '+2 days', '+14 hours'), 'INSP2', 'Panel schedule missing');
INSERT INTO BLDGINSPLOG (LOGKEY, APBLDGINSPKEY, LOGDTTM, LOGBY, DESCRIPTION) VALUES
    (2, 2, datetime('now', 'start of month', '+1 days', '+10 hours'), 'INSP1', 'Result recorded: CORR'),
    (3, 3, datetime('now', 'start of month', '+4 days', '+10 hours'), 'INSP1', 'Result recorded: APPR'),
    (4, 6, datetime('now', 'start of month', '+2 days', '+12 hours'), 'INSP2', 'Result recorded: PART');

-- An open inspection on the last day of the month (the calendar counts it).
INSERT INTO BLDGINSP (APBLDGINSPKEY, INSPTYPEKEY, TYPENO, APBLDGKEY, LOC, CALLDTTM, CALLBY, SCHEDDTTM, SCHEDBY, ASSIGNEDTO, ISSCHEDULED, ISASSIGNED,
                      TIMEPREF, INSPECTEDBY, RESULT, RESULTBY, ISPARTIAL, INSPHOURS, ODOMSTART, ODOMSTOP, SAMETRIPINSP, COMMENTS, INSPSTATUS, LASTMODDTTM) VALUES
    (40, 5, 3, 3, 'Ground floor', datetime('now', 'start of month', '+8 days', '+9 hours'), 'CLERK', datetime('now', 'start of month', '+1 month', '-1 day', '+14 hours'), 'CLERK', 'INSP2', 'Y', 'Y',
        'PM', ' ', ' ', ' ', 'N', 0, 0, 0, 0, 'Final electrical', ' ', datetime('now', 'start of month', '+8 days', '+9 hours'));
-- A partial visit that complies so far asks for compliance and the re-inspection in one popup.
INSERT INTO BLDGINSPRESULT (CODE, DESCRIPTION, CHECKFORPARTIAL, RESULTACTION, AUTOCOMPLSTATUS, EFFECTIVEDATE, EXPIREDATE) VALUES
    ('PARTOK', 'Partial, complies so far', 'Y', 2, ' ', NULL, NULL);

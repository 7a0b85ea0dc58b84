-- The schema of the inspection assignment setup (SQLite). The Employee table is the Resources
-- module's; dates are ISO text, NULL when unset.
CREATE TABLE IF NOT EXISTS ApplicationTypeCategory (
	ApplicationTypeCategoryKey INTEGER PRIMARY KEY,
	CategoryName TEXT NOT NULL,
	ParentCategory INTEGER
);
CREATE TABLE IF NOT EXISTS ApplicationType (
	ApplicationTypeKey INTEGER PRIMARY KEY,
	ApplicationType TEXT NOT NULL,
	Description TEXT,
	ApplicationTypeCategory INTEGER REFERENCES ApplicationTypeCategory
);
CREATE TABLE IF NOT EXISTS InspectionType (
	InspectionTypeKey INTEGER PRIMARY KEY,
	Code TEXT NOT NULL,
	Description TEXT,
	ApplicationType INTEGER REFERENCES ApplicationType
);
CREATE TABLE IF NOT EXISTS BuildingInspectionAssignmentGroup (
	AssignmentGroupKey INTEGER PRIMARY KEY,
	AssignmentGroup TEXT NOT NULL UNIQUE,
	EffectiveDate TEXT,
	ExpireDate TEXT
);
CREATE TABLE IF NOT EXISTS Employee (
	EmployeeID TEXT PRIMARY KEY,
	Name TEXT,
	IsInspector INTEGER NOT NULL DEFAULT 0
);
CREATE TABLE IF NOT EXISTS BuildingInspectionAssignment (
	AssignmentKey INTEGER PRIMARY KEY,
	ApplicationTypeKey INTEGER REFERENCES ApplicationType,
	InspectionTypeKey INTEGER REFERENCES InspectionType,
	AssignmentGroupKey INTEGER REFERENCES BuildingInspectionAssignmentGroup,
	EmployeeID TEXT REFERENCES Employee,
	AssignmentArea TEXT
);

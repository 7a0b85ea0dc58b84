-- A few rows of each table to try the applet on; safe to run again.
INSERT OR IGNORE INTO ApplicationTypeCategory VALUES
	(1, 'Application Types', NULL),
	(2, 'Residential', 1),
	(3, 'Commercial', 1),
	(4, 'Single Family', 2),
	(5, 'Industrial', 3);
INSERT OR IGNORE INTO ApplicationType VALUES
	(1, 'RES', 'Residential Building', 2),
	(2, 'SFD', 'Single Family Dwelling', 4),
	(3, 'COM', 'Commercial Building', 3),
	(4, 'SGN', 'Sign Permit', 1);
INSERT OR IGNORE INTO InspectionType VALUES
	(1, 'FTG', 'Footing', 1),
	(2, 'FRM', 'Framing', 1),
	(3, 'FIN', 'Final', 1),
	(4, 'FTG', 'Footing', 2),
	(5, 'ELE', 'Electrical', 3);
INSERT OR IGNORE INTO BuildingInspectionAssignmentGroup VALUES
	(1, 'NORTH', '2020-01-01', NULL),
	(2, 'SOUTH', NULL, NULL),
	(3, 'OLD', '2019-01-01', '2021-01-01'),
	(4, 'FUTURE', '2099-01-01', NULL);
INSERT OR IGNORE INTO Employee VALUES
	('E100', 'Ann Archer', 1),
	('E200', 'Ben Brooks', 1),
	('E300', 'Cal Clerk', 0);
INSERT OR IGNORE INTO BuildingInspectionAssignment VALUES
	(1, 1, 1, 1, 'E100', 'N1'),
	(2, 1, 1, 1, 'E200', 'N2'),
	(3, 1, 1, 2, 'E100', 'S1'),
	(4, 1, 2, 1, 'E200', 'N1');

using System.Collections.Generic;
using System.IO;
using System.Linq;
using Welririx.CDR.Building.Example;
using Welririx.Datastore;
using Welririx.UI.Web;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Welririx.CDR.Building.Tests
{
	/// <summary>
	/// Drives the applet as the console start does, over a database made in a temporary folder.
	/// </summary>
	public class Session
	{
		public const string Tree = @"INSERT INTO ApplicationTypeCategory VALUES (1, 'Root', NULL), (2, 'Residential', 1);
			INSERT INTO ApplicationType VALUES (1, 'RES', 'Residential Building', 2), (2, 'SGN', 'Sign', 1);
			INSERT INTO InspectionType VALUES (1, 'FTG', 'Footing', 1), (2, 'FRM', 'Framing', 1);
			INSERT INTO BuildingInspectionAssignmentGroup VALUES (1, 'NORTH', NULL, NULL), (2, 'SOUTH', NULL, NULL);
			INSERT INTO Employee VALUES ('E1', 'Ann', 1), ('E2', 'Ben', 1), ('E3', 'Cal', 0);";

		private readonly StringWriter m_output = new StringWriter();

		public Session(string sRows, string sRights = "3701,3703")
		{
			string sDir = Directory.CreateTempSubdirectory().FullName;
			string sSql = Path.Combine(sDir, "rows.sql");
			File.WriteAllText(sSql, sRows);
			Page = Program.Start(new[] { "--db", Path.Combine(sDir, "test.db"), "--sql", sSql, "--rights", sRights }, m_output);
		}

		public WebPage Page { get; }

		/// <summary>
		/// Carries out console lines; what the page showed for them, from the start for none.
		/// </summary>
		public string Run(params string[] lines)
		{
			if (lines.Length > 0)
			{
				m_output.GetStringBuilder().Clear();
			}
			foreach (string sLine in lines)
			{
				Program.Execute(Page, sLine);
			}
			return m_output.ToString();
		}

		/// <summary>
		/// The assignments as "application type, inspection type, group, inspector, area" lines.
		/// </summary>
		public static List<string> Assignments()
		{
			return Database.Query("SELECT ApplicationTypeKey, InspectionTypeKey, AssignmentGroupKey, EmployeeID, AssignmentArea " +
				"FROM BuildingInspectionAssignment ORDER BY AssignmentKey").Select(r => string.Join(" ", r)).ToList();
		}
	}
}

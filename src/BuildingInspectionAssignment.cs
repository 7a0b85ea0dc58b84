/*
 * Reads and writes inspector assignments through parameterized SQL. Each row is joined with its
 * assignment group, so one query fills both the assignment and its group. Writes name the group by
 * its code, and the SQL turns that code into the group key. A write reports Success when at least
 * one row changed and NoDataFound otherwise. The collection filters on whichever keys are
 * non-zero.
 */
using System;
using System.Collections;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;
using Welririx.Resources;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// The inspector assigned to an assignment area, for an application type, an inspection type and
	/// an assignment group.
	/// </summary>
	public interface IBuildingInspectionAssignment
	{
		int AssignmentKey { get; set; }
		IApplicationType BuildingType { get; }
		IInspectionType InspectionType { get; }
		IBuildingInspectionAssignmentGroup AssignmentGroup { get; }
		Employee Inspector { get; }
		string AssignmentArea { get; set; }
		Result LoadByKey();
		Result AddInspectionAssignment();
		Result UpdateInspectionAssignment();
		Result DeleteInspectionAssignment();
		Result CheckAssignmentArea(int nInspectionTypeKey, int nAssignmentKey, string sAssignmentGroup,
			string sAssignmentArea, ref bool bDuplicate);
	}

	/// <summary>
	/// The assignments of an application type, an inspection type and an assignment group's key.
	/// </summary>
	public interface IBuildingInspectionAssignmentCollection : IEnumerable
	{
		int BuildingType { get; set; }
		int InspectionType { get; set; }
		int AssignmentGroup { get; set; }
		int Count { get; }
		Result Load();
		Result Clear();
	}

	public class BuildingInspectionAssignment : IBuildingInspectionAssignment
	{
		/// <summary>
		/// The group columns come first, in the order BuildingInspectionAssignmentGroup.Read
		/// expects at indexes 0 to 3, and the assignment's own columns follow at 4 to 8, so
		/// reordering either list breaks Read.
		/// </summary>
		internal const string m_SELECT = "SELECT g.AssignmentGroupKey, g.AssignmentGroup, g.EffectiveDate, g.ExpireDate, " +
			"a.AssignmentKey, a.ApplicationTypeKey, a.InspectionTypeKey, a.EmployeeID, a.AssignmentArea " +
			"FROM BuildingInspectionAssignment a JOIN BuildingInspectionAssignmentGroup g " +
			"ON g.AssignmentGroupKey = a.AssignmentGroupKey ";

		private readonly BuildingInspectionAssignmentGroup m_group = new BuildingInspectionAssignmentGroup();

		public int AssignmentKey { get; set; }
		public IApplicationType BuildingType { get; } = new ApplicationType();
		public IInspectionType InspectionType { get; } = new InspectionType();
		public IBuildingInspectionAssignmentGroup AssignmentGroup
		{
			get { return m_group; }
		}
		public Employee Inspector { get; } = new Employee();
		public string AssignmentArea { get; set; }

		/// <summary>
		/// Loads the assignment of AssignmentKey; NoDataFound when there is none.
		/// </summary>
		public Result LoadByKey()
		{
			// Only the first row is read; with no row the result is NoDataFound and the properties
			// keep their values.
			return BusinessObject.Load(Database.Query(m_SELECT + "WHERE a.AssignmentKey = @p0", AssignmentKey),
				row => Read(row));
		}

		/// <summary>
		/// Adds the assignment, in the group whose code is AssignmentGroup.AssignmentGroup.
		/// </summary>
		public Result AddInspectionAssignment()
		{
			// The group key comes from the group row whose code matches, so when no group has that
			// code the SELECT yields nothing, no row is inserted and the result is NoDataFound.
			return Changed(Database.Execute("INSERT INTO BuildingInspectionAssignment " +
				"(ApplicationTypeKey, InspectionTypeKey, AssignmentGroupKey, EmployeeID, AssignmentArea) " +
				"SELECT @p0, @p1, AssignmentGroupKey, @p3, @p4 FROM BuildingInspectionAssignmentGroup WHERE AssignmentGroup = @p2",
				BuildingType.ApplicationTypeKey, InspectionType.InspectionTypeKey, AssignmentGroup.AssignmentGroup,
				Inspector.EmployeeID, AssignmentArea));
		}

		public Result UpdateInspectionAssignment()
		{
			// @p0 is the key in the WHERE clause, and @p1 to @p5 are the new values, with the
			// group named by its code; a key with no row gives NoDataFound.
			return Changed(Database.Execute("UPDATE BuildingInspectionAssignment SET ApplicationTypeKey = @p1, " +
				"InspectionTypeKey = @p2, AssignmentGroupKey = (SELECT AssignmentGroupKey FROM BuildingInspectionAssignmentGroup " +
				"WHERE AssignmentGroup = @p3), EmployeeID = @p4, AssignmentArea = @p5 WHERE AssignmentKey = @p0",
				AssignmentKey, BuildingType.ApplicationTypeKey, InspectionType.InspectionTypeKey,
				AssignmentGroup.AssignmentGroup, Inspector.EmployeeID, AssignmentArea));
		}

		public Result DeleteInspectionAssignment()
		{
			return Changed(Database.Execute("DELETE FROM BuildingInspectionAssignment WHERE AssignmentKey = @p0", AssignmentKey));
		}

		/// <summary>
		/// Duplicate when another assignment (another key) of that inspection type and group holds
		/// the area.
		/// </summary>
		public Result CheckAssignmentArea(int nInspectionTypeKey, int nAssignmentKey, string sAssignmentGroup,
			string sAssignmentArea, ref bool bDuplicate)
		{
			// The application type is not matched. The row whose key is nAssignmentKey is skipped,
			// so an edit does not clash with itself. Example: type 5, key 12, group A and area
			// North is a duplicate only if some other assignment of type 5 in group A holds North.
			bDuplicate = Database.Query(m_SELECT + "WHERE a.InspectionTypeKey = @p0 AND a.AssignmentKey <> @p1 " +
				"AND g.AssignmentGroup = @p2 AND a.AssignmentArea = @p3",
				nInspectionTypeKey, nAssignmentKey, sAssignmentGroup, sAssignmentArea).Count > 0;
			return Result.Success;
		}

		internal BuildingInspectionAssignment Read(object[] row)
		{
			// Fills the group from columns 0 to 3 of the same joined row; only the keys of the
			// application type, inspection type and inspector are set.
			m_group.Read(row);
			AssignmentKey = Convert.ToInt32(row[4]);
			BuildingType.ApplicationTypeKey = Convert.ToInt32(row[5]);
			InspectionType.InspectionTypeKey = Convert.ToInt32(row[6]);
			Inspector.EmployeeID = Convert.ToString(row[7]);
			AssignmentArea = Convert.ToString(row[8]);
			return this;
		}

		private static Result Changed(int nRows)
		{
			return nRows > 0 ? Result.Success : Result.NoDataFound;
		}
	}

	public class BuildingInspectionAssignmentCollection : BusinessCollection<BuildingInspectionAssignment>,
		IBuildingInspectionAssignmentCollection
	{
		public int BuildingType { get; set; }
		public int InspectionType { get; set; }
		public int AssignmentGroup { get; set; }

		/// <summary>
		/// Loads the assignments, filtered on each key that is set.
		/// </summary>
		public Result Load()
		{
			// A key of 0 drops its filter: with InspectionType 5 and the others 0, every
			// assignment of inspection type 5 in any application type and group is loaded, in key
			// order.
			return Fill(Database.Query(BuildingInspectionAssignment.m_SELECT +
				"WHERE (@p0 = 0 OR a.ApplicationTypeKey = @p0) AND (@p1 = 0 OR a.InspectionTypeKey = @p1) " +
				"AND (@p2 = 0 OR a.AssignmentGroupKey = @p2) ORDER BY a.AssignmentKey",
				BuildingType, InspectionType, AssignmentGroup),
				row => new BuildingInspectionAssignment().Read(row));
		}
	}
}

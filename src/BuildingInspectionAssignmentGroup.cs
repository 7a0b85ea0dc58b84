/*
 * Reads assignment groups: one group by its code, or all of them ordered by code. Read turns a row
 * of the four selected columns into a group and is shared with the assignment query, whose joined
 * rows start with the same columns.
 */
using System;
using System.Collections;
using System.Globalization;

using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// A group of inspection assignments, in force between its effective and expiry dates.
	/// </summary>
	public interface IBuildingInspectionAssignmentGroup
	{
		int AssignmentGroupKey { get; }
		string AssignmentGroup { get; set; }
		DateTime EffectiveDate { get; }
		DateTime ExpireDate { get; }
		Result Load();
		Result LoadByID();
	}

	/// <summary>
	/// All assignment groups.
	/// </summary>
	public interface IBuildingInspectionAssignmentGroupCollection : IEnumerable
	{
		Result Load();
	}

	public class BuildingInspectionAssignmentGroup : IBuildingInspectionAssignmentGroup
	{
		internal const string m_SELECT =
			"SELECT AssignmentGroupKey, AssignmentGroup, EffectiveDate, ExpireDate FROM BuildingInspectionAssignmentGroup ";

		public int AssignmentGroupKey { get; set; }
		public string AssignmentGroup { get; set; }
		/// <summary>DateTime.MinValue when unset.</summary>
		public DateTime EffectiveDate { get; set; }
		/// <summary>DateTime.MinValue when unset.</summary>
		public DateTime ExpireDate { get; set; }

		/// <summary>
		/// Loads the group whose code is AssignmentGroup; NoDataFound when there is none.
		/// </summary>
		public Result Load()
		{
			// Looks up by the code, not by AssignmentGroupKey; with several matching rows only the
			// first is read.
			return BusinessObject.Load(Database.Query(m_SELECT + "WHERE AssignmentGroup = @p0", AssignmentGroup),
				row => Read(row));
		}

		/// <summary>
		/// Same lookup by code as Load.
		/// </summary>
		public Result LoadByID()
		{
			return Load();
		}

		internal BuildingInspectionAssignmentGroup Read(object[] row)
		{
			AssignmentGroupKey = Convert.ToInt32(row[0]);
			AssignmentGroup = Convert.ToString(row[1]);
			EffectiveDate = ToDate(row[2]);
			ExpireDate = ToDate(row[3]);
			return this;
		}

		private static DateTime ToDate(object value)
		{
			// A NULL column arrives as a non-string value and gives DateTime.MinValue; a text date
			// is parsed with the invariant culture, so the result does not depend on the machine's
			// culture settings.
			return value is string ? DateTime.Parse((string)value, CultureInfo.InvariantCulture) : DateTime.MinValue;
		}
	}

	public class BuildingInspectionAssignmentGroupCollection : BusinessCollection<BuildingInspectionAssignmentGroup>,
		IBuildingInspectionAssignmentGroupCollection
	{
		public Result Load()
		{
			return Fill(Database.Query(BuildingInspectionAssignmentGroup.m_SELECT + "ORDER BY AssignmentGroup"),
				row => new BuildingInspectionAssignmentGroup().Read(row));
		}
	}
}

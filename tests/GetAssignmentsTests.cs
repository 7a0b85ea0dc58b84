/*
 * Checks how the child applet opened from a tree-node menu copies one inspection type's
 * assignments into another. When the target already has assignments, a modal window asks first,
 * and its Replace, Add or Cancel choice decides what the child's OK does. A group node limits the
 * counting, deleting and copying to that group.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class GetAssignmentsTests
	{
		// Inspection type 1 has assignments in NORTH and SOUTH, 2 two in NORTH, 3 none.
		private const string m_ROWS = Session.Tree + "INSERT INTO InspectionType VALUES (3, 'FIN', 'Final', 1);" +
			"INSERT INTO BuildingInspectionAssignment VALUES (1, 1, 1, 1, 'E1', 'N1'), (2, 1, 1, 2, 'E2', 'S1'), " +
			"(3, 1, 2, 1, 'E2', 'N1'), (4, 1, 2, 1, 'E1', 'N2');";

		/// <summary>
		/// This page line is printed only when the target already holds assignments.
		/// </summary>
		private const string m_MODAL = "Modal \"Assignments Exist\" HasInspectionAssignments.aspx";

		[Fact]
		public void WithoutAssignmentsTheChildCopiesThoseOfTheChosenInspectionType()
		{
			Session session = new Session(m_ROWS);

			// Type 3 holds no assignments, so no modal opens, and OK on row 1 copies type 1's two
			// rows as keys 5 and 6, keeping their groups and areas.
			Assert.Contains("Page GetAssignedInspectors.aspx\nGrid gdInspectionTypes\n  Inspection Type Key=3 | Code=FIN",
				session.Run("OnInspTypeGetAssignments REVW_3_1").Replace("\r", ""));
			Assert.Equal(GetAssignedInspectorsApplet.DuplicateType.ALL, session.Page.Active.GetStateValue("GetDuplicateType"));
			Assert.EndsWith("SwapView uccTypes InspectionAssignmentBlank.ascx\n", session.Run("set gdInspectionTypes 1", "OnOK").Replace("\r", ""));
			Assert.Equal(new[] { "1 3 1 E1 N1", "1 3 2 E2 S1" }, Session.Assignments().GetRange(4, 2));
		}

		[Fact]
		public void ReplaceDeletesTheTargetsAssignmentsThenCopies()
		{
			Session session = new Session(m_ROWS);

			// Type 2 holds keys 3 and 4, so the modal opens, and Replace deletes both before
			// copying.
			Assert.Contains(m_MODAL, session.Run("OnInspTypeGetAssignments REVW_2_1"));
			session.Run("OnHasAssignmentsReplaceClick", "set gdInspectionTypes 1", "OnOK");

			Assert.Equal(new[] { "1 1 1 E1 N1", "1 1 2 E2 S1", "1 2 1 E1 N1", "1 2 2 E2 S1" }, Session.Assignments());
		}

		[Fact]
		public void AddKeepsTheTargetsAssignmentsAndCopiesNoAreaTwice()
		{
			Session session = new Session(m_ROWS);

			// Type 2 NORTH already has N1, so only SOUTH's S1 is copied, as key 5.
			session.Run("OnInspTypeGetAssignments REVW_2_1", "OnHasAssignmentsAddClick", "set gdInspectionTypes 1", "OnOK");

			Assert.Equal(new[] { "1 2 1 E2 N1", "1 2 1 E1 N2", "1 2 2 E2 S1" }, Session.Assignments().GetRange(2, 3));
		}

		[Fact]
		public void CancelCopiesNothing()
		{
			Session session = new Session(m_ROWS);

			// Cancel in the modal opens no child, and Cancel in the child copies nothing.
			Assert.DoesNotContain("GetAssignedInspectors", session.Run("OnInspTypeGetAssignments REVW_2_1", "OnHasAssignmentsCancelClick"));
			Assert.IsType<InspectionAssignmentSetupApplet>(session.Page.Active);
			session.Run("OnInspTypeGetAssignments REVW_3_1", "set gdInspectionTypes 1", "OnCancel");
			Assert.Equal(4, Session.Assignments().Count);
		}

		[Fact]
		public void AGroupNodeCountsDeletesAndCopiesThatGroupOnly()
		{
			Session session = new Session(m_ROWS);

			// Type 2 has nothing in SOUTH, so no modal opens and only type 1's SOUTH row is
			// copied. NORTH's Replace then removes keys 3 and 4 but keeps key 5, and adds E1 N1 as
			// key 6.
			Assert.DoesNotContain(m_MODAL, session.Run("OnGetAssignments AGRP_SOUTH_2_1"));
			Assert.Equal("SOUTH", session.Page.Active.GetStateValue("GetGroup"));
			session.Run("set gdInspectionTypes 1", "OnOK");
			Assert.Contains(m_MODAL, session.Run("OnGetAssignments AGRP_NORTH_2_1"));
			Assert.EndsWith("Grid uccTypes:gdAssignmentList\n  Assignment Key=6 | Inspector=E1 | Assignment Area=N1\n",
				session.Run("OnHasAssignmentsReplaceClick", "set gdInspectionTypes 1", "OnOK").Replace("\r", ""));
			Assert.Equal(new[] { "1 1 1 E1 N1", "1 1 2 E2 S1", "1 2 2 E2 S1", "1 2 1 E1 N1" }, Session.Assignments());
		}
	}
}

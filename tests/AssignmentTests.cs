/*
 * Drives the setup applet with console lines over three assignments, and checks both what the page
 * prints and the BuildingInspectionAssignment rows that are left. Showing a group node fills the
 * assignment grid and saves that node's keys in state. The add, update and delete lines post grid
 * changes that are checked against the group's areas and the Employee table.
 */
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class AssignmentTests
	{
		/// <summary>
		/// Keys 1 and 2 sit in group 1 (NORTH in Tree) for inspection type 1, and key 3 sits in
		/// NORTH for inspection type 2.
		/// </summary>
		private const string m_ROWS = Session.Tree + "INSERT INTO BuildingInspectionAssignment VALUES " +
			"(1, 1, 1, 1, 'E1', 'N1'), (2, 1, 1, 1, 'E2', 'N2'), (3, 1, 2, 1, 'E2', 'N3');";

		/// <summary>
		/// Shows NORTH for inspection type 1, so the grid holds keys 1 and 2, and later posts act
		/// on that group.
		/// </summary>
		private static Session ShowNorth()
		{
			Session session = new Session(m_ROWS);
			session.Run("DisplayNodeGrid AGRP_NORTH_1_1");
			return session;
		}

		[Fact]
		public void ShowingAGroupKeepsItsKeysAndShowsItsAssignments()
		{
			Session session = new Session(m_ROWS);

			// AGRP_NORTH_2_1 gives group NORTH, inspection type 2 and application type 1, as the
			// state checks below confirm, so only key 3 is listed.
			string sShown = session.Run("DisplayNodeGrid AGRP_NORTH_2_1").Replace("\r", "");

			Assert.Equal("SwapView uccTypes InspectionAssignmentSetupGrid.ascx\nGrid uccTypes:gdAssignmentList\n" +
				"  Assignment Key=3 | Inspector=E2 | Assignment Area=N3\n", sShown);
			Assert.Equal(1, session.Page.Active.GetStateValue("AssignmentAppTypeKey"));
			Assert.Equal(2, session.Page.Active.GetStateValue("AssignmentInspectionTypeKey"));
			Assert.Equal("NORTH", session.Page.Active.GetStateValue("AssignmentGroup"));
		}

		[Fact]
		public void AGroupThatNoLongerLoadsShowsAnEmptyGrid()
		{
			// GONE is no group in Tree, so the grid header prints with no rows under it.
			Assert.EndsWith("Grid uccTypes:gdAssignmentList\n", ShowNorth().Run("DisplayNodeGrid AGRP_GONE_1_1").Replace("\r", ""));
		}

		[Fact]
		public void AddSavesTheAssignmentForTheGroupAndShowsIt()
		{
			Session session = ShowNorth();

			// The new row takes key 4, which is the fourth row by key, and gets the shown node's
			// types and group.
			Assert.Contains("Assignment Key=4 | Inspector=E1 | Assignment Area=N3", session.Run("add gcInspector=E1 gcAssignmentArea=N3"));
			Assert.Equal("1 1 1 E1 N3", Session.Assignments()[3]);
		}

		[Fact]
		public void AddRefusesAnAreaThatTheGroupHoldsForTheInspectionType()
		{
			Session session = ShowNorth();

			// Key 2 already holds N2 in this group and type.
			Assert.Contains("Validation uccTypes:gdAssignmentList!gcInspector: The assignment area has been assigned to another inspector.",
				session.Run("add gcInspector=E1 gcAssignmentArea=N2"));
			Assert.Equal(3, Session.Assignments().Count);
		}

		[Fact]
		public void AddRefusesAnEmployeeWhoIsUnknownOrNoInspector()
		{
			Session session = ShowNorth();

			// E9 is not in Employee, and E3 has IsInspector 0.
			foreach (string sEmployee in new[] { "E9", "E3" })
			{
				Assert.Contains("Validation uccTypes:gdAssignmentList!gcInspector: Invalid Inspector ID",
					session.Run("add gcInspector=" + sEmployee + " gcAssignmentArea=N7"));
			}
			Assert.Equal(3, Session.Assignments().Count);
		}

		[Fact]
		public void UpdateChangesTheAssignmentWhichMayKeepItsOwnArea()
		{
			Session session = ShowNorth();

			// Keeping its own area N2 passes, but taking key 1's N1 fails.
			Assert.Contains("Assignment Key=2 | Inspector=E1 | Assignment Area=N2", session.Run("update gcAssignmentKey=2 gcInspector=E1 gcAssignmentArea=N2"));
			Assert.Contains("assigned to another inspector", session.Run("update gcAssignmentKey=2 gcInspector=E1 gcAssignmentArea=N1"));
			Assert.Equal("1 1 1 E1 N2", Session.Assignments()[1]);
		}

		[Fact]
		public void DeleteRemovesTheAssignmentAndAMissingKeyNothing()
		{
			Session session = ShowNorth();

			Assert.DoesNotContain("Assignment Key=2", session.Run("delete 2"));
			// A key that matches no row prints nothing, not even the grid.
			Assert.Equal("", session.Run("delete 99"));
			Assert.Equal(new[] { "1 1 1 E1 N1", "1 2 1 E2 N3" }, Session.Assignments());
		}

		[Fact]
		public void ThePopupListsTheInspectorsAndReturnsTheChosenOne()
		{
			Session session = ShowNorth();

			// The popup lists only employees whose IsInspector is 1, so E3 is missing.
			string sShown = session.Run("InspectorPopupSearch");

			Assert.Contains("  E2 Ben", sShown);
			Assert.DoesNotContain("E3", sShown);
			Assert.EndsWith("Popup returned: E2\n", session.Run("set lstInspectors E2", "OnSelect").Replace("\r", ""));
			Assert.IsType<InspectionAssignmentSetupApplet>(session.Page.Active);
		}
	}
}

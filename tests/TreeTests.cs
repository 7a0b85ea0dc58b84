/*
 * Checks the assignment tree: what opening prints and keeps, which child nodes each kind of node
 * adds, and when a node is marked as having none. It also checks which groups count as active, the
 * rights the menu needs, the view for non-group nodes and the state cleared on closing.
 */
using System;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
	public class TreeTests
	{
		[Fact]
		public void OpenShowsTheTreePageAndKeepsTheAssignmentCollection()
		{
			Session session = new Session(Session.Tree);

			// Run with no lines returns all output since the start.
			Assert.Equal("Page InspectionAssignmentSetupTree.aspx\n", session.Run().Replace("\r", ""));
			Assert.Equal("InspectionAssignmentSetupTree.aspx", session.Page.Active.GetStateValue("CurrentPage"));
			Assert.EndsWith("/InspectionAssignmentSetupTree.aspx", (string)session.Page.Active.GetStateValue("ActivePage"));
			Assert.IsType<BuildingInspectionAssignmentCollection>(session.Page.Active.CompList.GetByID("BuildingInspectionAssignment"));
		}

		[Fact]
		public void ExpandingTheRootListsCategoriesThenTypesAndMarksLeaves()
		{
			// Category 3 has nothing under it, while TCAT_2 holds TYPE_1, so only TCAT_3 and the
			// childless TYPE_2 get NoMoreTreeNodes.
			Session session = new Session(Session.Tree + "INSERT INTO ApplicationTypeCategory VALUES (3, 'Empty', 1);");

			string sShown = session.Run("ExpandSelectedNode treeNodeAppTypes");

			Assert.Contains("AddTreeNode treeNodeAppTypes > TCAT_2 \"Residential\" [folder]\nAddTreeNode treeNodeAppTypes > TYPE_2 \"SGN - Sign\"", sShown);
			Assert.Contains("NoMoreTreeNodes TCAT_3\n", sShown);
			Assert.Contains("NoMoreTreeNodes TYPE_2\n", sShown);
			Assert.DoesNotContain("NoMoreTreeNodes TCAT_2", sShown);
			Assert.Contains("AddTreeNode TCAT_2 > TYPE_1 \"RES - Residential Building\"", session.Run("ExpandSelectedNode TCAT_2"));
		}

		[Fact]
		public void ExpandingATypeListsItsInspectionTypesWithTheMenu()
		{
			string sShown = new Session(Session.Tree).Run("ExpandSelectedNode TYPE_1");

			// Node IDs read REVW_<inspection type>_<application type>, and with the default rights
			// 3701 and 3703 each node carries the menu.
			Assert.Contains("AddTreeNode TYPE_1 > REVW_1_1 \"FTG - Footing\" [page] menu: Get Assignments (OnInspTypeGetAssignments)", sShown);
			Assert.Contains("AddTreeNode TYPE_1 > REVW_2_1 \"FRM - Framing\"", sShown);
		}

		[Fact]
		public void ExpandingAnInspectionTypeListsTheGroupsActiveNow()
		{
			// The dates are made from today, so the test holds on any day. As the four groups
			// show, a group is listed only when its start is null or past and its end is null or
			// future.
			string sPast = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
			string sFuture = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
			Session session = new Session(Session.Tree + "INSERT INTO BuildingInspectionAssignmentGroup VALUES " +
				$"(3, 'STARTED', '{sPast}', '{sFuture}'), (4, 'EXPIRED', NULL, '{sPast}'), (5, 'COMING', '{sFuture}', NULL);");

			string sShown = session.Run("ExpandSelectedNode REVW_2_1");

			Assert.Contains("AddTreeNode REVW_2_1 > AGRP_NORTH_2_1 \"NORTH\" [page] menu: Get Assignments (OnGetAssignments)\nNoMoreTreeNodes AGRP_NORTH_2_1", sShown);
			Assert.Contains("AGRP_STARTED_2_1", sShown);
			Assert.DoesNotContain("EXPIRED", sShown);
			Assert.DoesNotContain("COMING", sShown);
		}

		[Fact]
		public void TheMenuNeedsBothRights()
		{
			// Without 3703, neither the inspection-type nodes nor the group nodes carry a menu.
			Session session = new Session(Session.Tree, "3701");

			Assert.DoesNotContain("menu:", session.Run("ExpandSelectedNode TYPE_1", "ExpandSelectedNode REVW_1_1"));
		}

		[Fact]
		public void SelectingAnotherNodeThanAGroupShowsTheBlankView()
		{
			Assert.Equal("SwapView uccTypes InspectionAssignmentBlank.ascx\n", new Session(Session.Tree).Run("DisplayNodeGrid TYPE_1").Replace("\r", ""));
		}

		[Fact]
		public void CloseClearsTheStateValues()
		{
			Session session = new Session(Session.Tree);
			// The applet is kept before closing, because Active turns null when the top applet
			// closes.
			Welririx.UI.Web.VisualApplet applet = session.Page.Active;

			Assert.Contains("Closed", session.Run("OnClose"));
			Assert.Null(applet.GetStateValue("CurrentPage"));
			Assert.Null(session.Page.Active);
		}
	}
}

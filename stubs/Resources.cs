// Stand-in for the Welririx Resources module: the employee, over the Employee table, and the popup that
// lists the inspectors and returns the chosen one's EmployeeID to its parent.
using System;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;
using Welririx.UI.Web;

namespace Welririx.Resources
{
	public class Employee
	{
		public string EmployeeID { get; set; }
		public bool IsInspector { get; private set; }

		/// <summary>
		/// Loads the employee of EmployeeID; NoDataFound when there is none.
		/// </summary>
		public Result LoadByID()
		{
			return BusinessObject.Load(Database.Query("SELECT IsInspector FROM Employee WHERE EmployeeID = @p0", EmployeeID),
				row => IsInspector = Convert.ToInt32(row[0]) != 0);
		}
	}

	public class InspectorPopupApplet : VisualApplet
	{
		private const string m_INSPECTOR_LIST_ID = "lstInspectors";

		/// <summary>
		/// Lists the inspectors.
		/// </summary>
		public override Result InitView()
		{
			Page.Write("Popup Inspectors");
			foreach (object[] row in Database.Query("SELECT EmployeeID, Name FROM Employee WHERE IsInspector = 1 ORDER BY EmployeeID"))
			{
				Page.Write("  " + row[0] + " " + row[1]);
			}
			return Result.Success;
		}

		/// <summary>
		/// Returns the chosen inspector's EmployeeID.
		/// </summary>
		public Result OnSelect()
		{
			return CloseView(GetControlValue(m_INSPECTOR_LIST_ID));
		}

		public Result OnCancel()
		{
			return CloseView();
		}
	}
}

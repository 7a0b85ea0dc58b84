using System;

using Welririx.Conversion;
using Welririx.Core;
using Welririx.UI.Web;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Child applet that gets the inspectors' assignments of another inspection type, so that they
	/// become the default assignments of the target application type and inspection type. Its values
	/// are the application type key, the inspection type key, the group (only from a group node) and
	/// the DuplicateType.
	/// </summary>
	public class GetAssignedInspectorsApplet : VisualApplet
	{
		/// <summary>
		/// What is done with the assignments that the target already has.
		/// </summary>
		public enum DuplicateType
		{
			ALL,
			REPLACE,
			CONCATENTATE,
			CANCEL
		}

		// Unique identifier for the component list of inspection types to copy from
		private const string m_INSPTYPECOL = "InspectionTypes";
		private const string m_ASSIGNMENT = "Welririx.CDR.Building.BuildingInspectionAssignment";
		private const string m_ASSIGNCOL = "Welririx.CDR.Building.BuildingInspectionAssignmentCollection";

		// Control keys
		private const string m_INSPTYPE_LIST_ID = "gdInspectionTypes";

		// State keys
		private const string m_APTYPE_KEY = "GetAppTypeKey";
		private const string m_INSPTYPE_KEY = "GetInspectionTypeKey";
		private const string m_GROUP = "GetGroup";
		private const string m_DUPLICATE_TYPE = "GetDuplicateType";

		protected override string PageUrl
		{
			get { return PagePath + "/GetAssignedInspectors.aspx"; }
		}

		/// <summary>
		/// Keeps the values in state and loads the inspection types of the application type.
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result result = Result.Success;
			try
			{
				SaveStateValue(m_APTYPE_KEY, Values[0]);
				SaveStateValue(m_INSPTYPE_KEY, Values[1]);
				SaveStateValue(m_GROUP, Values.Length > 3 ? Values[2] : "");
				SaveStateValue(m_DUPLICATE_TYPE, Values[Values.Length - 1]);

				IInspectionTypeCollection col = (IInspectionTypeCollection)NewComponent(
					"Welririx.CDR.Building.InspectionTypeCollection", CurrentUser);
				col.ApplicationType = (int)Values[0];
				result = col.Load();
				CompList.Add(col, m_INSPTYPECOL);
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_APTYPE_KEY);
			ClearStateValue(m_INSPTYPE_KEY);
			ClearStateValue(m_GROUP);
			ClearStateValue(m_DUPLICATE_TYPE);
		}

		/// <summary>
		/// Copies the chosen inspection type's assignments to the target, then closes.
		/// </summary>
		public Result OnOK()
		{
			Result result = Result.Success;
			try
			{
				int nFromInspTypeKey = Converter.CastToInt(GetControlValue(m_INSPTYPE_LIST_ID));
				if (nFromInspTypeKey == 0)
				{
					return SetValidationMessage(m_INSPTYPE_LIST_ID, "Choose an inspection type.");
				}
				result = CopyAssignments(nFromInspTypeKey);
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result + CloseView();
		}

		public Result OnCancel()
		{
			return CloseView();
		}

		/// <summary>
		/// Copies the assignments of an inspection type (of the group only, when one was given) to the
		/// target application type and inspection type. REPLACE first deletes the target's
		/// assignments; an area that the target already holds is not copied again.
		/// </summary>
		private Result CopyAssignments(int nFromInspTypeKey)
		{
			Result result = Result.Success;
			int nAppTypeKey = (int)GetStateValue(m_APTYPE_KEY);
			int nInspTypeKey = (int)GetStateValue(m_INSPTYPE_KEY);
			string group = GetStateValue(m_GROUP).ToString();
			int nGroupKey = 0;

			if (group.Length > 0)
			{
				IBuildingInspectionAssignmentGroup assignGroup = (IBuildingInspectionAssignmentGroup)NewComponent(
					"Welririx.CDR.Building.BuildingInspectionAssignmentGroup", CurrentUser);
				assignGroup.AssignmentGroup = group;
				result = assignGroup.Load();
				if (!result.IsSuccess || result.IsNoDataFound)
				{
					return result;
				}
				nGroupKey = assignGroup.AssignmentGroupKey;
			}

			if ((DuplicateType)GetStateValue(m_DUPLICATE_TYPE) == DuplicateType.REPLACE)
			{
				foreach (IBuildingInspectionAssignment assign in LoadAssignments(nInspTypeKey, nGroupKey))
				{
					result += assign.DeleteInspectionAssignment();
				}
			}

			foreach (IBuildingInspectionAssignment from in LoadAssignments(nFromInspTypeKey, nGroupKey))
			{
				bool bDuplicate = false;
				IBuildingInspectionAssignment assign = (IBuildingInspectionAssignment)NewComponent(m_ASSIGNMENT, CurrentUser);
				result += assign.CheckAssignmentArea(nInspTypeKey, 0, from.AssignmentGroup.AssignmentGroup,
					from.AssignmentArea, ref bDuplicate);
				if (!bDuplicate)
				{
					assign.BuildingType.ApplicationTypeKey = nAppTypeKey;
					assign.InspectionType.InspectionTypeKey = nInspTypeKey;
					assign.AssignmentGroup.AssignmentGroup = from.AssignmentGroup.AssignmentGroup;
					assign.Inspector.EmployeeID = from.Inspector.EmployeeID;
					assign.AssignmentArea = from.AssignmentArea;
					result += assign.AddInspectionAssignment();
				}
			}
			return result;
		}

		/// <summary>
		/// The assignments of an inspection type, and of a group's key when it is set.
		/// </summary>
		private IBuildingInspectionAssignmentCollection LoadAssignments(int nInspTypeKey, int nGroupKey)
		{
			IBuildingInspectionAssignmentCollection col =
				(IBuildingInspectionAssignmentCollection)NewComponent(m_ASSIGNCOL, CurrentUser);
			col.InspectionType = nInspTypeKey;
			col.AssignmentGroup = nGroupKey;
			col.Load();
			return col;
		}
	}
}

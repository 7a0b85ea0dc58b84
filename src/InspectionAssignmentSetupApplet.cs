using System;
using System.Collections;

using Welririx.Conversion;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Datastore;
using Welririx.Server;
using Welririx.Security.Validation;
using Welririx.UI;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;
using Welririx.Collections;
using Welririx.CDR.Building;

namespace Welririx.CDR.Building
{
	/// <summary>
	/// Applet for setting up building inspection assignments.
	/// </summary>
	public class InspectionAssignmentSetupApplet : VisualApplet
	{
		// Unique identifier for the component list collection
		private const string m_ASSIGNCOL = "BuildingInspectionAssignment";

		// Control keys
		private const string m_APPTYPE_TREE_ID = "trApplicationTypeTree";
		private const string m_ROOT_ID = "treeNodeAppTypes";
        private const string m_ASSIGNMENT_GRID_ID = "gdAssignmentList";
        
        // State keys
        private const string m_ASSIGN_APTYPE_KEY = "AssignmentAppTypeKey";
        private const string m_ASSIGN_INSPTYPE_KEY = "AssignmentInspectionTypeKey";
        private const string m_ASSIGN_GROUP = "AssignmentGroup";
        private const string m_CURRENTPAGE = "CurrentPage";
        private const string m_ACTIVEPAGE = "ActivePage";
        private const string m_GET_APTYPE_KEY = "GetAssignmentAppTypeKey";
        private const string m_GET_INSPTYPE_KEY = "GetAssignmentInspectionTypeKey";
        private const string m_GET_GROUP = "GetAssignmentGroup";
        
        // Misc constants
        private const int m_ROOT_KEY = 1;
		private const string m_AppCatImageFile    = "folder";
		private const string m_AppTypeImageFile   = "page";
		private const string m_ReviewImageFile    = "page";
        private const string m_AssignmentGroupImageFile  = "page";

		#region Loading
		/// <summary>
		/// Used to set the default PageUrl
		/// </summary>
		protected override string PageUrl 
		{
			get 
				{ return PagePath + "/InspectionAssignmentSetupTree.aspx"; }
		}

		/// <summary>
		/// Ananlogue to constructor, used to set values for studs
		/// </summary>
		protected override Result SetDefaultValues()
		{
			Result rReturn = Result.Success;
			try
			{
				rReturn = base.SetDefaultValues();

				if (rReturn.IsSuccess)
				{
					// The assignment collection is created once and kept in CompList under
					// m_ASSIGNCOL. LoadAssignmentCollection reads it from there and does nothing
					// if it is absent.
					IBuildingInspectionAssignmentCollection col =
						(IBuildingInspectionAssignmentCollection)CompList.GetByID(m_ASSIGNCOL);

					// Build collections
					if (col == null)
					{					
						col = (IBuildingInspectionAssignmentCollection)NewComponent(
							"Welririx.CDR.Building.BuildingInspectionAssignmentCollection", CurrentUser);

						if (col != null)
						{
							CompList.Add(col, m_ASSIGNCOL);
						}
					}
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}

			return rReturn;

		}

		/// <summary>
		/// Clears the state values used by this applet.
		/// </summary>
		protected override void CleanUpStateSettings()
		{
			base.CleanUpStateSettings();
			ClearStateValue(m_ASSIGN_APTYPE_KEY);
			ClearStateValue(m_ASSIGN_INSPTYPE_KEY);
			ClearStateValue(m_ASSIGN_GROUP);
			ClearStateValue(m_CURRENTPAGE);
			ClearStateValue(m_ACTIVEPAGE);
			ClearStateValue(m_GET_APTYPE_KEY);
			ClearStateValue(m_GET_INSPTYPE_KEY);
			ClearStateValue(m_GET_GROUP);
		}

		/// <summary>
		/// Called from pages to initialize them.  Passes the page to
		///  invoke and returns the result of CallNewPage.
		/// More complex applets will want to override this method so
		/// that more complicated computations can be done to determine
		/// the next page to invoke.
		/// </summary>
		/// <returns>The result of CallNewPage</returns>
		public override Result InitView()
		{
            // Initialize the state value
            SaveStateValue(m_CURRENTPAGE, "InspectionAssignmentSetupTree.aspx");
            
            // Always forward to the default page for this applet
			return SetViewPage(PageUrl);
		}
        
        /// <summary>
        /// Called after every page is InitViewed.  Mostly deals with
        /// Queries and other code that does not get passed to the 
        /// pages before they are shown.
        /// </summary>
        /// <returns></returns>
        protected override Result InitialLoad()
        {
            Result result = Result.Success;
            
            // Set the state variable thats tracks which is the active page
            SaveStateValue(m_ACTIVEPAGE, VContext.Page);
            
            // Check the state of the current page
            string sPage = "InspectionAssignmentSetupTree.aspx";
            // A missing state value means the tree page. InitialLoad runs the base load only for
            // the tree page, not while the assignments modal is current.
            if (GetStateValue(m_CURRENTPAGE) != null)
            {
                sPage = GetStateValue(m_CURRENTPAGE).ToString();
            }
            
            if (sPage == "InspectionAssignmentSetupTree.aspx")
            {
                try
                {
                    result = base.InitialLoad();
                }
                catch (Exception ex)
                {
                    OpenErrorBox(ex);
                }
            }
            
            return result;
        }
		#endregion
		#region Tree display
		
		/// <summary>
		/// On load, populate tree with Application Type Categories
		/// </summary>
		/// <returns></returns>
		public Result ExpandRootNode()
		{
			return PopulateAppTypeCategory(m_ROOT_KEY, m_ROOT_ID);
		}

		/// <summary>
		/// Expand the selected node
		/// </summary>
		/// <returns></returns>	
		public Result ExpandSelectedNode()
		{
			Result result = Result.Success;
			try
			{
				TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as TreeSelectionState;

				if (tss == null)
				{
					return result;
				}
			
				string sNodeId = tss.ActionNodeId;

				// Collapse the node
				Page.AddCommand(new Welririx.UI.Web.Controls.CmdResetNode(m_APPTYPE_TREE_ID, sNodeId));

				int nKey;
				// Populate the node
				if (sNodeId == m_ROOT_ID)
				{
					result = ExpandRootNode();
				}
				else if (sNodeId.StartsWith("TCAT_")) 
				{
					nKey = Converter.CastToInt(sNodeId.Substring(5, sNodeId.Length - 5));
					result = PopulateAppTypeCategory(nKey, sNodeId);
				}
				else if (sNodeId.StartsWith("TYPE_")) 
				{
					result = PopulateAppType(sNodeId);
				}
				else if (sNodeId.StartsWith("REVW_")) 
				{
					result = AddAssignmentGroupNode(sNodeId);
				}

			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Clicking an Insp Type node user updates grid contents.
		/// </summary>
		/// <returns></returns>
		public Result DisplayNodeGrid()
		{
			Result result = Result.Success;
			try
			{
                TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as TreeSelectionState;
				if (tss != null)
				{
					string sNodeId = tss.ActionNodeId;
					// Only assignment group nodes show the grid. Any other node swaps in the blank
					// view.
					if (sNodeId != null && sNodeId != "" && sNodeId.StartsWith("AGRP_"))
					{
                        int index, endIndex;
                        int appKey, inspKey;
                        string group;
                        
                        // Get the positions of the underscore characters
                        index = sNodeId.Substring(5).IndexOf("_") + 5;
                        endIndex = sNodeId.LastIndexOf("_");
                        
                        // Extract the Application Type key
                        appKey = Converter.CastToInt(sNodeId.Substring(endIndex + 1));
                        
                        // Save the ApplicationType state key
                        SaveStateValue(m_ASSIGN_APTYPE_KEY, appKey);
                        
                        // Extract the Inspection Type key
                        inspKey = Converter.CastToInt(sNodeId.Substring(index + 1, endIndex - index - 1));
                        
                        // Save the InspectionType state key
                        SaveStateValue(m_ASSIGN_INSPTYPE_KEY, inspKey);
                        
                        // Save the assignmentGroup state key
                        group = sNodeId.Substring(5, index - 5);
                        SaveStateValue(m_ASSIGN_GROUP, group);
                        
                        // Load the collection of assignments
                        result = LoadAssignmentCollection();
						
                        if (result.IsSuccess)
						{
							CmdSwapView scvb;
                            SwapView("uccTypes", PagePath + "/InspectionAssignmentSetupGrid.ascx", out scvb);
						}
						else
						{
                            SwapView("uccTypes", PagePath + "/InspectionAssignmentBlank.ascx" );
						}
					}
					else
					{
                        SwapView("uccTypes", PagePath + "/InspectionAssignmentBlank.ascx");
					}
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}
		
	 	/// <summary>
		/// Closes the view.
		/// </summary>
		/// <returns> rReturn </returns>
		/// <param></param>
        public Result OnClose()
        {
            return CloseView();
        }
        
        public Result OnValidate()
        {
            return CloseView();
        }

		#endregion
		
		//----------------------------------------------------------------
		#region Datagrid Event Handlers
		
		/// <summary>
		/// Find the name of the grid used on the page for setting validation messages
		/// </summary>
		private string GetGridName(string sName) 
		{
			string sFoundName = "";
			string sKeyName = "";
			IDictionaryEnumerator enm = VContext.ControlValues.GetEnumerator();
			if (enm != null) 
			{
				while (enm.MoveNext()) 
				{
					sKeyName = enm.Key.ToString();
					// Control keys may carry a container prefix, so a key is matched by suffix.
					// The first match wins, and an empty string comes back when nothing matches.
					if (sKeyName.EndsWith(sName)) 
					{
						sFoundName = sKeyName;
						break;
					}
				}
			}
			return sFoundName;
		}

		/// <summary>
		/// Adds a row to the datagrid and database or performs an insert/update if applicable.
		/// </summary>
		/// <param name="row">The GridRow that will be received.</param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		protected override Result AddGridRows(GridState grid, string comp)
		{
			return AddGridRows(grid);
		}

		/// <summary>
		/// Adds a row to the datagrid and database or performs an insert/update if applicable.
		/// </summary>
		/// <param name="row">The GridRow that will be received.</param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		protected override Result AddGridRows(GridState grid)
		{
			Result result = Result.Success;
		
			try
			{
				IEnumerator enm;
				bool bDuplicate = false;
				
				// Only the first added row is checked and saved. SaveAssignment also reads row 0.
				enm = grid.AddedRows.GetEnumerator();
				enm.MoveNext();
				
				GridState.GridRow newRow = (GridState.GridRow)enm.Current;
				
				string sAssignmentArea = newRow.Cells["gcAssignmentArea"].Value.ToString();
                
				IBuildingInspectionAssignment assign = (IBuildingInspectionAssignment)NewComponent("Welririx.CDR.Building.BuildingInspectionAssignment", CurrentUser);
				if (assign != null)
				{
					int nInspTypeKey = (int)GetStateValue(m_ASSIGN_INSPTYPE_KEY);
					string sAssignmentGroup = (string)GetStateValue( m_ASSIGN_GROUP );
                    
					// A new row has no key yet, so 0 is passed as its assignment key.
					result = assign.CheckAssignmentArea(nInspTypeKey, 0, sAssignmentGroup, 
                                                        sAssignmentArea, ref bDuplicate);
				}				
			
				// The duplicate message is shown whenever the check does not pass cleanly, which
				// includes a failed result as well as a duplicate.
				if (result.IsSuccess && !bDuplicate)
				{
					result = SaveAssignment(false);
				}
				else
				{
					string sMessage = "The assignment area has been assigned to another " +
                                      "inspector.";
					// Set the validation message
					SetValidationMessage(GetGridName(m_ASSIGNMENT_GRID_ID) + "!gcInspector",sMessage);					
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;
		}

		/// <summary>
		/// Updates the row in the datagrid with the changes in the DataGrid.
		/// </summary>
		/// <param name="row">The GridRow that will be updated.</param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		protected override Result UpdateGridRows(GridState grid, string comp)
		{
			return UpdateGridRows(grid);
		}

		/// <summary>
		/// Updates the row in the datagrid with the changes in the DataGrid.
		/// </summary>
		/// <param name="row">The GridRow that will be updated.</param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		protected override Result UpdateGridRows(GridState grid)
		{
			Result result = Result.Success;
		
			try
			{
				IEnumerator enm;
				bool bDuplicate = false;				
				
				enm = grid.UpdatedRows.GetEnumerator();
				enm.MoveNext();						
				
				GridState.GridRow updateRow = (GridState.GridRow)enm.Current;
				
				string sAssignmentArea 
					= updateRow.Cells["gcAssignmentArea"].Value.ToString();
								
				IBuildingInspectionAssignment assign = (IBuildingInspectionAssignment)NewComponent("Welririx.CDR.Building.BuildingInspectionAssignment", CurrentUser);
				if (assign != null)
				{						
					int nInspTypeKey = (int)GetStateValue(m_ASSIGN_INSPTYPE_KEY);
					// The row's own key is passed to the check along with the area.
					int nKey = int.Parse(updateRow.Cells["gcAssignmentKey"].Value.ToString());
					string sAssignmentGroup = (string)GetStateValue( m_ASSIGN_GROUP );
                    					
					result = assign.CheckAssignmentArea(nInspTypeKey, nKey, sAssignmentGroup,
                                                        sAssignmentArea , ref bDuplicate);									
				}

				if (result.IsSuccess && !bDuplicate)
				{
					result = SaveAssignment(true);						
				}
				else
				{
					string sMessage = "The assignment area has been assigned to another " +
                                      "inspector.";

					// Set the validation message
					SetValidationMessage(GetGridName(m_ASSIGNMENT_GRID_ID) + "!gcInspector",sMessage);					
				}												
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			return result;

		}
		
		/// <summary>
		/// Deletes the row from both the DataGrid and the database.
		/// </summary>
		/// <param name="row">The GridRow that will be deleted.</param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		protected override Result DeleteGridRows(GridState grid, string comp)
		{
			return DeleteGridRows(grid);
		}

		/// <summary>
		///  Deletes the row from both the DataGrid and the database.
		/// </summary>
		/// <param name="row">The GridRow that will be deleted.</param>
		/// <returns>Result of operation as a CDR Core result type.</returns>

		protected override Result DeleteGridRows(GridState grid)
		{
			Result result = Result.Success;
		
			try
			{                
				// Only the first deleted key is handled.
				int nKey = Converter.CastToInt(grid.DeletedKeys[0].ToString());

				IBuildingInspectionAssignment assign  = (IBuildingInspectionAssignment)NewComponent("Welririx.CDR.Building.BuildingInspectionAssignment", CurrentUser);

				if ( assign != null )
				{
                    assign.AssignmentKey = nKey;
					
					result = assign.LoadByKey();
					
					// A key that no longer loads is skipped, and nothing is deleted.
					if ( result.IsSuccess &&  result.Code !=  Result.NoDataFound.Code)
					{
						result = assign.DeleteInspectionAssignment();
                                                
                        // Load the collection of assignments
                        if (result.IsSuccess)
                        {
                            result = LoadAssignmentCollection();
                            
                            if (result.IsSuccess)
                            {
                                // The grid is refreshed only after the collection has been
                                // reloaded, so it shows the rows as they are after the delete.
                                grid.Refresh(true);
                            }
                        }
					}
				}	
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
			
			return result;
		}
        
        /// <summary>
		/// Adds the Assignment to the database.
		/// </summary>
		/// <param></param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		private Result SaveAssignment( bool bUpdate )
		{
			Result result = Result.Success;

			try
			{
                                
				int nKey = 0;
				string sInspector = "";
				string sAssignmentArea = "";
				bool bContinue = false;                
                
                IBuildingInspectionAssignment assign  = (IBuildingInspectionAssignment)NewComponent(
                    "Welririx.CDR.Building.BuildingInspectionAssignment", CurrentUser);

                if ( assign != null )
                {
                    string sGridName = GetControlName(m_ASSIGNMENT_GRID_ID);
					if ( sGridName != null && sGridName.Length > 0 )
					{
						GridState grid =  GetControlValue(sGridName) as GridState;

						if (grid != null)
						{
                            string sTag = "";
							
                            // Update occurs, get inputted values.
							if( bUpdate)
							{
								// Cells are matched by their column display names. Renaming a grid
								// column would leave its value empty or zero here.
								foreach(GridState.GridCell cell in grid.UpdatedRows[0].Cells)
								{	
                                    sTag = cell.Column.DisplayName;
									
									switch (sTag)
									{
                                        case "Assignment Key":
                                            nKey = Converter.CastToInt(cell.Value.ToString());
                                            break;
                                        case "Inspector":
                                            sInspector = cell.Value.ToString();
                                            break;
                                        case "Assignment Area":
                                            sAssignmentArea = cell.Value.ToString();
                                            break;
									}
								}

                                assign.AssignmentKey = nKey;
                                result = assign.LoadByKey();
                                
                                // An update goes ahead only when the row's key still loads.
                                if (result.IsSuccess && !result.IsNoDataFound)
                                {
                                    bContinue = true;
                                }
							}
							else // add occurs - get inputted values.
							{	
								foreach(GridState.GridCell cell in grid.AddedRows[0].Cells)
								{	
                                    sTag = cell.Column.DisplayName;
									
									switch (sTag)
									{
                                        case "Assignment Key":
                                            nKey = Converter.CastToInt(cell.Value.ToString());
                                            break;
                                        case "Inspector":
                                            sInspector = cell.Value.ToString();
                                            break;
                                        case "Assignment Area":
                                            sAssignmentArea = cell.Value.ToString();
                                            break;
									}
								}

                                bContinue = true;
							}

						
							if (bContinue)
                            {
                                // The application type, inspection type and group come from state
                                // saved by DisplayNodeGrid, not from the row.
                                int nAppTypeKey = (int)GetStateValue(m_ASSIGN_APTYPE_KEY);
								int nInspTypeKey = (int)GetStateValue(m_ASSIGN_INSPTYPE_KEY);
                                string group = (string)GetStateValue(m_ASSIGN_GROUP);
                            
                                assign.BuildingType.ApplicationTypeKey = nAppTypeKey;
                                assign.InspectionType.InspectionTypeKey = nInspTypeKey;
                                assign.AssignmentGroup.AssignmentGroup = group;
                                assign.Inspector.EmployeeID = sInspector;
								
                                // The employee ID has to match an employee who is an inspector.
                                // Otherwise a validation message goes on the inspector column and
                                // nothing is saved.
                                result = assign.Inspector.LoadByID();

								if (result.IsNoDataFound || !assign.Inspector.IsInspector)
								{
									string gridId = grid.ID +"!gcInspector";
									result += SetValidationMessage(gridId, "Invalid Inspector ID" );
									return result;
								}
								assign.AssignmentArea = sAssignmentArea;

								if ( bUpdate )
								{
									result = assign.UpdateInspectionAssignment();
								}
								else
								{
									result = assign.AddInspectionAssignment();
								}
							
								if (result.IsSuccess)
								{
                                    result = LoadAssignmentCollection();
                                    if (result.IsSuccess)
                                    {
                                        grid.Refresh(true);
                                    }
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				OpenErrorBox(ex);
			}
				
			return result;
		}        
        
        /// <summary>
		/// Load the collection of assignments.
		/// </summary>
		/// <param></param>
		/// <returns>Result of operation as a CDR Core result type.</returns>
		private Result LoadAssignmentCollection()
		{
            Result result = Result.Success;

            try
            {                
                IBuildingInspectionAssignmentCollection col =
                    (IBuildingInspectionAssignmentCollection)CompList.GetByID(m_ASSIGNCOL);
                
                if (col != null)
                {
                    // Clearing first removes rows left from the previously selected group. If the
                    // group no longer loads, the collection stays empty.
                    result = col.Clear();
                    
                    if (result.IsSuccess)
                    {
                        int nAppTypeKey = (int)GetStateValue(m_ASSIGN_APTYPE_KEY);
                        int nInspTypeKey = (int)GetStateValue(m_ASSIGN_INSPTYPE_KEY);
                        string group = (string)GetStateValue(m_ASSIGN_GROUP);
                        IBuildingInspectionAssignmentGroup assignGroup = 
                                (IBuildingInspectionAssignmentGroup)NewComponent("Welririx.CDR.Building.BuildingInspectionAssignmentGroup",
                                CurrentUser);

                        if (assignGroup != null)
                        {
                            assignGroup.AssignmentGroup = group;
                            result = assignGroup.Load();
                            // The collection filters on the group's key, not its name, so the
                            // group has to load first.
                            if (result.IsSuccess && result.Code != Result.NoDataFound.Code)
                            {
                                col.BuildingType = nAppTypeKey;
                                col.InspectionType = nInspTypeKey;
                                col.AssignmentGroup = assignGroup.AssignmentGroupKey;
                                result = col.Load();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                OpenErrorBox(ex);
            }
            
            return result;
        }
        #endregion    

        /// <summary>
        /// Opens an Employee search form to choose an Inspector.
        /// </summary>
        /// <returns></returns>
        public Result InspectorPopupSearch()
        {
            //setup InspectorPopup applet call.
            string applet = "Welririx.Resources.InspectorPopupApplet";
            EventDelegate d = new EventDelegate(SystemPopupClosed);
            object[] values = new object[4];
            // The popup gets four positional values. The last two name the component and the ID
            // field that are searched.
            values[0] = true;
            values[1] = true;     
            values[2] = "Welririx.Resources.Employee";
            values[3] = "Employee.EmployeeID";
            return CallChildApplet(applet, d, values);
        }
        
        /// <summary>
        /// Get the assigned inspectors to set default values
        /// </summary>
        /// <returns></returns>
        public Result OnInspTypeGetAssignments()
        { 
            
            Result result = Result.Success;
        
            IBuildingInspectionAssignmentCollection assigns =
                (IBuildingInspectionAssignmentCollection) ServerApplication.NewComponent(
                    "Welririx.CDR.Building.BuildingInspectionAssignmentCollection",
                        null, CurrentUser);
        
            TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as TreeSelectionState;    
            if ((assigns != null) && (tss != null))
            {            
                int nAppTypeKey = 0;
                int nInspTypeKey = 0;
            
                string nodeId = tss.ActionNodeId;
            
                // This runs on an inspection type node, "REVW_<inspection type key>_<application
                // type key>". For "REVW_12_7", indexEnd and indexAppEnd are both 7, giving
                // application type 7 and inspection type 12.
                int indexEnd = nodeId.Substring(5).IndexOf("_") + 5;
                int indexAppEnd = nodeId.LastIndexOf("_");
            
                nAppTypeKey = Converter.CastToInt(nodeId.Substring(indexAppEnd + 1));                                                      
                nInspTypeKey = Converter.CastToInt(nodeId.Substring(5, indexEnd - 5));
                // Existing assignments are looked up by inspection type only, without a group.
                assigns.InspectionType = nInspTypeKey;
                
                result = assigns.Load();
                
                if (result.IsSuccess)
                {              
                    // When assignments already exist, the user first chooses replace, add or
                    // cancel in a modal. The keys are kept in the separate GET_ state values so
                    // that OnCloneTypeSelect still has them after the modal closes. The empty
                    // group marks this request as coming from the inspection type level.
                    if (assigns.Count > 0)
                    {
                        SaveStateValue(m_GET_APTYPE_KEY, nAppTypeKey);
                        SaveStateValue(m_GET_INSPTYPE_KEY, nInspTypeKey);
                        SaveStateValue(m_GET_GROUP, "");
                        // Setting CurrentPage to the modal page makes InitialLoad skip the tree
                        // page's base loading while the modal is open.
                        SaveStateValue(m_CURRENTPAGE, "HasInspectionAssignments.aspx");
                        OpenModalWindow(PagePath + "/HasInspectionAssignments.aspx", 
                                       400, 211, "Assignments Exist");
                    }
                    else
                    {
                        string applet = "Welririx.CDR.Building.GetAssignedInspectorsApplet";
                        EventDelegate d = new EventDelegate(GetAssignedInspectorsClosed);
                        object[] values = new object[3];
                        values[0] = nAppTypeKey;
                        values[1] = nInspTypeKey;
                        values[2] = GetAssignedInspectorsApplet.DuplicateType.ALL;
                    
                        result = CallChildApplet(applet, d, values);                        
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Reload grid.
        /// </summary>
        /// <param></param>
        /// <returns>Result of operation as a CDR Core result type.</returns>
        public Result GetAssignedInspectorsClosed(params object[] val)
        {        
            // Closing the child applet reloads the grid from the saved state. Off a group node,
            // the grid is swapped for the blank view.
            return DisplayNodeGrid();
        }
        
        
        /// <summary>
        /// Handles replace, add and cancel of the messagebox response.
        /// </summary>
        /// <returns></returns>
        public Result OnCloneTypeSelect(params object[] args)
        {
            Result result = Result.Success;
            
            if (args != null && args.Length > 0)
            {
                GetAssignedInspectorsApplet.DuplicateType type = 
                    (GetAssignedInspectorsApplet.DuplicateType)args[0];
                    
                // Cancel possible, do nothing.
                if (type != GetAssignedInspectorsApplet.DuplicateType.CANCEL)
                {
                    int nAppTypeKey = (int) GetStateValue(m_GET_APTYPE_KEY);
                    int nInspTypeKey = (int) GetStateValue(m_GET_INSPTYPE_KEY);
                    string group = GetStateValue(m_GET_GROUP).ToString();

                    // An empty group means the request came from an inspection type node, and the
                    // child applet gets three values. Otherwise it gets four, with the group
                    // inserted before the duplicate type.
                    if (group.Length == 0)
                    {
                        string applet = "Welririx.CDR.Building.GetAssignedInspectorsApplet";
                        EventDelegate d = new EventDelegate(GetAssignedInspectorsClosed);
                        object[] values = new object[3];
                        values[0] = nAppTypeKey;
                        values[1] = nInspTypeKey;
                        values[2] = type;
                    
                        result = CallChildApplet(applet, d, values);                         
                    }
                    else
                    {                      
                        string applet = "Welririx.CDR.Building.GetAssignedInspectorsApplet";
                        EventDelegate d = new EventDelegate(GetAssignedInspectorsClosed);
                        object[] values = new object[4];
                        values[0] = nAppTypeKey;
                        values[1] = nInspTypeKey;
                        values[2] = group;
                        values[3] = type;
                    
                        result = CallChildApplet(applet, d, values); 
                    }
                }
            }
            
            return result;
        }
        
        /// <summary>
        /// Handles replace, add and cancel of the messagebox response.
        /// </summary>
        /// <param></param>
        /// <returns>Result of operation as a CDR Core result type.</returns>
        public Result OnHasAssignmentsReplaceClick()
        {
            // Every modal button puts CurrentPage back to the tree page, so InitialLoad runs the
            // base load again once the modal closes.
            SaveStateValue(m_CURRENTPAGE, "InspectionAssignmentSetupTree.aspx");
            object[] values = new object[1];
            values[0] = GetAssignedInspectorsApplet.DuplicateType.REPLACE;
            
            return CloseModalView("OnCloneTypeSelect", values);
        }
        
        public Result OnHasAssignmentsAddClick()
        {
            SaveStateValue(m_CURRENTPAGE, "InspectionAssignmentSetupTree.aspx");
            object[] values = new object[1];
            values[0] = GetAssignedInspectorsApplet.DuplicateType.CONCATENTATE;
            
            return CloseModalView("OnCloneTypeSelect", values);
        }
        
        public Result OnHasAssignmentsCancelClick()
        {
            SaveStateValue(m_CURRENTPAGE, "InspectionAssignmentSetupTree.aspx");
            object[] values = new object[1];
            values[0] = GetAssignedInspectorsApplet.DuplicateType.CANCEL;
            
            return CloseModalView("OnCloneTypeSelect", values);
        }
        
        public Result OnGetAssignments()
        {
            Result result = Result.Success;
            
            IBuildingInspectionAssignmentCollection assigns =
                (IBuildingInspectionAssignmentCollection) ServerApplication.NewComponent(
                    "Welririx.CDR.Building.BuildingInspectionAssignmentCollection",
                        null, CurrentUser);
                        
            IBuildingInspectionAssignmentGroup assignGroup =
                (IBuildingInspectionAssignmentGroup) ServerApplication.NewComponent(
                    "Welririx.CDR.Building.BuildingInspectionAssignmentGroup",
                        null, CurrentUser);
        
            TreeSelectionState tss = GetControlValue(m_APPTYPE_TREE_ID) as TreeSelectionState;    
            if ((assigns != null) && (assignGroup != null) && (tss != null))
            {            
                int nAppTypeKey = 0;
                int nInspTypeKey = 0;
                
                string group = "";
            
                string nodeId = tss.ActionNodeId;
            
                // Same id layout as in DisplayNodeGrid. For "AGRP_NORTH_12_7", this gives group
                // "NORTH", inspection type 12 and application type 7.
                int indexEnd = nodeId.Substring(5).IndexOf("_") + 5;
                int indexAppEnd = nodeId.LastIndexOf("_");
                
                nAppTypeKey = Converter.CastToInt(nodeId.Substring(indexAppEnd + 1));                                           
                nInspTypeKey = Converter.CastToInt(nodeId.Substring(indexEnd + 1, indexAppEnd - indexEnd - 1));
                group = nodeId.Substring(5, indexEnd - 5);
                assignGroup.AssignmentGroup = group;
                result = assignGroup.LoadByID();
                
                // A failed group lookup skips the load. The next check then also fails, so neither
                // the modal nor the child applet opens.
                if (result.IsSuccess)
                {
                    assigns.InspectionType = nInspTypeKey;
                    assigns.AssignmentGroup = assignGroup.AssignmentGroupKey;
                    result = assigns.Load();
                }
                
                if (result.IsSuccess)
                {              
                    if (assigns.Count > 0)
                    {
                        SaveStateValue(m_GET_APTYPE_KEY, nAppTypeKey);
                        SaveStateValue(m_GET_INSPTYPE_KEY, nInspTypeKey);
                        // A non-empty group tells OnCloneTypeSelect to pass the group on to the
                        // child applet.
                        SaveStateValue(m_GET_GROUP, group);
                        SaveStateValue(m_CURRENTPAGE, "HasInspectionAssignments.aspx");
                        OpenModalWindow(PagePath + "/HasInspectionAssignments.aspx", 
                                       400, 211, "Assignments Exist");
                    }
                    else
                    {
                        string applet = "Welririx.CDR.Building.GetAssignedInspectorsApplet";
                        EventDelegate d = new EventDelegate(GetAssignedInspectorsClosed);
                        object[] values = new object[4];
                        values[0] = nAppTypeKey;
                        values[1] = nInspTypeKey;
                        values[2] = group;
                        values[3] = GetAssignedInspectorsApplet.DuplicateType.ALL;
                    
                        result = CallChildApplet(applet, d, values);                        
                    }
                }
            }
            
            return result;
        }

        
		#region Category/Type Tree Setup methods

		
		/// <summary>
		/// Add any application type caetgory child nodes to the given parent node
		///  in the application type category tree.
		/// </summary>
		/// <returns>Success or failure code(s)</returns>
		private Result AddAppTypeCategoryNodes(int nKey, string sNodeId)
		{
			Result rReturn = Result.Success;
			try 
			{
				// Try to fecth any Application Type Category child nodes for the parent
				IApplicationTypeCategoryCollection col = 
					(IApplicationTypeCategoryCollection)NewComponent(
					"Welririx.CDR.Building.ApplicationTypeCategoryCollection", CurrentUser);

				if (col == null)
				{
					OpenMessageBox("Failed to create ApplicationTypeCategoryCollection component.");
					return rReturn;
				}
				col.ParentCategory = nKey;
                
				rReturn = col.Load();
				if (rReturn.IsSuccess && !rReturn.IsNoDataFound)
				{
					int nTreeNodeKey;
					string sTreeNodeName;
					TreeNodeWeb tvn;

					// Iterate the Application Category Collection
					foreach (IApplicationTypeCategory objCat in col)
					{
						nTreeNodeKey = objCat.ApplicationTypeCategoryKey;
						sTreeNodeName = objCat.CategoryName;
						tvn = new TreeNodeWeb("TCAT_" + nTreeNodeKey.ToString(), sTreeNodeName);
						// Add the Application Type Category node:
						tvn.IconUrl = m_AppCatImageFile;
						Page.AddCommand(new CmdAddTreeNode(m_APPTYPE_TREE_ID, sNodeId, tvn, true));
						// Check for any child applications and Application Categories:
						if (!CategoryHasChildNodes(nTreeNodeKey))
						{
							Page.AddCommand(new CmdNoMoreTreeNodes(m_APPTYPE_TREE_ID, 
								"TCAT_" + nTreeNodeKey.ToString()));
						}
					}
				}
			} 
			catch (System.Exception ex) 
			{
				OpenErrorBox(ex);
			}
			return rReturn;
		}


		private bool CategoryHasChildNodes(int nCatKey)
		{
			bool bReturn = false;
			Result rResult = Result.Success;
			// Check for Application Type Category child nodes 
			IApplicationTypeCategoryCollection objCatChildCol = 
				(IApplicationTypeCategoryCollection)NewComponent(
				"Welririx.CDR.Building.ApplicationTypeCategoryCollection", CurrentUser);

			if (objCatChildCol != null)
			{
				objCatChildCol.ParentCategory = nCatKey;
				rResult = objCatChildCol.Load();
				if (rResult.IsSuccess && !rResult.IsNoDataFound)
				{
                    // app type category child nodes found
					bReturn = true;
				}
			}
            
			// Child application types are checked only when no child categories were found. Either
			// kind is enough to make the category expandable.
			if (!bReturn)
			{
				// Check for Application Type child nodes 
				IApplicationTypeCollection objTypeChildCol = 
					(IApplicationTypeCollection)NewComponent(
					"Welririx.CDR.Building.ApplicationTypeCollection", CurrentUser);

				if (objTypeChildCol != null)
				{
					objTypeChildCol.ApplicationTypeCategory = nCatKey;
					rResult = objTypeChildCol.Load();
					if (rResult.IsSuccess && !rResult.IsNoDataFound)
					{
                        // app type child nodes found
						bReturn = true;
					}
				}
			}
			return bReturn;
		}

		/// <summary>
		/// Add Application Type Category tree nodes to the given parent node.
		/// </summary>
		/// <returns></returns>
		private Result PopulateAppTypeCategory(int nCatKey, string sNodeID)
		{
			Result rReturn = Result.Success;

			// Child categories are added before application types, and the application types are
			// added only if the category step succeeded.
			rReturn = AddAppTypeCategoryNodes(nCatKey, sNodeID);
			if (rReturn.IsSuccess)
			{
				return AddAppTypeNodes(nCatKey, sNodeID);
			}
			return rReturn;
		}
        

		/// <summary>
		/// Add any application types child nodes to the given parent node
		///  in the application type category tree.
		/// </summary>
		/// <returns>Success or failure code(s)</returns>
		private Result AddAppTypeNodes(int nKey, string sNodeId)
		{
			Result rReturn = Result.Success;
			try 
			{
				// Try to fetch any Application Type child nodes for the parent
				IApplicationTypeCollection col = 
					(IApplicationTypeCollection)NewComponent(
					"Welririx.CDR.Building.ApplicationTypeCollection", CurrentUser);

				if (col == null)
				{
					OpenMessageBox("Failed to create ApplicationTypeCollection component.");
					return rReturn;
				}
				col.ApplicationTypeCategory = nKey;

				rReturn = col.Load();
				if (rReturn.IsSuccess && !rReturn.IsNoDataFound)
				{
					string sTreeNodeName;
					int nTreeNodeKey;
					TreeNodeWeb tvn;
					IInspectionTypeCollection iTypeCol;
					// Iterate the Application Type Collection
					foreach (IApplicationType objType in col)
					{
						sTreeNodeName = objType.ApplicationType;
						nTreeNodeKey = objType.ApplicationTypeKey;
						// Add the Application Type node:
						tvn = new TreeNodeWeb("TYPE_" + nTreeNodeKey, sTreeNodeName +
							" - " + objType.Description);
						tvn.IconUrl = m_AppTypeImageFile;
						Page.AddCommand(new CmdAddTreeNode(m_APPTYPE_TREE_ID, sNodeId, tvn, true));
						// Check for any child inspection types:
						iTypeCol = 
							(IInspectionTypeCollection)NewComponent(
							"Welririx.CDR.Building.InspectionTypeCollection", CurrentUser);
						if (iTypeCol != null)
						{
							iTypeCol.ApplicationType = nTreeNodeKey;
							rReturn = iTypeCol.Load();
							// An application type with no inspection types is marked as a leaf.
							if (rReturn.IsSuccess && rReturn.IsNoDataFound)
							{
                                // No inspection type child nodes were found
								Page.AddCommand(new CmdNoMoreTreeNodes(m_APPTYPE_TREE_ID, 
									"TYPE_" + nTreeNodeKey));
							}
						}
					}
				}
			} 
			catch (System.Exception ex) 
			{
				OpenErrorBox(ex);
			}
			return rReturn;
		}

		/// <summary>
		/// Add any inspection types child nodes to the given parent node
		///  in the application type category tree.
		/// </summary>
		/// <returns>Success or failure code(s)</returns>
		private Result PopulateAppType(string sNodeId)
		{
			Result rReturn = Result.Success;
			try 
			{
				string sAppTypeKey = sNodeId.Substring(5, sNodeId.Length - 5);
				int nAppTypeKey = Converter.CastToInt(sAppTypeKey);
				IApplicationType objType = (IApplicationType)NewComponent(
					"Welririx.CDR.Building.ApplicationType", CurrentUser);
				if (objType != null)
				{
					objType.ApplicationTypeKey = nAppTypeKey;
					rReturn = objType.LoadByKey();
					// Inspection types are added only when the application type key still loads.
					if (rReturn.IsSuccess && !rReturn.IsNoDataFound)
					{
						rReturn = AddInspectionTypeNode(nAppTypeKey, sNodeId);
					}
				}
			} 
			catch (System.Exception ex) 
			{
				OpenErrorBox(ex);
			}
			return rReturn;
		}
        
		/// <summary>
		/// Add any inspection type child nodes to the given parent node
		///  in the application type category tree.
		/// </summary>
		/// <returns>Success or failure code(s)</returns>
		private Result AddInspectionTypeNode(int nAppTypeKey, string sNodeId)
		{
			Result rReturn = Result.Success;
			try 
			{
				IInspectionTypeCollection col = 
					(IInspectionTypeCollection)NewComponent(
					"Welririx.CDR.Building.InspectionTypeCollection", CurrentUser);

				if (col != null)
				{
					// Populate the review node.
					col.ApplicationType = nAppTypeKey;
					rReturn = col.Load();
					if (rReturn.IsSuccess && !rReturn.IsNoDataFound)
					{
						int nChildKey;
						string sChildId;
						string sChildCode;
						string sChildDesc;
						TreeNodeWeb tvn;

						// Iterate the review collection
						foreach (IInspectionType objReview in col)
						{
							nChildKey = objReview.InspectionTypeKey;
							// This id layout is what AddAssignmentGroupNode and
							// OnInspTypeGetAssignments parse: the inspection type key first, then
							// the application type key.
							sChildId = "REVW_"+ nChildKey.ToString() + "_" + nAppTypeKey.ToString();
							sChildCode = objReview.Code;
							sChildDesc = objReview.Description;
							tvn = new TreeNodeWeb(sChildId, sChildCode + " - " + sChildDesc);
							tvn.IconUrl = m_ReviewImageFile;

							// The "Get Assignments" context menu is added only when the user holds
							// both of these access rights.
							if (CurrentUser.HasAccess(3701) &&
                                CurrentUser.HasAccess(3703))
							{
								// Activate Context Menu
								// Add Context Menus
								MenuCommand cmdMenuContext = new MenuCommand("Get Assignments", "OnInspTypeGetAssignments");
								tvn.ContextMenu.Add(cmdMenuContext);
							}
                            
							Page.AddCommand(new CmdAddTreeNode(m_APPTYPE_TREE_ID, sNodeId, tvn, true));
						}
					}
				}
			} 
			catch (System.Exception ex) 
			{
				OpenErrorBox(ex);
			}
			return rReturn;
		}

        
		/// <summary>
		/// Add any assignment group child nodes to the given inspection type
        /// node in the application type category tree.
		/// </summary>
		/// <returns>Success or failure code(s)</returns>
		private Result AddAssignmentGroupNode(string sInspectionTypeNodeId)
		{
			Result result = Result.Success;
			try 
			{
				IBuildingInspectionAssignmentGroupCollection col = 
					(IBuildingInspectionAssignmentGroupCollection)NewComponent(
					"Welririx.CDR.Building.BuildingInspectionAssignmentGroupCollection", CurrentUser);

				if (col != null)
				{
					result = col.Load();
					if (result.IsSuccess && !result.IsNoDataFound)
					{
                        DateTime minimum = DateTime.MinValue;
                        DateTime now = DateTime.Now;
					    foreach (IBuildingInspectionAssignmentGroup objAG in col)
						{
						    DateTime eff = objAG.EffectiveDate;
						    DateTime exp = objAG.ExpireDate;
						    
						    // A group is listed only while it is active. An unset
						    // (DateTime.MinValue) effective date counts as already effective, and
						    // an unset expiry date counts as never expiring. The effective date is
						    // inclusive of now and the expiry date is exclusive.
						    if ((eff.CompareTo(minimum) == 0)  || 
						        (eff.CompareTo(now) <= 0))
						    {
						        if ((exp.CompareTo(minimum) == 0) ||
						             (exp.CompareTo(now) >0))
						        {
    							    string sChildCode;
    							    sChildCode = objAG.AssignmentGroup;
							
    							    int nIndexForEnd;
    							    int nLastIndex;
    							    string sInspTypeKey;
    							    string sAppTypeKey;
    							
    							    // The parent id is "REVW_<inspection type key>_<application
    							    // type key>". For "REVW_12_7", sInspTypeKey is "12" and
    							    // sAppTypeKey is "7", which gives "AGRP_<group>_12_7". That
    							    // order is what DisplayNodeGrid and OnGetAssignments parse.
    							    nIndexForEnd = sInspectionTypeNodeId.IndexOf("_");
    							    nLastIndex = sInspectionTypeNodeId.LastIndexOf("_");
							
    						        sInspTypeKey = sInspectionTypeNodeId.Substring(5, nLastIndex - nIndexForEnd - 1);
    							    sAppTypeKey = sInspectionTypeNodeId.Substring(nLastIndex + 1); 
    							
    							    string sChildId;
    							    sChildId = "AGRP_" + sChildCode +"_"+ sInspTypeKey +"_"+ sAppTypeKey;
							
    							    TreeNodeWeb tvn;
							
    							    tvn = new TreeNodeWeb(sChildId, sChildCode);
    							    tvn.IconUrl = m_AssignmentGroupImageFile;
							
    							    if (CurrentUser.HasAccess(3701) && 
                                        CurrentUser.HasAccess(3703))
    							    {
    								    // Activate Context Menu
    								    // Add Context Menus
    								    MenuCommand cmdMenuContext = new MenuCommand("Get Assignments", "OnGetAssignments");
    								    tvn.ContextMenu.Add(cmdMenuContext);
    							    }

    							    Page.AddCommand(new CmdAddTreeNode(m_APPTYPE_TREE_ID, 
    								    sInspectionTypeNodeId, tvn, true));
						
    							    // Group nodes are leaves, so each one is marked as having no
    							    // children right after it is added.
    							    Page.AddCommand(new CmdNoMoreTreeNodes(m_APPTYPE_TREE_ID, 
    								    sChildId));
						        }
						    }
						}
					}
				}
			} 
			catch (System.Exception ex) 
			{
				OpenErrorBox(ex);
			}

		return result;
		}

		#endregion
		//////////////////////////////////////////////////////////
		/// <summary>
		/// Find a named control on the page to use for grid validation messages.
		/// </summary>
		/// <returns>Control name.</returns>
        private string GetControlName(string sName)
        {
            string rString = "";

            IDictionaryEnumerator enm = VContext.ControlValues.GetEnumerator();
            if (enm != null)
            {
                while (enm.MoveNext())
                {
                    // Match the control key by its name suffix.
                    if (enm.Key.ToString().EndsWith(sName))
                    {
                        rString = enm.Key.ToString();
                        break;
                    }
                }
            }

            return rString;
        }
	}
}

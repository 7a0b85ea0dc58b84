<%@ Control Language="C#" %>
<%-- The inspector assignments of the selected assignment group. --%>
<wx:Grid id="gdAssignmentList" ComponentList="BuildingInspectionAssignment" KeyField="AssignmentKey" runat="server">
	<wx:GridColumn id="gcAssignmentKey" DisplayName="Assignment Key" DataField="AssignmentKey" ReadOnly="true" />
	<wx:GridColumn id="gcInspector" DisplayName="Inspector" DataField="Inspector.EmployeeID" PopupSearch="InspectorPopupSearch" />
	<wx:GridColumn id="gcAssignmentArea" DisplayName="Assignment Area" DataField="AssignmentArea" />
</wx:Grid>

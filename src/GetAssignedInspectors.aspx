<%@ Page Language="C#" %>
<%-- Get assignments: the inspection types of the application type; the chosen one's assignments are copied. --%>
<html>
<body>
	<form runat="server">
		<wx:Grid id="gdInspectionTypes" ComponentList="InspectionTypes" KeyField="InspectionTypeKey" Select="true" runat="server">
			<wx:GridColumn id="gcInspectionTypeKey" DisplayName="Inspection Type Key" DataField="InspectionTypeKey" />
			<wx:GridColumn id="gcCode" DisplayName="Code" DataField="Code" />
			<wx:GridColumn id="gcDescription" DisplayName="Description" DataField="Description" />
		</wx:Grid>
		<wx:Button id="btnOK" Text="OK" OnClick="OnOK" runat="server" />
		<wx:Button id="btnCancel" Text="Cancel" OnClick="OnCancel" runat="server" />
	</form>
</body>
</html>

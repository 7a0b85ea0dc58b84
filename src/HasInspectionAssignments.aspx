<%@ Page Language="C#" %>
<%-- Asked when the target already has assignments: replace them, add to them, or cancel. --%>
<html>
<body>
	<form runat="server">
		<p>Inspector assignments already exist. Replace them, or add the new assignments to them?</p>
		<wx:Button id="btnReplace" Text="Replace" OnClick="OnHasAssignmentsReplaceClick" runat="server" />
		<wx:Button id="btnAdd" Text="Add" OnClick="OnHasAssignmentsAddClick" runat="server" />
		<wx:Button id="btnCancel" Text="Cancel" OnClick="OnHasAssignmentsCancelClick" runat="server" />
	</form>
</body>
</html>

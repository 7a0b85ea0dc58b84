<%@ Page Language="C#" %>
<%-- The inspection assignment setup: the application type tree and the container of its views. --%>
<html>
<head><title>Inspection Assignment Setup</title></head>
<body>
	<form runat="server">
		<wx:Tree id="trApplicationTypeTree" OnExpand="ExpandSelectedNode" OnSelect="DisplayNodeGrid" runat="server">
			<wx:TreeNode id="treeNodeAppTypes" Text="Application Types" Icon="folder" />
		</wx:Tree>
		<wx:ViewContainer id="uccTypes" runat="server" />
		<wx:Button id="btnClose" Text="Close" OnClick="OnClose" runat="server" />
	</form>
</body>
</html>

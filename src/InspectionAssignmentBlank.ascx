<%@ Control Language="C#" %>
<%-- Shown in uccTypes while no assignment group is selected. --%>
<div></div>

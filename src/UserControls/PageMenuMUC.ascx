<%@ Control Language="C#" Inherits="PageMenuMUC" %>
<ul id="ulPageMenu" runat="server"></ul>

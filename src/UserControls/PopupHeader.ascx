<%@ Control Language="C#" Inherits="UserControls_PopupHeader" %>
<div><strong id="spnPopupTitle"></strong> <a id="lnkClose" runat="server" href="javascript:window.close();">Close</a></div>

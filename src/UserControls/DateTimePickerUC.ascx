<%@ Control Language="C#" Inherits="DateTimePickerUC" %>
<input type="text" id="txtDate" runat="server" maxlength="10" placeholder="dd-MM-yyyy" />

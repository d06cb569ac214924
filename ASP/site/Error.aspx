<%@ Page Language="C#" MasterPageFile="~/MasterPages/LorsatroMasterPage.master" Inherits="ASP.Error" %>
<asp:Content ContentPlaceHolderID="MiddleContent" runat="server">
  <div class="ErrorDiv"><asp:Label ID="ErrorMsg" runat="server" /></div>
</asp:Content>

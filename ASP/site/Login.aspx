<%@ Page Language="C#" MasterPageFile="~/MasterPages/LorsatroMasterPage.master" Inherits="ASP._Login" %>
<asp:Content ContentPlaceHolderID="TopContent" runat="server">
  <asp:Image ID="LogoImg" runat="server" AlternateText="" /> <asp:Label ID="TitleLbl" runat="server" CssClass="Title" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MiddleContent" runat="server">
  <noscript><div id="NoScriptDiv" runat="server"></div></noscript>
  <cc:LoginBox ID="NPGLoginBox" runat="server" ErrorControlId="ErrorDiv" />
  <div id="ErrorDiv" runat="server" class="ErrorDiv"></div>
  <div id="TermsAndConditionsBoxDiv" style="display:none">
    <div id="TOUDescriptionDiv" style="display:none"><a href="javascript:ShowTOU(false)">&times;</a></div>
    <div id="TOUTextDiv"></div>
  </div>
</asp:Content>

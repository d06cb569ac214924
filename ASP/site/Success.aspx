<%@ Page Language="C#" MasterPageFile="~/MasterPages/LorsatroMasterPage.master" Inherits="ASP.Success" %>
<asp:Content ContentPlaceHolderID="TopContent" runat="server">
  <asp:Image ID="LogoImg" runat="server" AlternateText="" /> <asp:Label ID="TitleLbl" runat="server" CssClass="Title" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MiddleContent" runat="server">
  <cc:Counter ID="CounterCtr" runat="server" SubmitPage="false" />
  <p><asp:Label ID="NoteLbl" runat="server" /></p>
  <p><asp:Label ID="NotePopUpLbl" runat="server" /> <asp:Label ID="PopUpInfoLbl" runat="server" /></p>
  <cc:SCButton ID="OpenCounterBtn" runat="server" TitleID="40012" ClientOnly="true" OnClientClick="openCounter('Counter.aspx');" />
  <cc:SCButton ID="LogoutBtn" runat="server" TitleID="40008" OnClick="LogoutBtn_OnClick" />
</asp:Content>

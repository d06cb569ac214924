<%@ Page Language="C#" MasterPageFile="~/MasterPages/LorsatroMasterPage.master" Inherits="ASP.Stats" %>
<asp:Content ContentPlaceHolderID="TopContent" runat="server">
  <asp:Image ID="LogoImg" runat="server" AlternateText="" ImageUrl="~/Images/Gfx/wlan_logo_gfx.gif" /> <asp:Label ID="TitleLbl" runat="server" CssClass="Title" />
</asp:Content>
<asp:Content ContentPlaceHolderID="MiddleContent" runat="server">
  <div id="InfoDiv" runat="server"></div>
  <asp:Repeater ID="ClientsRpt" runat="server" OnItemDataBound="ClientsRpt_OnItemDataBound" OnItemCommand="ClientsRpt_OnItemCommand">
    <ItemTemplate>
      <table id="InfoTbl" runat="server" class="InfoTbl"><tr>
        <td id="IPAddressTd" runat="server"><%# ((Client)Container.DataItem).Ip %></td>
        <td id="MACAddressTd" runat="server"></td>
        <td id="BrowserTd" runat="server"></td>
        <td id="CodeTd" runat="server"><%# ((Client)Container.DataItem).Code %></td>
        <td id="CreditTd" runat="server"><%# ((Client)Container.DataItem).Credit.ToString("F") %></td>
        <td id="TimeLeftTd" runat="server"><%# ((Client)Container.DataItem).TimeLeft.ToString("HH:mm:ss") %></td>
        <td id="ActionTd" runat="server"><asp:LinkButton ID="DisconnectBtn" runat="server" CommandName="Disconnect" CommandArgument='<%# ((Client)Container.DataItem).Ip.GetHashCode().ToString() %>' Text="Disconnect" /></td>
      </tr></table>
    </ItemTemplate>
  </asp:Repeater>
  <asp:Button ID="BlockBtn" runat="server" Text="Block" OnClick="BlockBtn_OnClick" />
  <asp:Button ID="AllowBtn" runat="server" Text="Allow all" OnClick="AllowBtn_OnClick" />
</asp:Content>

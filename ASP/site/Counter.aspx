<%@ Page Language="C#" Inherits="ASP._Counter" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title><script type="text/javascript" src="portal.js"></script></head>
<body>
  <form id="CounterForm" runat="server">
    <cc:Counter ID="CounterCtr" runat="server" />
    <p><asp:Label ID="NoteLbl" runat="server" /></p>
    <cc:SCButton ID="LogoutBtn" runat="server" TitleID="40008" ClientOnly="true" OnClientClick="if (MainLogoutClick()) { window.noconfirm = true; location.href = 'Counter.aspx?Operation=logout'; }" />
  </form>
</body>
</html>

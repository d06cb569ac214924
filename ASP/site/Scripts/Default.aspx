<%@ Page Language="C#" Inherits="ASP.Scripts_Default" %>
<!DOCTYPE html>
<html>
<head><title>Logout</title></head>
<body><form id="Logout" runat="server"></form></body>
</html>

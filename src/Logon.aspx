<%@ Page Language="C#" CodeFile="Logon.aspx.cs" Inherits="Logon" %>
<html>
<head><title>Log on</title></head>
<body>
    <form id="form1" runat="server">
        <p>User name: <asp:TextBox ID="UserName" runat="server" /></p>
        <p>Password: <asp:TextBox ID="Password" runat="server" TextMode="Password" /></p>
        <asp:Button ID="btnLogin" runat="server" Text="Log on" OnClick="btnLogin_Click" />
        <p><asp:Label ID="ErrorMessage" runat="server" /></p>
    </form>
</body>
</html>

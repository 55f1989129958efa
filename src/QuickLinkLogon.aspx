<%@ Page Language="C#" CodeFile="QuickLinkLogon.aspx.cs" Inherits="QuickLinkLogon" %>
<html>
<head><title>Quick link password</title></head>
<body>
    <form id="form1" runat="server">
        <p>This quick link needs a password: <asp:TextBox ID="PassWord" runat="server" TextMode="Password" OnTextChanged="PassWord_TextChanged" /></p>
        <asp:Button ID="btnLogin" runat="server" Text="Open" OnClick="btnLogin_Click" />
        <p><asp:Label ID="LogonErrorMessage" runat="server" /></p>
    </form>
</body>
</html>

<%@ Page Language="C#" CodeFile="RenameDialog.aspx.cs" Inherits="RenameDialog" %>
<html>
<head><title>Rename</title></head>
<body>
    <form id="form1" runat="server">
        <p>Rename <asp:Label ID="From" runat="server" /> to <asp:TextBox ID="RenameTo" runat="server" /></p>
        <asp:Button ID="Ok" runat="server" Text="OK" OnClick="Ok_Click" />
        <asp:Button ID="Cancel" runat="server" Text="Cancel" OnClick="Cancel_Click" />
        <p><asp:Label ID="ErrorMessage" runat="server" /></p>
    </form>
</body>
</html>

<%@ Page Language="C#" Src="NewFolderDialog.aspx.cs" Inherits="NewFolderDialog" %>
<html>
<head><title>New folder</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Localize ID="InvalidName" runat="server" Visible="false" Text="The name is empty or holds a character that a folder name can't hold." />
        <p><asp:Localize ID="FolderNameLabel" runat="server" Text="Folder name:" /> <asp:TextBox ID="FolderName" runat="server" /></p>
        <asp:Button ID="Ok" runat="server" Text="OK" OnClick="Ok_Click" />
        <asp:Button ID="Cancel" runat="server" Text="Cancel" OnClick="Cancel_Click" />
        <p><asp:Label ID="ErrorMessage" runat="server" /></p>
    </form>
</body>
</html>

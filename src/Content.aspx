<%@ Page Language="C#" CodeFile="Content.aspx.cs" Inherits="Content" %>
<html>
<head><title>Files</title></head>
<body>
    <h3><asp:Literal ID="Folder" runat="server" /></h3>
    <p><asp:Literal ID="FolderActions" runat="server" /></p>
    <p><asp:Label ID="ErrorMessage" runat="server" /></p>
    <table>
        <tr><th>Name</th><th>Type</th><th>Size</th><th>Last modified</th><th></th></tr>
        <asp:Literal ID="Listing" runat="server" />
    </table>
</body>
</html>

<%@ Page Language="C#" Src="PropertiesDialog.aspx.cs" Inherits="PropertiesDialog" %>
<html>
<head runat="server"><title>Properties</title></head>
<body>
    <form id="form1" runat="server">
        <asp:Localize ID="PropertyMessage" runat="server" Visible="false" Text="Properties" />
        <asp:Localize ID="NameField" runat="server" Visible="false" Text="Name" />
        <asp:Localize ID="AttributeField" runat="server" Visible="false" Text="Type" />
        <asp:Localize ID="LastModifiedField" runat="server" Visible="false" Text="Last modified" />
        <asp:Localize ID="FileSizeField" runat="server" Visible="false" Text="Size" />
        <telerik:RadGrid ID="PropertyGrid" runat="server" ShowHeader="false" OnNeedDataSource="PropertyGrid_NeedDataSource" />
        <p><asp:Label ID="ErrorMessage" runat="server" /></p>
        <asp:Button ID="Ok" runat="server" Text="OK" OnClick="Ok_Click" />
    </form>
</body>
</html>

<%@ Page Language="C#" Src="QuickLink.aspx.cs" Inherits="QuickLink" %>
<html>
<head id="Head1" runat="server">
    <title>Quick link</title>
    <script type="text/javascript">
        function reloadDownloadFrame() {
            document.getElementById('DownloadFrame').src = 'Download.aspx';
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager" runat="server" />
        <p><asp:Label ID="QuickLinkError" runat="server" /></p>
        <p>File: <asp:Label ID="FileName" runat="server" /></p>
        <p>Expires on: <asp:Label ID="ExpiresOn" runat="server" /></p>
        <p>Quick link: <asp:Label ID="QuickLinkID" runat="server" /></p>
        <p><asp:Label ID="Description" runat="server" /></p>
        <asp:Button ID="DownloadButton" runat="server" Text="Download" OnClick="DownloadButton_Click" />
        <iframe id="DownloadFrame" style="display: none"></iframe>
    </form>
</body>
</html>

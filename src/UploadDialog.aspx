<%@ Page Language="C#" Src="UploadDialog.aspx.cs" Inherits="UploadDialog" %>
<html>
<head>
    <title>Upload</title>
    <script type="text/javascript">
        function onUploadDlgOk(folder, buttonId) {
            return document.getElementById('form1').querySelector('input[type=file]').files.length > 0;
        }
        function uploadComplete() {
            if (window.opener) window.opener.location.reload();
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="UploadDir" runat="server" />
        <telerik:RadProgressManager ID="RadProgressManager" runat="server" />
        <p><telerik:RadUpload ID="RadUpload" runat="server" /></p>
        <asp:Button ID="Upload" runat="server" Text="Upload" OnClick="UploadButton_Click" />
        <asp:Button ID="Close" runat="server" Text="Close" OnClick="Cancel_Click" />
        <p><asp:Label ID="ErrorMessage" runat="server" /></p>
    </form>
</body>
</html>

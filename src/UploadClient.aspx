<%@ Page Language="C#" CodeFile="UploadClient.aspx.cs" Inherits="UploadClient" %>
<html>
<head>
    <title>Upload client</title>
    <script type="text/javascript">
        function sendFiles() {
            var files = document.getElementById('files').files, data = new FormData(), request = new XMLHttpRequest();
            for (var i = 0; i < files.length; i++) data.append('file' + i, files[i]);
            request.onload = function () {
                document.getElementById('status').innerHTML = request.status == 200 ? 'Uploaded.' : 'Upload failed: ' + request.status;
            };
            request.open('POST', document.getElementById('uploadId').value);
            request.send(data);
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <input type="hidden" id="uploadId" runat="server" />
        <input type="hidden" id="uploadId2" runat="server" />
        <p><input type="file" id="files" multiple="multiple" /> <input type="button" value="Send" onclick="sendFiles()" /> <span id="status"></span></p>
        <asp:Button ID="Cancel" runat="server" Text="Close" OnClick="Cancel_Click" />
    </form>
</body>
</html>

<%@ Page Language="C#" CodeFile="UploadFiles.aspx.cs" Inherits="UploadFiles" %>

<%@ Page Language="C#" CodeFile="Download.aspx.cs" Inherits="Download" %>

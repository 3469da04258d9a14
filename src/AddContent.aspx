<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AddContent.aspx.cs" Inherits="manage_Mobile_AddContent" %>
<!DOCTYPE html>
<html>
<head>
    <meta name="viewport" content="width=device-width" />
    <title>添加文章</title>
</head>
<body>
    <form id="form1" runat="server">
        <h1 id="topWord" runat="server"></h1>
        <asp:TextBox ID="txtTitle" runat="server" />
        <asp:TextBox ID="txt_Content" runat="server" TextMode="MultiLine" />
        <asp:LinkButton ID="logBtn" runat="server" Text="登录" />
        <asp:Button ID="readContent" runat="server" Text="添加" OnClick="Add_Click" />
        <input id="Info" type="hidden" runat="server" />
    </form>
</body>
</html>

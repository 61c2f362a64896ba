<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Test01.aspx.cs" Inherits="Debug.Test01" %>
<%@ Register Assembly="ixvaTec.xxControls" Namespace="ixvaTec.xxControls" TagPrefix="xx" %>
<!DOCTYPE html>
<html>
<head>
    <title>ec_role</title>
</head>
<body>
    <form id="form1" runat="server">
        <xx:xxGridView ID="gv_main" runat="server" AutoGenerateColumns="false" AutoSort="true">
            <Columns>
                <asp:BoundField DataField="role_id" HeaderText="role_id" SortExpression="role_id" />
                <asp:BoundField DataField="role_name" HeaderText="role_name" SortExpression="role_name" />
                <asp:BoundField DataField="role_permission" HeaderText="role_permission" SortExpression="role_permission" />
                <asp:BoundField DataField="role_delete" HeaderText="role_delete" SortExpression="role_delete" />
                <asp:BoundField DataField="role_default" HeaderText="role_default" SortExpression="role_default" />
            </Columns>
        </xx:xxGridView>
    </form>
</body>
</html>

<%@ Page Language="C#" AutoEventWireup="true" Inherits="Inventory_CostAnalysisReport" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>Cost Analysis Report</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2><asp:Label ID="lh1" runat="server" Text="รายงานวิเคราะห์ต้นทุน" /></h2>
        <table>
            <tr>
                <th colspan="2"><asp:Label ID="lh2" runat="server" Text="เงื่อนไขการค้นหา" /></th>
            </tr>
            <tr>
                <td><asp:Label ID="lh3" runat="server" Text="คลังสินค้าและแผนก" /></td>
                <td>
                    <asp:Label ID="lb1" runat="server" Text="คลัง" />
                    <asp:DropDownList ID="ddlInv" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="ddlInv" ErrorMessage="*" />
                    <asp:Label ID="lb4" runat="server" Text="แผนก" />
                    <asp:DropDownList ID="ddlDepartment" runat="server" />
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="lh4" runat="server" Text="ช่วงวันที่" /></td>
                <td>
                    <asp:Label ID="lb2" runat="server" Text="วันที่เอกสาร" />
                    <asp:Label ID="lb7" runat="server" Text="จาก" />
                    <asp:DropDownList ID="RdoDocs_DdlDay" runat="server" />
                    <asp:DropDownList ID="RdoDocs_DdlMonth" runat="server" />
                    <asp:DropDownList ID="RdoDocs_DdlYear" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="RdoDocs_DdlDay" ErrorMessage="*" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="RdoDocs_DdlMonth" ErrorMessage="*" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="RdoDocs_DdlYear" ErrorMessage="*" />
                    <asp:Label ID="lb8" runat="server" Text="ถึง" />
                    <asp:DropDownList ID="RdoDues_DdlDay" runat="server" />
                    <asp:DropDownList ID="RdoDues_DdlMonth" runat="server" />
                    <asp:DropDownList ID="RdoDues_DdlYear" runat="server" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="RdoDues_DdlDay" ErrorMessage="*" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="RdoDues_DdlMonth" ErrorMessage="*" />
                    <asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="RdoDues_DdlYear" ErrorMessage="*" />
                </td>
            </tr>
            <tr>
                <td><asp:Label ID="lh5" runat="server" Text="วัตถุดิบ" /></td>
                <td>
                    <asp:Label ID="lb6" runat="server" Text="รหัสหรือชื่อ" />
                    <asp:TextBox ID="txtMaterialCode" runat="server" />
                </td>
            </tr>
        </table>
        <div id="xButton" runat="server">
            <asp:Button ID="btnSeach" runat="server" Text="Search" OnClick="btnSeach_Click" />
            <asp:Button ID="btnExport" runat="server" Text="Export" OnClick="btnExport_Click" />
        </div>
        <h3><asp:Label ID="lh6" runat="server" Text="ผลการค้นหา" /></h3>
        <asp:Label ID="msgResponse" runat="server" />
        <div id="responseText" runat="server"></div>
    </form>
</body>
</html>

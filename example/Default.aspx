<%@ Page Language="C#" CodeFile="Default.aspx.cs" Inherits="Ejemplo.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>TorleVio: ejemplo</title>
</head>
<body>
    <form id="form1" runat="server">
        <h2>Permisos</h2>
        Usuario: <tv:TextBox ID="txtUsuario" runat="server" Text="demo" EnabledValidator="true" ErrorMessage="Escriba un usuario" />
        <asp:Button ID="btnPermisos" runat="server" Text="Ver permisos" ValidationGroup="permisos" OnClick="btnPermisos_Click" />
        <asp:ValidationSummary ID="vsPermisos" runat="server" ValidationGroup="permisos" />
        <p><asp:Label ID="lblPermisos" runat="server" /></p>

        <h2>Nuevo registro</h2>
        <table>
            <tr><td>Nombre</td><td><tv:TextBox ID="txtNombre" runat="server" /></td></tr>
            <tr><td>Cantidad</td><td><tv:TextBoxNumeric ID="numCantidad" runat="server" /></td></tr>
            <tr><td>Activo</td><td><tv:CheckBox ID="chkActivo" runat="server" /></td></tr>
            <tr><td>Tipo</td><td><tv:ComboBox ID="cmbTipo" runat="server" /></td></tr>
            <tr><td>Color</td><td><tv:DropDownList ID="ddlColor" runat="server" EnabledSearch="true" /></td></tr>
        </table>
        <asp:Button ID="btnGuardar" runat="server" Text="Guardar" OnClick="btnGuardar_Click" />
        <p><asp:Label ID="lblMensaje" runat="server" /></p>

        <h2>Registros</h2>
        <tv:GridView ID="gvRegistros" runat="server" AllowScroll="true" AutoPostBack="true" AllowPaging="true" PageSize="5"
            Caption="Registros" Width="520px" Height="150px" AutoGenerateColumns="false"
            OnPageIndexChanging="gvRegistros_PageIndexChanging" OnSelectedIndexChanged="gvRegistros_SelectedIndexChanged">
            <Columns>
                <asp:BoundField DataField="IdRegistro" HeaderText="Id" ItemStyle-Width="40px" />
                <asp:BoundField DataField="Nombre" HeaderText="Nombre" ItemStyle-Width="160px" />
                <asp:BoundField DataField="Cantidad" HeaderText="Cantidad" ItemStyle-Width="80px" />
                <asp:BoundField DataField="Activo" HeaderText="Activo" ItemStyle-Width="50px" />
                <asp:BoundField DataField="Tipo" HeaderText="Tipo" ItemStyle-Width="60px" />
                <asp:BoundField DataField="Color" HeaderText="Color" ItemStyle-Width="60px" />
            </Columns>
        </tv:GridView>
        <asp:Button ID="btnExcel" runat="server" Text="Exportar a Excel" CausesValidation="false" OnClick="btnExcel_Click" />
        <asp:Button ID="btnCsv" runat="server" Text="Exportar a CSV" CausesValidation="false" OnClick="btnCsv_Click" />
    </form>
</body>
</html>

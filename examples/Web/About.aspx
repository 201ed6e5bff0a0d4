<%@ Page Language="C#" MasterPageFile="~/Site.master" Title="About" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
  <p>The grid on the products page pages and sorts on the server; the menu comes from the table aspnet_sitemap.</p>
</asp:Content>

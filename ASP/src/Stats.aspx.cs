/*
 * Serves a status page for local requests that lists the clients held in Global.Clients. The first
 * load binds a repeater to the client table and shows the gateway and the driver adapter. Item
 * binding adds separator borders and, for browsers other than IE, fixed cell widths. Postbacks
 * carry the admin actions: disconnecting one client by its key, removing all clients, or allowing
 * all clients. The repeater is rebound after each removal so the table matches Global.
 */
namespace ASP {
    using System;
    using System.Data.SqlClient;
    using System.DirectoryServices;
    using System.Drawing;
    using System.IO.Compression;
    using System.Runtime.Serialization.Formatters.Binary;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.Timers;
    using System.Web;
    using System.Web.Hosting;
    using System.Web.Caching;
    using System.Web.Compilation;
    using System.Web.Configuration;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    /// <summary>
    ///Stats 的摘要说明
    ///</summary>
    public class Stats : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        //
        // 此项目中引用的字段
        //
        
        protected System.Web.UI.WebControls.Image LogoImg;
        
        protected System.Web.UI.WebControls.Label TitleLbl;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl InfoDiv;
        
        protected Repeater ClientsRpt;
        
        protected void Page_Load(object sender, System.EventArgs e) {
            Page.Title = Global.ElriNia.LoadString(40035);
            // Postbacks run the administrative actions, so they are local only too.
            if (!Request.IsLocal)
            {
                Session["LastError"] = "1000";
                // Response.Redirect with one argument ends the response, so the rest of Page_Load
                // does not run for a remote request.
                Response.Redirect("login.aspx");
            }
            if (!IsPostBack) {
                LoadString();
                // Binding happens only on the first load. On later postbacks the repeater rebuilds
                // its items from view state unless an action rebinds it.
                ClientsRpt.DataSource = Global.Clients.Values;
                ClientsRpt.DataBind();
                string adapter  = 
                    Global.Driver.IsInitialized ? Global.Driver.Adapter : Global.ElriNia.LoadString(40011);
                // Global.Gateway and the adapter text fill the first two placeholders of the
                // loaded format string.
                InfoDiv.InnerHtml = String.Format(Global.
                    ElriNia.LoadString(40010),
                    Global.Gateway, adapter);
            }
        }
        
        protected void ClientsRpt_OnItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e) {
            // Header, footer and separator items carry no client data, so only Item and
            // AlternatingItem rows are styled.
            if (e.Item.ItemType != ListItemType.Item && e.Item.ItemType != ListItemType.AlternatingItem) {
                return ;
            }
            if (e.Item.DataItem != null) {
                HtmlTable infoTbl = (HtmlTable)e.Item.FindControl("InfoTbl");
                HtmlTableCell ipAddressTd  = (HtmlTableCell)e.Item.FindControl("IPAddressTd") ;
                HtmlTableCell macAddressTd  = (HtmlTableCell)e.Item.FindControl("MACAddressTd") ;
                HtmlTableCell browserTd  = (HtmlTableCell)e.Item.FindControl("BrowserTd") ;
                HtmlTableCell codeTd  = (HtmlTableCell)e.Item.FindControl("CodeTd") ;
                HtmlTableCell creditTd  = (HtmlTableCell)e.Item.FindControl("CreditTd") ;
                HtmlTableCell timeLeftTd  = (HtmlTableCell)e.Item.FindControl("TimeLeftTd") ;
                HtmlTableCell actionTd = (HtmlTableCell)e.Item.FindControl("ActionTd") ;

                // Contains("IE") is a substring test on the browser name, so any name containing
                // "IE" counts as IE.
                if (Request.Browser.Browser.Contains("IE")==false)
                {
                    infoTbl.Style.Add("border-collapse", "separate");
                }

                // FindControl returns null for an id that is not in the item template. Cell
                // styling is skipped unless all seven cells are found.
                if ((ipAddressTd != null && macAddressTd != null &&
                    browserTd != null && codeTd != null && creditTd != null && 
                    timeLeftTd != null && actionTd != null))
                {
                    // Every row except the last gets a bottom border. For example, with 3 clients,
                    // ItemIndex 0 and 1 get borders and index 2 does not.
                    if (e.Item.ItemIndex != Global.Clients.Count - 1)
                    {
                        ipAddressTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                        macAddressTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                        browserTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                        codeTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                        creditTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                        timeLeftTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                        actionTd.Style.Add("border-bottom", "1px solid #C0C0C0");
                    }

                    if (Request.Browser.Browser.Contains("IE") == false)
                    {

                        // These fixed widths apply only to non-IE browsers, and the IP cell gets
                        // none.
                        macAddressTd.Style.Add("width", "121px");
                        browserTd.Style.Add("width", "150px");
                        codeTd.Style.Add("width", "103px");
                        creditTd.Style.Add("width", "103px");
                        timeLeftTd.Style.Add("width", "103px");
                        actionTd.Style.Add("width", "113px");
                    }
                }                
            }
        }
        
        protected void ClientsRpt_OnItemCommand(object source, System.Web.UI.WebControls.RepeaterCommandEventArgs e) {
            switch (e.CommandName)
            {
                case "Disconnect":
                    // int.Parse throws on a non-numeric argument. The parsed number is the client
                    // key, the same IP hash that RemoveClient receives elsewhere.
                    if (e.CommandArgument != null)
                    {
                        Global.RemoveClient(int.Parse((string)e.CommandArgument)); 
                        // Rebinding after the removal refreshes the list, so the disconnected
                        // client is gone in this same response.
                        ClientsRpt.DataSource = Global.Clients.Values;
                        ClientsRpt.DataBind();                  
                    }
                    break;
                default:
                    break;
            }
        }
        
        protected void BlockBtn_OnClick(object sender, System.EventArgs e) {
            // Every client is removed first, and the repeater is then rebound to whatever
            // Global.Clients still holds.
            Global.RemoveAllClients();
            ClientsRpt.DataSource = Global.Clients.Values;
            ClientsRpt.DataBind(); 
        }
        
        protected void AllowBtn_OnClick(object sender, System.EventArgs e) {
            // Unlike the other actions, this one does not rebind the repeater afterwards.
            Global.AllowAllClients();
        }
        
        private void LoadString() {
            // Only the title label is set here; the page title is set in Page_Load.
            TitleLbl.Text = Global.ElriNia.LoadString(40009);
        }
        
        protected System.Web.Profile.DefaultProfile Profile {
            get {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global_asax ApplicationInstance {
            get {
                return ((global_asax)(this.Context.ApplicationInstance));
            }
        }
    }
}

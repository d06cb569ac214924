/*
 * Keeps a logged-in client's session alive from a small page. Each load reads the Client stored in
 * the session under "client" and removes it from Global when Operation=logout arrives. While the
 * client is not detached, each load pings the client and Global.ElriNia. Before rendering, a
 * script block is emitted that carries two loaded confirmation strings and hooks
 * window.onbeforeunload to CloseIt.
 */
namespace ASP {
    using System;
    using System.Data.SqlClient;
    using System.DirectoryServices;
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
    ///ASP.Counter_aspx 的摘要说明
    ///</summary>
    public class _Counter : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        //
        // 此项目中引用的字段
        //
        
        protected System.Web.UI.WebControls.Label NoteLbl;
        
        protected CysaTra.Counter CounterCtr;
        
        protected CysaTra.SCButton LogoutBtn;

        public string ScriptBlock {
            get {
                // The {0} and {1} placeholders are filled with loaded strings that become the
                // JavaScript globals gs_ConfirmClose and gs_ConfirmLogout. The doubled quotes are
                // verbatim-string escapes, so each pair comes out as a single double quote.
                return String.Format(@"<script type=""text/javascript"">
					/* <![CDATA[ */
						var gs_ConfirmClose = ""{0}"";
						var gs_ConfirmLogout = ""{1}"";

						window.onbeforeunload = CloseIt;
					/* ]]> */
				</script>", Global.ElriNia.LoadString(40037), 
					Global.ElriNia.LoadString(40038));
            }
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
            Page.Title = Global.ElriNia.LoadString(40032);
            NoteLbl.Text =  String.Format(Global.ElriNia.LoadString(40025) , String.Empty);
            Client client = (Client)HttpContext.Current.Session["client"];

            // Request.Params searches the query string, form, cookies and server variables, so
            // Operation may come from any of them. A missing key gives null and skips the logout
            // branch.
            if(HttpContext.Current.Request.Params.Get("Operation") != null)
            {
                if(HttpContext.Current.Request.Params.Get("Operation") == "logout")
                {
                    if(client != null)
                    {
                        // Clients are keyed by the hash code of their IP address, which is the
                        // same key Login uses to look up Global.Clients.
                        Global.RemoveClient(client.Ip.GetHashCode());
                    }
                }
            }

            // A null session entry, meaning no login has happened yet, skips the ping, and so does
            // a client whose Detached flag is set.
            if(client != null && !client.Detached)
            {   
                client.Ping();
                Global.ElriNia.SCPing();
            }
        }
        protected override void OnPreRender(EventArgs e) {
            RegisterScript();
            base.OnPreRender(e);
        }
        
        private void RegisterScript() {
            ClientScriptManager clientScript = Page.ClientScript;
            if (!(clientScript.IsClientScriptBlockRegistered(this.GetType(),"OpenCounter"))) {
                // The block is keyed by the page type, so it is written at most once per render.
                // The false argument tells ASP.NET not to wrap it, since the string already
                // contains its own script tags.
                clientScript.RegisterClientScriptBlock(this.GetType(), "CloseIt", ScriptBlock, false);
            }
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

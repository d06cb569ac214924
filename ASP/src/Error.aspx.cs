/*
 * Fills the error label on load. The Message of the Client stored in the session under "client"
 * comes first. Without a client, the label gets a fixed German text.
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
    ///Error 的摘要说明
    ///</summary>
    public class Error : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        //
        // 此项目中引用的字段
        //
        
        protected System.Web.UI.WebControls.Label ErrorMsg;
        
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
        
        protected void Page_Load(object sender, System.EventArgs e) {
            // A missing session entry gives null. An entry of any other type than Client makes the
            // cast throw InvalidCastException.
            Client client = (Client)Session["client"];
            if (client != null)
            {
                ErrorMsg.Text = client.Message;
                return;
            }

            // Stats.aspx sets LastError when it turns away a request that is not local.
            string lastError = (string)Session["LastError"];
            if (lastError != null)
            {
                ErrorMsg.Text = "unbekannter Fehler";
                return;
            }
            ErrorMsg.Text = "unbekannter Fehler";
        }
    }
}

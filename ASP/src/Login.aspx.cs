/*
 * Handles sign-in. The first request fills the title, logo and no-script notice, while a postback
 * hands the entered data to NPGLoginBox.Login. On every request, an origUrl query value is kept in
 * the session. If the session holds a ClientIp, a new Client is built from it and checked with
 * IsSCClientConnected and VerifyExt. A result of 0 registers the client in Global and redirects to
 * origUrl or Success.aspx; otherwise the client's Message may be shown in ErrorDiv.
 */
namespace ASP {
    using System;
    using System.Data.SqlClient;
    using System.DirectoryServices;
    using System.Drawing;
    using System.IO.Compression;
    using System.Net;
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
    ///_Login 的摘要说明
    ///</summary>
    public class _Login : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        //
        // 此项目中引用的字段
        //
        
        protected System.Web.UI.WebControls.Image LogoImg;
        
        protected System.Web.UI.WebControls.Label TitleLbl;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl NoScriptDiv;
        
        protected CysaTra.LoginBox NPGLoginBox;
        
        protected System.Web.UI.HtmlControls.HtmlGenericControl ErrorDiv;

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
            Page.Title = Global.ElriNia.LoadString(40034);
            if (!IsPostBack) {
                TitleLbl.Text = k_Config.Instance.Title;
                NoScriptDiv.InnerHtml = k_Tools.LoadString(40033);

                LogoImg.ImageUrl = String.Format("~/Images/Gfx/{0} ", k_Config.Instance.CompanyLogo);

            }
            else {
                // Only postbacks submit the login box. The code below runs on first loads and
                // postbacks alike.
                NPGLoginBox.Login();
            }

            string orgUrl = Request.QueryString["origUrl"];
            if(orgUrl != null)
            {
                Session["origUrl"] = orgUrl;
            }
            // Without a ClientIp entry, no client is created and the page just renders.
            // IPAddress.Parse throws FormatException for text that is not an address.
            string clientIp = (string)Session["ClientIp"];
            if (clientIp != null)
            {
                IPAddress ip = IPAddress.Parse(clientIp);
                // The client goes into the session before it is verified, so Error.aspx can show
                // its Message even when verification fails.
                Client client = new Client(ip, "empty");
                Session["client"] = client;

                if (client.IsSCClientConnected())
                {
                    int erg = client.VerifyExt();
                    if(erg == 0)
                    {
                        //Aktueller Client den Code übergeben, der von ihm selbst 
                        //für einem weiteren Client zur Verfungung gestellt wurde
                        Client _client = (Client)Global.Clients[ip.GetHashCode()];
                        // The code starts from the new client's own Code. If a client is already
                        // registered under the same IP hash, that client's Code replaces it, so a
                        // repeated login carries the earlier code over.
                        String cCode = client.Code;
                        if (_client != null)
                        {
                            cCode = _client.Code;
                        }
                        client.Code = cCode;
                        // The session is attached before Global.AddClient, so the registered entry
                        // already carries it.
                        client.Session = Session;

                        Global.AddClient(ip, client);
                        if(orgUrl != null)
                        {
                            // Passing true ends the response, so nothing further runs for a
                            // verified client.
                            Response.Redirect(
                                orgUrl , true);
                        }
                        else
                        {
                            Response.Redirect("Success.aspx", true);
                        }
                    }
                    else
                    {
                        // Only result 30126 shows a message. Any other nonzero result leaves
                        // ErrorDiv unchanged.
                        if(30126 == erg)
                        {
                            ErrorDiv.InnerHtml = "Error: " + client.Message;
                        }
                    }
                }
                else
                {
                    ErrorDiv.InnerHtml = "Error: " + client.Message;
                }
            }

        }
    }
}

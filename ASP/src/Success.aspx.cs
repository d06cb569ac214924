/*
 * Shows the page a client reaches after a verified login and keeps that client alive. The first
 * load fills the title, logo and notice labels, and wires the logout button so that
 * MainLogoutClick must return true before the postback. Every load pings the session's Client
 * while it is not detached. A registered script resubmits the form every two minutes; on arrival
 * from the login page it opens Counter.aspx, otherwise it calls TestCounter. Logout removes the
 * client from Global and redirects to Login.aspx.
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
    ///Success 的摘要说明
    ///</summary>
    public class Success : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        //
        // 此项目中引用的字段
        //
        
        protected System.Web.UI.WebControls.Image LogoImg;
        
        protected System.Web.UI.WebControls.Label TitleLbl;
        
        protected CysaTra.Counter CounterCtr;
        
        protected System.Web.UI.WebControls.Label NoteLbl;
        
        protected System.Web.UI.WebControls.Label NotePopUpLbl;
        
        protected System.Web.UI.WebControls.Label PopUpInfoLbl;
        
        protected CysaTra.SCButton OpenCounterBtn;
        
        protected CysaTra.SCButton LogoutBtn;
        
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

        public string ScriptBlock {
            get {
                // This text is used only as a String.Format template. {0} becomes the counter page
                // URL passed to openCounter, {1} a loaded string assigned to gs_ConfirmLogout, and
                // doubled braces become single JavaScript braces. Execute posts the form back
                // after 120000 ms, which is two minutes, and that reruns Page_Load and its ping.
                // Any onload handler already set is kept and called before Execute.
                return @"<script type=""text/javascript"">
					/* <![CDATA[ */
						var gs_ConfirmLogout = ""{1}"";
	
						function logout_callback(res) 
						{{
							location.href = ""Login.aspx"";
						}}
						
						function Execute() 
						{{
							setTimeout(""document.forms[0].submit();"", 120000);
							if (document.referrer.toLowerCase().indexOf(""login.aspx"") != -1)
								openCounter('{0}');
							else
								TestCounter();
						}}

						if(window.onload) 
						{{
							var Temp = window.onload;
							
							window.onload=function(e)
							{{
								Temp(e);
								Execute();
							}};
						}}
						else
						{{
							window.onload=function(e)
							{{
								Execute();
							}};
						}}

					/* ]]> */
					</script>";
            }
        }

        protected override void OnPreRender(EventArgs e) {
            // Registering in PreRender adds the block on postbacks as well as on first loads.
            RegisterScript();
        }

        private void RegisterScript() 
        {
            ClientScriptManager clientScript = Page.ClientScript;
            if (!(clientScript.IsClientScriptBlockRegistered(this.GetType(),"OpenCounter"))) 
            {
                // Formatting here is what turns the doubled braces and placeholders into valid
                // script. Output of ScriptBlock without formatting would leave {{ and {0} in the
                // page.
                string script = string.Format(ScriptBlock, "Counter.aspx",Global.ElriNia.LoadString(40038));
                clientScript.RegisterClientScriptBlock(this.GetType(), "OpenCounter", script, false);
            }
        }


        protected void LogoutBtn_OnClick(object sender, System.EventArgs e) {
            Client client = (Client)Session["client"];
            if (client != null)
            {
                // The client is removed by its IP hash, as on the other pages. With no session
                // client, this step is skipped and the redirect still happens.
                Global.RemoveClient(client.Ip.GetHashCode());
            }
            // Passing true ends the response, so the page does not render after logout.
            Response.Redirect("Login.aspx", true);            
        }
        
        protected void Page_Load(object sender, System.EventArgs e) {
            Page.Title = Global.ElriNia.LoadString(40034);
            if (!IsPostBack) {
                TitleLbl.Text = k_Config.Instance.Title;

                LogoImg.ImageUrl = String.Format("~/Images/Gfx/{0} ", k_Config.Instance.CompanyLogo);

                // This replaces the title set at the top of Page_Load. First loads show this
                // string, while postbacks keep the earlier one.
                Page.Title = Global.ElriNia.LoadString(40031);
                NoteLbl.Text =  String.Format(Global.ElriNia.LoadString(40025) , " " + Global.ElriNia.LoadString(40028));
                NotePopUpLbl.Text =  Global.ElriNia.LoadString(40030);
                PopUpInfoLbl.Text =  Global.ElriNia.LoadString(40027);
                
                // The button's ClientID has its underscores replaced with dollar signs to form the
                // name passed to __doPostBack. The doubled braces become literal braces in the
                // script. When MainLogoutClick returns false, the click is cancelled.
                LogoutBtn.Attributes.Add("onclick",
                    String.Format("if(MainLogoutClick()){{__doPostBack('{0}','');}}else{{return false;}}", 
                    LogoutBtn.ClientID.Replace('_','$')));

            }

            /* Clientinfo aktualisieren */
            Client client = (Client)HttpContext.Current.Session["client"];
            // This is the same ping as in Counter.aspx, and it runs on every load, including the
            // timed two-minute postbacks.
            if(client != null && !client.Detached)
            {   
                client.Ping();  
                Global.ElriNia.SCPing();
            }
        }
    }
}

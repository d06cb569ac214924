/*
 * Renders a login box as a table whose single row has a left filler cell, a content cell and a
 * right filler cell. The content cell holds captions, a password-style code field with its
 * validator, an optional terms-of-use row and a login button. Child controls are built in
 * CreateChildControls, OnInit may swap the layout classes, OnPreRender registers a client script,
 * and RenderContents writes the markup. A button click runs Login, which validates the code and
 * checks it through the session's Client object; on success it registers that client under the
 * session's IP and redirects to Success.aspx. The code field is rendered disabled and becomes
 * editable only after the registered script runs on page load.
 */
using System;
using System.Web;
using System.Net;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.ComponentModel;

namespace CysaTra
{
    /// <summary>
    /// This class represents the login box. 
    /// </summary>
    [
    DefaultProperty("Text"), 
    ParseChildren(false), 
    ToolboxData("<{0}:LoginBox runat=\"server\"> </{0}:LoginBox>")
    ]
    public class LoginBox : WebControl, INamingContainer
    {
        #region Members
        /// <summary>
        /// The child controls are created with the instance, but they are configured and added to
        /// Controls only in CreateChildControls.
        /// </summary>
        private SCButton mk_LoginBtn = new SCButton();
        private TextBox mk_CodeEdt = new TextBox();
        private k_RegExValidator mk_LoginValid = new k_RegExValidator();
        
		/// <summary>
		/// These are layout and behaviour settings. The constructor gives each one a default, and
		/// OnInit may replace the three area classes.
		/// </summary>
		private bool mb_ShowTOU;
        private bool mb_CtrEnabled;
        private string ms_LeftCSS;
        private string ms_MiddleCSS;
        private string ms_RightCSS;
        private string ms_StylePrefix;
        #endregion
		
		#region Properties
        /// <summary>
        /// Getter for error control Id.
        /// It reads the control Id out of the ViewState.
        /// </summary>
		public string ErrorControlId 
		{
			get 
			{
				// Falls back to an empty string when nothing was stored, or when the stored value
				// is not a string.
				string ls_ErrorControlId = string.Empty;
			    if (ViewState["ErrorControlId"] != null)
		        {
				    ls_ErrorControlId = ViewState["ErrorControlId"] as string;
		        }
				return ls_ErrorControlId;
			}
			set
            {
                // Kept in ViewState so the value survives postbacks. CreateChildControls copies it
                // into the validator, so it has to be set before the children are built.
                ViewState["ErrorControlId"] = value;
            }
		}

        /// <summary>
        /// Getter for the error control.
        /// Searches it under the actual master page's MiddleContent control.
        /// </summary>
		public HtmlGenericControl ErrorLbl
        {
            get
            {
                // Requires a master page that contains a control named MiddleContent. The label is
                // looked up inside that control by ErrorControlId, so the id must name a control
                // in that container.
                Control MiddleContent = Page.Master.FindControl("MiddleContent");
                HtmlGenericControl ErrorLbl = (HtmlGenericControl)MiddleContent.FindControl(ErrorControlId);
                return ErrorLbl;
            }
        }

        /// <summary>
        /// Getter for the client script block.
        /// </summary>
        private static string ScriptBlock
        {
            get
			{
				// Template for string.Format, in which doubled braces become literal braces. {1}
				// receives the code field's client id and {2} the encoded terms text. Enabled
				// chains onto any existing window.onload handler rather than replacing it, and it
				// switches the field to enabled with the ThinTextBox class. ShowTOU sizes the
				// overlay to the page height and makes the text area 252 pixels shorter.
				// GetPageHeight returns the larger of the content height and the window height, so
				// content of 1500 and a window of 900 give 1500.
				return @"<script type=""text/javascript"">
					/* <![CDATA[ */
					
					function Enabled() 
					{{
						var mk_CodeEdt = document.getElementById('{1}');
						if (mk_CodeEdt != null)
						{{
							mk_CodeEdt.disabled = false;
							mk_CodeEdt.className = ""ThinTextBox"";
						}}
					}}

					if(window.onload) 
					{{
						var TempEnabled = window.onload;
						
						window.onload=function(e)
						{{
							TempEnabled(e);
							Enabled();
						}};
					}}
					else
					{{
						window.onload=function(e)
						{{
							Enabled();
						}};
					}}
					
					function ShowTOU(ab_Visible)
					{{
							lk_BoxDiv = document.getElementById(""TermsAndConditionsBoxDiv"");
							lk_BoxDiv.style.display = ab_Visible ? ""block"" : ""none""; 
							
							lk_DescriptionDiv = document.getElementById(""TOUDescriptionDiv"");
							lk_DescriptionDiv.style.display = ab_Visible ? ""block"" : ""none"";
							
							lk_TextDiv = document.getElementById(""TOUTextDiv"");
							
							if (ab_Visible)
								lk_TextDiv.innerHTML = ""{2}"";
							
							li_PageHeight = GetPageHeight();

							lk_BoxDiv.style.height = li_PageHeight + ""px"";
							lk_TextDiv.style.height = (li_PageHeight - 252) + ""px"";
					}}
 
					function GetPageHeight() {{
						var li_ScrollHeight = 0;
						if (window.innerHeight && window.scrollMaxY) {{
							li_ScrollHeight = window.innerHeight + window.scrollMaxY;
						}} else if (document.body.scrollHeight > document.body.offsetHeight) {{
							li_ScrollHeight = document.body.scrollHeight;
						}} else {{
							li_ScrollHeight = document.body.offsetHeight;
						}}
						
						var li_WindowHeight = 0;
						if (self.innerHeight) {{
							li_WindowHeight = self.innerHeight;
						}} else if (document.documentElement && document.documentElement.clientHeight) {{
							li_WindowHeight = document.documentElement.clientHeight;
						}} else if (document.body) {{
							li_WindowHeight = document.body.clientHeight;
						}}
						
						var li_PageHeight = 0;
						if (li_ScrollHeight < li_WindowHeight) {{
							li_PageHeight = li_WindowHeight;
						}} else {{
							li_PageHeight = li_ScrollHeight;
						}}
						
						return li_PageHeight;
					}}					
					/* ]]> */
					</script>";
			}
        }
		
        public override ControlCollection Controls
        {
            get
            {
                // Forces the children to be created before any caller reads the collection, so the
                // button, field and validator exist whenever Controls is accessed.
                EnsureChildControls();
                return base.Controls;
            }
        }
		
        /// <summary>
        /// Setter getter for the parameter which indicates that whether terms
        /// of use has to be shown or not.
        /// </summary>
		public bool ShowTOU 
		{
			get 
			{
				return mb_ShowTOU; 
			}
			set
			{
				mb_ShowTOU = value;
			}
		}

        /// <summary>
        /// Setter getter for the parameter which indicates that whether the control
        /// is enabled or not.
        /// </summary>
        public bool CtrEnabled
        {
            get
            {
                return mb_CtrEnabled;
            }
            set
            {
                mb_CtrEnabled = value;
            }
        }

        /// <summary>
        /// Setter getter for the CSS class name of the control's left area.
        /// </summary>
        public string LeftCSS
        {
            get
            {
                return ms_LeftCSS;
            }
            set
            {
                ms_LeftCSS = value;
            }
        }

        /// <summary>
        /// Setter getter for the CSS class name of the control's middle area.
        /// </summary>
        public string MiddleCSS
        {
            get
            {
                return ms_MiddleCSS;
            }
            set 
            {
                ms_MiddleCSS = value;
            }
        }
        
        /// <summary>
        /// Setter getter for the CSS class name of the control's right area.
        /// </summary>
        public string RightCSS
        {
            get
            {
                return ms_RightCSS;
            }
            set
            {
                ms_RightCSS = value;
            }
        }
		
        /// <summary>
        /// Setter getter for the CSS style prefix.
        /// The control's class names are build on this prefix.
        /// </summary>
        public string StylePrefix
        {
            get
            {
                return ms_StylePrefix;
            }
            set
            {
                ms_StylePrefix = value;
            }
        }
        #endregion
		
		#region Events
        /// <summary>
        /// This event is fired when the login button is clicked.
        /// </summary>
		public event EventHandler OnLoginClick;
		#endregion
		
		#region Methods
		/// <summary>
        /// Constructor for the class.
        /// </summary>
		public LoginBox() : base(HtmlTextWriterTag.Table)
        {
            // Terms-of-use display defaults to the shared configuration value. The CSS values are
            // the layout used when no terms are shown.
            ShowTOU = k_Config.Instance.ShowTermsOfUse;
            CtrEnabled = true;
            LeftCSS = "PrepaidCodeBgLeft";
            MiddleCSS = "PrepaidCodeBgCenter";
            RightCSS = "PrepaidCodeBgRight";
            StylePrefix = "CodeDiv";
        }

        /// <summary>
        /// This method creates the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            // The Click handler and validation are wired only when CtrEnabled is true, so a
            // disabled box never reaches Login through the button.
            mk_LoginBtn.ID = mk_LoginBtn.ClientID;
            mk_LoginBtn.BtnEnabled = CtrEnabled;
			mk_LoginBtn.TitleWidth = 90;
            if (CtrEnabled)
            {
                mk_LoginBtn.Click += new EventHandler(mk_LoginBtn_OnClick);
                mk_LoginBtn.CausesValidation = true;
            }
            Controls.Add(mk_LoginBtn);

            // The field starts disabled with the disabled-look class, and the client script
            // enables it on page load. In password mode ASP.NET does not write the entered text
            // back into the rendered field.
            mk_CodeEdt.ID = mk_CodeEdt.ClientID;
            mk_CodeEdt.Style.Add("width", "221px");
            mk_CodeEdt.TextMode = TextBoxMode.Password;
            mk_CodeEdt.CausesValidation = false;
            mk_CodeEdt.Enabled = false;
            mk_CodeEdt.CssClass = "ThinTextBoxDisabled";
            Controls.Add(mk_CodeEdt);

            // Must come after the field's ID is assigned, because the validator targets that ID.
            // The pattern admits only letters and digits, and both messages are loaded from the
            // string table by number.
            mk_LoginValid.ControlToValidate = mk_CodeEdt.ID;
            mk_LoginValid.ValidExpression = "[a-zA-Z0-9]*";
            mk_LoginValid.ErrorControlId = ErrorControlId;
            mk_LoginValid.RequiredMessage = k_Tools.LoadString(40006);
            mk_LoginValid.Message = k_Tools.LoadString(40007);
            Controls.Add(mk_LoginValid);
        }
		
		/// <summary>
        /// This method starts the login process.
        /// </summary>
		public void Login()
        {
            // Subscribers are notified before validation runs, so they see every attempt, whether
            // it is valid or not.
            if (OnLoginClick != null)
            {
                OnLoginClick(this, EventArgs.Empty);
            }

            // The box's own validator runs first and then the whole page; if any validator fails,
            // the attempt ends here without a redirect.
            Validate();
            Page.Validate();
            if (!Page.IsValid)
            {
                return;
            }

		    // The client IP and the Client object both come from session state. A missing IP sends
		    // the user back to Login.aspx, and a stored IP that is not a valid address makes
		    // IPAddress.Parse throw.
		    string Ip = (string)Page.Session["ClientIp"];
		    if (Ip != null)
		    {
                IPAddress ip = IPAddress.Parse(Ip);
                Client kl_Client = (Client)Page.Session["client"];
                // Dashes are stripped before verification, so AB12-CD34 becomes AB12CD34.
                kl_Client.Code = mk_CodeEdt.Text.Replace("-", "");

                if (kl_Client.Verify())
                {
                    // On success the client keeps a reference to the session and is registered
                    // globally under the IP. Redirect with true ends the response, so nothing
                    // after it runs.
                    kl_Client.Session = Page.Session;
                    Global.AddClient(ip, kl_Client);
                    Page.Response.Redirect("Success.aspx", true);
                }
                else
                {
                    // On failure, the client's message is written as HTML into the element found
                    // through ErrorLbl.
                    ErrorLbl.InnerHtml = kl_Client.Message;
                }
            }
		    else
		    {
				Page.Response.Redirect("Login.aspx");
		    }
        }

        /// <summary>
        /// Event handler for the login button's click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event parameters.</param>
		private void mk_LoginBtn_OnClick(Object sender, EventArgs e)
        {
            Login();
        }

        /// <summary>
        /// This method calls the login validator's Validate method.
        /// </summary>
		private void Validate()
        {
            mk_LoginValid.Validate();
        }

        /// <summary>
        /// This method is called when the initialization process of the control
        /// is occured.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Runs before base initialization. When terms are shown, the three area classes are
            // replaced by the TOU variants, overwriting any earlier value, including the
            // constructor defaults.
            if (ShowTOU)
            {
                LeftCSS = "PrepaidCodeTOUBgLeft";
                MiddleCSS = "PrepaidCodeTOUBgCenter";
                RightCSS = "PrepaidCodeTOUBgRight";
            }
            
			base.OnInit(e);
        }
		
        protected override void OnPreRender(EventArgs e)
        {
            // The script block is registered here, before rendering, so the page can still emit
            // it.
            RegisterScript();
            base.OnPreRender(e);
        }
		
        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            // The root tag is the table chosen in the base constructor. It gets StylePrefix as its
            // id, CodeDiv by default, and no cell padding or spacing.
            writer.AddAttribute(HtmlTextWriterAttribute.Id, StylePrefix);
            writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
            writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
            base.AddAttributesToRender(writer);
        }
		
        /// <summary>
        /// This method is called to draw the control.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
			// HtmlTextWriter attaches pending AddAttribute and AddStyleAttribute values to the
			// next RenderBeginTag, so each of those calls must come right before the tag it
			// belongs to.
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
				writer.AddAttribute(HtmlTextWriterAttribute.Class, LeftCSS);
				writer.RenderBeginTag(HtmlTextWriterTag.Td); 
					writer.Write("&nbsp;");
				writer.RenderEndTag(); 

				writer.AddAttribute(HtmlTextWriterAttribute.Class, MiddleCSS);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
						// Heading div, whose text is loaded from the string table.
						writer.AddAttribute(HtmlTextWriterAttribute.Class, "MiddleBoldBlack");
						writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "10px");
						writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "16px");
					writer.RenderBeginTag(HtmlTextWriterTag.Div); 
						writer.Write(k_Tools.LoadString(40001));
					writer.RenderEndTag();

						writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "14px");
						writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingRight, "14px");
					writer.RenderBeginTag(HtmlTextWriterTag.Div);
						writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "23px");
						writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "28px");
					writer.RenderBeginTag(HtmlTextWriterTag.Div); 
						writer.Write(k_Tools.LoadString(40002));
					writer.RenderEndTag();

						writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "12px");
					writer.RenderBeginTag(HtmlTextWriterTag.Div);
						// The inner table is 279px wide: a 68px caption cell plus a 221px field
						// cell, which matches the field width set in CreateChildControls.
						writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
						writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
						writer.AddAttribute(HtmlTextWriterAttribute.Width, "279px");
					writer.RenderBeginTag(HtmlTextWriterTag.Table); 
					writer.RenderBeginTag(HtmlTextWriterTag.Tr);
						writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "68px");
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
						writer.Write(k_Tools.LoadString(40003));
					writer.RenderEndTag();
						writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "221px");
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
						mk_CodeEdt.RenderControl(writer);
						// The validator is rendered inside a div set to display none, so its own
						// output stays out of view.
						writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "none");
					writer.RenderBeginTag(HtmlTextWriterTag.Div); 
						mk_LoginValid.RenderControl(writer);
					writer.RenderEndTag(); 
					writer.RenderEndTag(); 
					writer.RenderEndTag(); 

                    // The terms-of-use row is written only when ShowTOU is true, and it spans both
                    // columns.
                    if (ShowTOU)
                    {
					writer.RenderBeginTag(HtmlTextWriterTag.Tr); 
					    writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "2");
					writer.RenderBeginTag(HtmlTextWriterTag.Td);
							writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "10px");
							writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "28px;");
						writer.RenderBeginTag(HtmlTextWriterTag.Div); 
							writer.Write(k_Tools.LoadString(40005));
						writer.RenderEndTag(); 
					writer.RenderEndTag(); 
					writer.RenderEndTag();
				}

					// The button row spans both columns and centers the button.
					writer.RenderBeginTag(HtmlTextWriterTag.Tr);
						writer.AddStyleAttribute(HtmlTextWriterStyle.TextAlign, "center");
						writer.AddAttribute(HtmlTextWriterAttribute.Colspan, "2");
					writer.RenderBeginTag(HtmlTextWriterTag.Td); 
					mk_LoginBtn.RenderControl(writer); 
					writer.RenderEndTag();
				writer.RenderEndTag();

				// These four closings end, in order, the inner table, the 12px-margin div, the
				// padded div and the content cell. Any change to the nesting above needs matching
				// changes here.
				writer.RenderEndTag();
				writer.RenderEndTag();

				writer.RenderEndTag();
				writer.RenderEndTag();

				writer.AddAttribute(HtmlTextWriterAttribute.Class, RightCSS);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
					writer.Write("&nbsp;");
				writer.RenderEndTag();

			// Closes the outer row; the table itself is closed by the base rendering.
			writer.RenderEndTag();

        }

        /// <summary>
        /// This method adds the script block to the current page.
        /// </summary>
        private void RegisterScript()
        {
            ClientScriptManager manager = Page.ClientScript;
            // The key LoginKeyPress for this type allows the block to be registered only once per
            // page.
            if (!manager.IsClientScriptBlockRegistered(GetType(), "LoginKeyPress"))
            {
				// Newlines in the terms text become <br /> because the text is inserted into
				// innerHTML; the text is encoded for the script string literal it stands in.
				string ls_ScriptBlock = string.Format(ScriptBlock, mk_LoginBtn.UniqueID, mk_CodeEdt.ClientID, HttpUtility.JavaScriptStringEncode(k_Tools.LoadString(40036).Replace("\n", "<br />")));
                // The last argument is false because the block already contains its own script
                // tags.
                manager.RegisterClientScriptBlock(GetType(), "LoginKeyPress", ls_ScriptBlock, false);
				
            }
        }
        #endregion
    }
}

/*
 * Two ASP.NET server controls. Counter draws a table with the session client's credit and time
 * left, and adds a browser script that counts the remaining seconds down and can resubmit the form
 * after 30 seconds. Credit, TimeLeft and CounterTimeLeft each read the client from
 * Session["client"] again on every access. OnPreRender registers the script before RenderContents
 * writes the TimeLeftTd cell that the script updates. k_RegExValidator is a CustomValidator that
 * keeps its settings in ViewState, accepts a value only when the pattern matches the whole value,
 * and writes its messages into an HtmlGenericControl inside the master page's "MiddleContent"
 * control.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Text.RegularExpressions;

namespace CysaTra
{
	[ToolboxData("<{0}:Counter runat=\"server\"> </{0}:Counter>"),
	DefaultProperty("Text")]
	[ParseChildren(false)]
	public class Counter : WebControl, INamingContainer
	{
		/// <summary>
		/// Reads the client from session state on every get and stores it in mk_Client. The result
		/// is null when the session has no "client" entry. It needs HttpContext.Current, so it
		/// works only while a request is being handled.
		/// </summary>
		public Client Client
		{
			get
			{
				mk_Client = (Client)HttpContext.Current.Session["client"];
				return mk_Client;
			}
		}

		/// <summary>
		/// Passing HtmlTextWriterTag.Table to the base makes the control's outer element a table.
		/// By default the box is shown, auto-submit is on, and the standard CSS class names are
		/// set.
		/// </summary>
		public Counter()
			: base(HtmlTextWriterTag.Table)
		{
			ShowBox = true;
			SubmitPage = true;

			LeftCSS = "CounterBgLeft";
			MiddleCSS = "CounterBgCenter";
			RightCSS = "CounterBgRight";
			StylePrefix = "CounterTbl";
		}

		#region EXTENDED PROPERTIES

		private bool mb_ShowBox;
		private bool mb_SubmitPage;

		private string ms_LeftCSS;
		private string ms_MiddleCSS;
		private string ms_RightCSS;
		private string ms_StylePrefix;
		private Client mk_Client;
		private string ms_Credit;
		private string ms_TimeLeft;
		private double md_CounterTimeLeft;
		
		

		/// <summary>
		/// Turns credit into whole seconds at the hourly price: credit / price * 3600, rounded. For
		/// example, credit 5 at price 2 per hour gives 2.5 hours, which is 9000 seconds. The result
		/// is 0 when the price is 0, which avoids dividing by zero, or when there is no client.
		/// </summary>
		public double CounterTimeLeft
		{
			get
			{
				// Convert credit to seconds
				md_CounterTimeLeft = 0;
				if (Global.ElriNia.GetPrice() != 0 && this.Client != null)
				{
					md_CounterTimeLeft = Math.Round(this.Client.Credit / Global.ElriNia.GetPrice() * 3600);
				}
				return md_CounterTimeLeft;				
			}
		}
		
		/// <summary>
		/// Formats the credit with the "F" format (the current culture's default number of
		/// decimals) and then the configured currency sign. With no client it shows zero in the
		/// same format.
		/// </summary>
		public string Credit
		{
			get
			{
				if (this.Client == null)
					ms_Credit = string.Format("{0} {1}", (0).ToString("F"), k_Config.Instance.CurrencySign);
				else
					ms_Credit = string.Format("{0} {1}", this.Client.Credit.ToString("F"), k_Config.Instance.CurrencySign);
				return ms_Credit;
			}
		}

		/// <summary>
		/// DateTime.FromOADate(0) is midnight, so with no client the result is "00:00:00". With a
		/// client, only the time-of-day part of Client.TimeLeft is printed.
		/// </summary>
		public string TimeLeft
		{
			get
			{
				if (this.Client == null)
					ms_TimeLeft = DateTime.FromOADate(0).ToString("HH:mm:ss");
				else
					ms_TimeLeft = this.Client.TimeLeft.ToString("HH:mm:ss");
				return ms_TimeLeft;
			}
		}

		/// <summary>
		/// Automatically resubmit the page 30 seconds after it has loaded.
		/// </summary>
		public bool SubmitPage
		{
			get { return mb_SubmitPage; }
			set { mb_SubmitPage = value; }
		}

		/// <summary>
		/// Specify whether or not the control is contained within a box.
		/// </summary>
		public bool ShowBox
		{
			get { return mb_ShowBox; }
			set { mb_ShowBox = value; }
		}

		/// <summary>
		/// Specify custom CSS for the left box.
		/// </summary>
		public string LeftCSS
		{
			get { return ms_LeftCSS; }
			set { ms_LeftCSS = value; }
		}

		/// <summary>
		/// Specify custom CSS for the middle box.
		/// </summary>
		public string MiddleCSS
		{
			get { return ms_MiddleCSS; }
			set { ms_MiddleCSS = value; }
		}

		/// <summary>
		/// Specify custom CSS for the right box.
		/// </summary>
		public string RightCSS
		{
			get { return ms_RightCSS; }
			set { ms_RightCSS = value; }
		}

		/// <summary>
		/// When ShowBox is true, this is written as the id of the outer table, not as a class.
		/// </summary>
		public string StylePrefix
		{
			get { return ms_StylePrefix; }
			set { ms_StylePrefix = value; }
		}

		#endregion EXTENDED PROPERTIES

		#region CONTROL ATTRIBUTES

		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);
		}

		/// <summary>
		/// The script is registered here, before rendering starts, so the block can still be
		/// emitted with the page.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			RegisterScript();
			base.OnPreRender(e);
		}

		/// <summary>
		/// With ShowBox off, the outer table gets class CounterDisplayPlh and no id. With it on,
		/// the table gets id StylePrefix. Cellpadding and cellspacing are zero in both cases, and
		/// the base class then adds the WebControl's own attributes.
		/// </summary>
		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			if (!ShowBox)
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "CounterDisplayPlh");
			else
				writer.AddAttribute(HtmlTextWriterAttribute.Id, StylePrefix);
			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
			writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
			base.AddAttributesToRender(writer);
		}

		/// <summary>
		/// With ShowBox on, the outer table holds one row: a left cell, a middle cell with a
		/// heading div and a nested table, and a right cell. The inner display table is always
		/// written, with a header row of two labels and a data row of credit and time left. Every
		/// RenderBeginTag in each branch must have a matching RenderEndTag.
		/// </summary>
		protected override void RenderContents(HtmlTextWriter writer)
		{
			if (ShowBox)
			{
				// create left box

				writer.RenderBeginTag(HtmlTextWriterTag.Tr);

				// AddAttribute and AddStyleAttribute apply to the next RenderBeginTag, so they
				// must come right before the tag they belong to.
				writer.AddAttribute(HtmlTextWriterAttribute.Class, LeftCSS);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
				writer.Write("&nbsp;");
				writer.RenderEndTag();

				// create middle box

				writer.AddAttribute(HtmlTextWriterAttribute.Class, MiddleCSS);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);

				writer.AddAttribute(HtmlTextWriterAttribute.Class, "MiddleBoldBlack");
				writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "10px");
				writer.AddStyleAttribute(HtmlTextWriterStyle.MarginLeft, "16px");
				writer.RenderBeginTag(HtmlTextWriterTag.Div);
				writer.Write(k_Tools.LoadString(40022));
				writer.RenderEndTag();

				writer.AddStyleAttribute(HtmlTextWriterStyle.MarginTop, "25px");
				writer.AddAttribute(HtmlTextWriterAttribute.Class, "CounterDisplayPlh");
				writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
				writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
				writer.RenderBeginTag(HtmlTextWriterTag.Table);
			}

			// This row goes into the control's own table when ShowBox is off, or into the nested
			// table opened just above when it is on.
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "CounterDisplay");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "CounterDisplayPlh");
			writer.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
			writer.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "0");
			writer.RenderBeginTag(HtmlTextWriterTag.Table);

			// Mini header
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "MiddleBoldWhite");
			writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "21px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "121px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingTop, "7px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "21px");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.Write(k_Tools.LoadString(40023));
			writer.RenderEndTag();

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "MiddleBoldWhite");
			writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "21px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "121px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingTop, "7px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "21px");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.Write(k_Tools.LoadString(40024));
			writer.RenderEndTag();

			writer.RenderEndTag();

			// Data display
			writer.RenderBeginTag(HtmlTextWriterTag.Tr);

			writer.AddAttribute(HtmlTextWriterAttribute.Class, "BoldGreen");
			writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "21px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "121px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "36px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "top");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.Write(Credit);
			writer.RenderEndTag();

			// The countdown script finds this cell by the id "TimeLeftTd". Renaming the id stops
			// the live update.
			writer.AddAttribute(HtmlTextWriterAttribute.Id, "TimeLeftTd");
			writer.AddAttribute(HtmlTextWriterAttribute.Class, "BoldRed");
			writer.AddStyleAttribute(HtmlTextWriterStyle.PaddingLeft, "21px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "121px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "36px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.VerticalAlign, "top");
			writer.RenderBeginTag(HtmlTextWriterTag.Td);
			writer.Write(TimeLeft);
			writer.RenderEndTag();

			writer.RenderEndTag();

			// Closes the inner display table, the CounterDisplay cell and its row, in that order.
			writer.RenderEndTag();
			writer.RenderEndTag();
			writer.RenderEndTag();

			if (ShowBox)
			{
				// Closes the nested table and the middle cell opened in the first ShowBox branch,
				// before the right cell and the outer row are written.
				writer.RenderEndTag();
				writer.RenderEndTag();

				// create right box

				writer.AddAttribute(HtmlTextWriterAttribute.Class, RightCSS);
				writer.RenderBeginTag(HtmlTextWriterTag.Td);
				writer.Write("&nbsp;");
				writer.RenderEndTag();

				writer.RenderEndTag();
			}

		}

		#endregion CONTROL ATTRIBUTES

		/// <summary>
		/// The script is registered once per page under the key "AutoRefresh" for this type. A
		/// second Counter on the same page adds no block of its own, so the first one's seconds and
		/// SubmitPage value apply.
		/// </summary>
		private void RegisterScript()
		{
			ClientScriptManager cs = Page.ClientScript;
			
			if (!cs.IsClientScriptBlockRegistered(this.GetType(), "AutoRefresh"))
			{
				// {0} becomes the number of seconds and {1} the literal true or false. In the
				// script text, braces are doubled so String.Format outputs them as single braces.
				string lsx_Script = String.Format(ScriptBlock, CounterTimeLeft, (SubmitPage ? "true" : "false"));
				cs.RegisterClientScriptBlock(this.GetType(), "AutoRefresh", lsx_Script, false);
			}
		}

        private static string ScriptBlock
        {
            get
            {


				// UpdateRemaining writes the seconds, passed through FormatTime, into TimeLeftTd,
				// decrements the count and reschedules itself every 1000 ms; at zero it shows
				// 00:00:00. Run starts the countdown and, when the flag is true, submits the first
				// form after 30000 ms, setting window.noconfirm first. The onload wrapper keeps
				// any existing handler and runs it before Run.
				return
@"<script type=""text/javascript"">
					/* <![CDATA[ */

						var mi_TimerID = null;
						var mi_Seconds = {0};
						
						function UpdateRemaining() 
						{{
							if (parseInt(mi_Seconds) > 0)
							{{
								sRemainingTime = FormatTime(mi_Seconds);
								document.getElementById(""TimeLeftTd"").innerHTML = sRemainingTime;	
								--mi_Seconds;
								mi_TimerID = setTimeout(UpdateRemaining, 1000);
							}}
							else
								document.getElementById(""TimeLeftTd"").innerHTML = ""00:00:00"";
						}}

						function Run() 
						{{
							setTimeout(""if ({1}){{window.noconfirm = true; document.forms[0].submit();}}"", 30000);
							UpdateRemaining();
						}}

						if(window.onload) 
						{{
							var TempWin = window.onload;
							
							window.onload=function(e)
							{{
								TempWin(e);
								Run();
							}};
						}}
						else
						{{
							window.onload=function(e)
							{{
								Run();
							}};
						}}

					/* ]]> */
					</script>";
			}
        }
    }

	/// <summary>
	/// A CustomValidator that checks a value against ValidExpression and writes its messages into a
	/// separate HTML element rather than its own text.
	/// </summary>
	public class k_RegExValidator : CustomValidator
	{
		public k_RegExValidator()
		{ }

		/// <summary>
		/// Gets or Sets the Id of the Generic HTML control which displays the error messages
		/// </summary>
		public string ErrorControlId
		{
			// Stored in ViewState. Returns an empty string when the id was never set.
			get
			{
				string rs_Strings = string.Empty;
				if (ViewState["ErrorControlId"] != null)
					rs_Strings = (ViewState["ErrorControlId"] as string);
				return rs_Strings;
			}
			set
			{
				ViewState["ErrorControlId"] = value;
			}
		}
		/// <summary>
		/// Gets or Sets the Regular Expression against which this validator needs to be validated
		/// </summary>
		public string ValidExpression
		{
			get
			{
				object expression = ViewState["ValidExpression"];
				if (expression != null)
					return (string)expression;

				return string.Empty;
			}
			// Checks the pattern by matching it against an empty string. An invalid or null
			// pattern is wrapped in an HttpException and is not stored.
			set
			{
				try
				{
					Regex.IsMatch(String.Empty, value);
				}
				catch (Exception lk_Ex)
				{
					throw new HttpException("Validator_bad_regex", lk_Ex);
				}

				ViewState["ValidExpression"] = value;
			}
		}
		/// <summary>
		/// Gets or Sets the Message to be shown when validation fails
		/// </summary>
		public string Message
		{
			get
			{
				string rs_Strings = string.Empty;
				if (ViewState["Message"] != null)
					rs_Strings = (ViewState["Message"] as string);
				return rs_Strings;
			}
			set
			{
				ViewState["Message"] = value;
			}
		}
		/// <summary>
		/// Gets or Sets the Message to be shown when validation control is empty and needs a value
		/// </summary>
		public string RequiredMessage
		{
			get
			{
				string rs_Strings = string.Empty;
				if (ViewState["RequiredMessage"] != null)
					rs_Strings = (ViewState["RequiredMessage"] as string);
				return rs_Strings;
			}
			set
			{
				ViewState["RequiredMessage"] = value;
			}
		}


		/// <summary>
		/// Finds the error element through this validator's own naming container, not through
		/// MiddleContent as EvaluateIsValid does, and empties its text.
		/// </summary>
		public void Clear()
		{
			HtmlGenericControl lkx_ErrorControl = (this.FindControl(this.ErrorControlId) as HtmlGenericControl);
			lkx_ErrorControl.InnerText = string.Empty;
		}

		/// <summary>
		/// True when the string has no character outside ASCII letters and digits, so an empty
		/// string returns true.
		/// </summary>
		public bool IsAlphaNumeric(string as_CheckString)
		{
			Regex loRegEx = new Regex("[^a-zA-Z0-9]");
			return (!loRegEx.IsMatch(as_CheckString));
		}

		/// <summary>
		/// When overridden in a derived class, this method contains the implementation for validation using the ControlToValidate value.
		/// </summary>
		/// <returns>True or false indicating the success of the validation.</returns>
		protected override bool EvaluateIsValid()
		{
			// look for the GenericControl with which this validation control is associated
			Control c = this.Page.Master.FindControl("MiddleContent");
			// The error element is searched for inside the master page's "MiddleContent" control.
			// If it is not there, validation fails and no message is written.
			HtmlGenericControl lkx_ErrorControl = ((HtmlGenericControl)c.FindControl(this.ErrorControlId));
			
			if (lkx_ErrorControl == null)
				return false;

			// get the value from the ControlToValidate - this is the value being validated
			string ls_Value = this.GetControlValidationValue(this.ControlToValidate);

			// The match must start at index 0 and cover the whole value. For example, pattern
			// "\d+" on "12a" matches "12" at index 0 with length 2, which is not 3, so Message is
			// shown.
			Match loRegexMatch = Regex.Match(ls_Value, this.ValidExpression);
			
			try
			{
				// A value of only whitespace counts as empty and gets RequiredMessage. Both
				// messages are assigned as InnerHtml, so any markup in them is rendered.
				if (ls_Value == String.Empty || ls_Value.Trim().Length == 0)
				{
					// This control is empty, lets ask for some data
					lkx_ErrorControl.InnerHtml = this.RequiredMessage;
					return false;
				}

				if (!loRegexMatch.Success ||
					loRegexMatch.Index != 0 ||
					loRegexMatch.Length != ls_Value.Length)
				{
					// The value does not match the whole expression, so error.
					lkx_ErrorControl.InnerHtml = this.Message;
					return false;
				}

				return true;
			}
			catch
			{
				// An exception thrown inside the try block makes the validator report the value as
				// valid.
				return true;
			}
		}
	}
}

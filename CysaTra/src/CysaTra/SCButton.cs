/*
 * Renders an ASP.NET button as a one-row table of three images (left corner, stretched middle with
 * the caption laid over it, right corner). It swaps to hover images on the client and either posts
 * back or runs custom script on click. Most settings live in ViewState-backed properties; images,
 * CSS and enabled state are plain fields set by the constructor. During pre-render an enabled
 * button registers a shared JavaScript array of its normal and hover image URLs, plus a validation
 * helper when the page has validators. AddAttributesToRender then writes mouse handlers that
 * reference both. A postback comes back through RaisePostBackEvent, which validates and then
 * raises Click, Command and a bubbled command.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace CysaTra
{
	[ ToolboxData( "<{0}:SCButton runat=\"server\"> </{0}:SCButton>" ),
	  DefaultProperty( "Text" ),
	  ParseChildren( false ) ]
	public class SCButton : WebControl, IPostBackEventHandler, IButtonControl
	{
		#region Public Properties

		/// <summary>
		/// Written by the TitleID setter next to ViewState, but TitleID and Text read only
		/// ViewState.
		/// </summary>
		private int mi_TitleID;
		private int mi_AltID;
		private int mi_TitleWidth;
		private int mi_BtnWidth;
		private string ms_BtnCss;
		private string ms_CornerCss;
		private string ms_MiddleCss;
		private string ms_TitleCss;
		/// <summary>
		/// These values are kept only in fields, not ViewState, so each request starts from the
		/// constructor defaults unless markup or code sets them again.
		/// </summary>
		private bool mb_BtnEnabled;
		private bool mb_ClientOnly;

		/// <summary>
		/// URLs for the normal, hover (Over) and disabled pictures of the left, middle and right
		/// parts; app-relative paths like the constructor's are passed through ResolveClientUrl
		/// before use.
		/// </summary>
		private string ms_ImgLeft;
		private string ms_ImgMiddle;
		private string ms_ImgRight;
		private string ms_ImgOverLeft;
		private string ms_ImgOverMiddle;
		private string ms_ImgOverRight;
		private string ms_ImgDisabledLeft;
		private string ms_ImgDisabledMiddle;
		private string ms_ImgDisabledRight;
		private string ms_ScriptKey;
		private bool mb_IsHrefInternal;

		public string ScriptKey
		{
			get
			{
                // Takes the file name of ImgLeft without its extension:
                // "~/Images/Btn/login_left_normal_btn.gif" gives "login_left_normal_btn". ImgLeft
                // must contain a '.' after its last '/', or the computed length is negative and
                // Substring throws. The result is used as a JavaScript variable name and as a
                // script registration key.
                ms_ScriptKey = ImgLeft.Substring(ImgLeft.LastIndexOf("/") + 1, ImgLeft.LastIndexOf(".") - ImgLeft.LastIndexOf("/") - 1);
				return ms_ScriptKey;
			}
		}

		public string ImgLeft
		{
			get
			{
				return ms_ImgLeft;
			}
			set
			{
				ms_ImgLeft = value;
			}
		}

		public string ImgMiddle
		{
			get
			{
				return ms_ImgMiddle;
			}
			set
			{
				ms_ImgMiddle = value;
			}
		}

		public string ImgRight
		{
			get
			{
				return ms_ImgRight;
			}
			set
			{
				ms_ImgRight = value;
			}
		}

		public string ImgOverLeft
		{
			get
			{
				return ms_ImgOverLeft;
			}
			set
			{
				ms_ImgOverLeft = value;
			}
		}

		public string ImgOverMiddle
		{
			get
			{
				return ms_ImgOverMiddle;
			}
			set
			{
				ms_ImgOverMiddle = value;
			}
		}

		public string ImgOverRight
		{
			get
			{
				return ms_ImgOverRight;
			}
			set
			{
				ms_ImgOverRight = value;
			}
		}

		public string ImgDisabledLeft
		{
			get
			{
				return ms_ImgDisabledLeft;
			}
			set
			{
				ms_ImgDisabledLeft = value;
			}
		}

		public string ImgDisabledMiddle
		{
			get
			{
				return ms_ImgDisabledMiddle;
			}
			set
			{
				ms_ImgDisabledMiddle = value;
			}
		}

		public string ImgDisabledRight
		{
			get
			{
				return ms_ImgDisabledRight;
			}
			set
			{
				ms_ImgDisabledRight = value;
			}
		}

		public bool BtnEnabled
		{
			get
			{
				return mb_BtnEnabled;
			}
			set
			{
				mb_BtnEnabled = value;
			}
		}

		public bool ClientOnly
		{
			get
			{
				return mb_ClientOnly;
			}
			set
			{
				mb_ClientOnly = value;
			}
		}

		public string BtnCss
		{
			get
			{
				return ms_BtnCss;
			}
			set
			{
				ms_BtnCss = value;
			}
		}

		public string TitleCss
		{
			get
			{
				return ms_TitleCss;
			}
			set
			{
				ms_TitleCss = value;
			}
		}

		public string CornerCss
		{
			get
			{
				return ms_CornerCss;
			}
			set
			{
				ms_CornerCss = value;
			}
		}

		public string MiddleCss
		{
			get
			{
				return ms_MiddleCss;
			}
			set
			{
				ms_MiddleCss = value;
			}
		}

		public int BtnWidth
		{
			get
			{
				// The getter always derives the width as TitleWidth + 12 and stores it in the
				// field, so the default TitleWidth of 50 gives 62. A value given to the setter is
				// never what is read.
				return mi_BtnWidth = TitleWidth + 6 + 3 + 3;
			}
			set
			{
				mi_BtnWidth = value;
			}
		}

		public int TitleWidth
		{
			get
			{
				return mi_TitleWidth;
			}
			set
			{
				mi_TitleWidth = value;
			}
		}

		public int TitleID
		{
			get
			{
				// Unset means 0, which Text treats as "no caption".
				if ( ViewState[ "TitleId" ] == null )
				{
					return 0;
				}
				return ( int )ViewState[ "TitleId" ];
			}
			set
			{
				ViewState[ "TitleId" ] = value;
				mi_TitleID = value;
			}
		}

		public int AltID
		{
			get
			{
				if ( ViewState[ "AltId" ] == null )
				{
					return 0;
				}
				return ( int )ViewState[ "AltId" ];
			}
			set
			{
				ViewState[ "AltId" ] = value;
				mi_AltID = value;
			}
		}

		public string Text
		{
			get
			{
				// An id of 0 yields an empty caption without calling LoadString.
				if ( TitleID == 0 )
				{
					return string.Empty;
				}

				// Reloads the caption when none is cached or the id it was cached for differs from
				// TitleID; a Text set by hand survives until TitleID changes.
				if ( ViewState[ "Text" ] == null ||
					 ( int? )ViewState[ "TextId" ] != TitleID )
				{
					ViewState[ "Text" ] = LoadString( TitleID );
					ViewState[ "TextId" ] = TitleID;
				}

				return ViewState[ "Text" ] as string;
			}
			set
			{
				ViewState[ "Text" ] = value;
				ViewState[ "TextId" ] = TitleID;
			}
		}

		public string Alt
		{
			get
			{
				// Same id-keyed caching as Text, under the AltText/AltTextId keys; with no setter,
				// the value always comes from LoadString.
				if ( AltID == 0 )
				{
					return string.Empty;
				}

				if ( ViewState[ "AltText" ] == null ||
					 ( int? )ViewState[ "AltTextId" ] != AltID )
				{
					ViewState[ "AltText" ] = LoadString( AltID );
					ViewState[ "AltTextId" ] = AltID;
				}

				return ViewState[ "AltText" ] as string;
			}
		}

		public string StylePrefix
		{
			get
			{
				// Falls back to "SCButton" when nothing was stored.
				string ls_Result = "SCButton";

				if ( ViewState[ "StylePrefix" ] != null )
				{
					ls_Result = ViewState[ "StylePrefix" ] as string;
				}
				return ls_Result;
			}
			set
			{
				ViewState[ "StylePrefix" ] = value;
			}
		}

		public string HRef
		{
			get
			{
				// HRef, Target and OnClientClick return an empty string rather than null when
				// unset; OnClientClick is only emitted when ClientOnly is true.
				if ( ViewState[ "HRef" ] == null )
				{
					return string.Empty;
				}
				return ( string )ViewState[ "HRef" ];
			}
			set
			{
				ViewState[ "HRef" ] = value;
			}
		}

		public bool IsHrefInternal
		{
			get
			{
				return mb_IsHrefInternal;
			}
			set
			{
				mb_IsHrefInternal = value;
			}
		}

		public string Target
		{
			get
			{
				if ( ViewState[ "Target" ] == null )
				{
					return string.Empty;
				}
				return ( string )ViewState[ "Target" ];
			}
			set
			{
				ViewState[ "Target" ] = value;
			}
		}

		public string OnClientClick
		{
			get
			{
				if ( ViewState[ "OnClientClick" ] == null )
				{
					return string.Empty;
				}
				return ( string )ViewState[ "OnClientClick" ];
			}
			set
			{
				ViewState[ "OnClientClick" ] = value;
			}
		}

		#endregion

		#region Construction Logic

		/// <summary>
		/// Passing Table to the base makes the control's own outer element a table, which
		/// RenderContents fills with rows and cells.
		/// </summary>
		public SCButton() : base( HtmlTextWriterTag.Table )
		{
			this.BtnEnabled = true;
			this.ClientOnly = false;
			// Text passes this id to LoadString, so a new button shows a caption unless TitleID is
			// changed.
			this.TitleID = 40004;
			this.TitleWidth = 50;
			this.BtnCss = "SCButton_Normal";
			this.TitleCss = "SCButton_Title";
			
			this.CornerCss = "ImgCorner";
			this.MiddleCss = "ImgMiddle";
			
			this.ImgLeft = "~/Images/Btn/login_left_normal_btn.gif";
			this.ImgMiddle = "~/Images/Btn/login_center_normal_btn.gif";
			this.ImgRight = "~/Images/Btn/login_right_normal_btn.gif";

			this.ImgOverLeft = "~/Images/Btn/login_client_left_btn.gif";
			this.ImgOverMiddle = "~/Images/Btn/login_client_center_btn.gif";
			this.ImgOverRight = "~/Images/Btn/login_client_right_btn.gif";

			this.ImgDisabledLeft = "~/Images/Btn/login_left_disable_btn.gif";
			this.ImgDisabledMiddle = "~/Images/Btn/login_center_disable_btn.gif";
			this.ImgDisabledRight = "~/Images/Btn/login_right_disable_btn.gif";
		}


		private string LoadString( int ai_StringId )
		{
			// Without Global.ElriNia a placeholder is returned instead, e.g. id 40004 gives
			// "(Missing String ID: 40004)".
			if ( Global.ElriNia == null )
			{
				return string.Format( "(Missing String ID: {0})", ai_StringId );
			}

			return Global.ElriNia.LoadString( ai_StringId );
		}

		#endregion

		#region Rendering Functions

		protected override void OnPreRender( EventArgs e )
		{
			// Disabled buttons emit no mouse handlers or onclick, so they need neither script
			// block. Registration has to happen here, before the page renders its script blocks.
			if ( BtnEnabled )
			{
				RegisterScript();
			}

			base.OnPreRender( e );
		}

		/// <summary>
		/// Writes a single row; the opening table tag and its attributes come from the base class
		/// and AddAttributesToRender.
		/// </summary>
		protected override void RenderContents( HtmlTextWriter writer )
		{
			////////////////////////////////////////////////////////////////////
			// First Row
			writer.RenderBeginTag( HtmlTextWriterTag.Tr );

			////////////////////////////////////////////////////////////////////
			// Cell 1 (Left)
			writer.AddAttribute( HtmlTextWriterAttribute.Class, CornerCss );
			writer.RenderBeginTag( HtmlTextWriterTag.Td );

			// Each image id comes from GetId and matches the ids AddAttributesToRender passes to
			// SetButtonState, so the client script can find these elements.
			writer.AddAttribute( HtmlTextWriterAttribute.Src, ResolveClientUrl( BtnEnabled ? ImgLeft : ImgDisabledLeft ) );
			writer.AddAttribute( HtmlTextWriterAttribute.Class, CornerCss );
			writer.AddAttribute( HtmlTextWriterAttribute.Id, GetId( "Left" ) );
			writer.AddAttribute( HtmlTextWriterAttribute.Alt, string.Empty );
			writer.RenderBeginTag( HtmlTextWriterTag.Img );
			writer.RenderEndTag();

			writer.RenderEndTag();
			////////////////////////////////////////////////////////////////////
			// Cell 2 (Middle)
			writer.AddAttribute( HtmlTextWriterAttribute.Class, MiddleCss );
			// The middle cell, its div, image and title are all sized to TitleWidth + 6 (56 by
			// default); BtnWidth adds 6 more for the whole table.
			writer.AddStyleAttribute( HtmlTextWriterStyle.Width, Unit.Pixel( TitleWidth + 6 ).ToString() );
			writer.RenderBeginTag( HtmlTextWriterTag.Td );

			writer.AddAttribute( HtmlTextWriterAttribute.Class, MiddleCss );
			writer.AddStyleAttribute( HtmlTextWriterStyle.Width, Unit.Pixel( TitleWidth + 6 ).ToString() );
			writer.AddStyleAttribute( HtmlTextWriterStyle.Position, "relative" );
			// The relative position gives the title div a frame inside the middle cell, so CSS on
			// TitleCss can place the caption over the stretched middle image.
			writer.RenderBeginTag( HtmlTextWriterTag.Div );

			writer.AddAttribute( HtmlTextWriterAttribute.Src, ResolveClientUrl( BtnEnabled ? ImgMiddle : ImgDisabledMiddle ) );
			writer.AddAttribute( HtmlTextWriterAttribute.Class, MiddleCss );
			writer.AddAttribute( HtmlTextWriterAttribute.Id, GetId( "Middle" ) );
			writer.AddAttribute( HtmlTextWriterAttribute.Alt, string.Empty );
			writer.AddStyleAttribute( HtmlTextWriterStyle.Width, Unit.Pixel( TitleWidth + 6 ).ToString() );
			writer.RenderBeginTag( HtmlTextWriterTag.Img );
			writer.RenderEndTag();

			writer.AddAttribute( HtmlTextWriterAttribute.Class, TitleCss );
			writer.AddStyleAttribute( HtmlTextWriterStyle.Width, Unit.Pixel( TitleWidth + 6 ).ToString() );
			writer.RenderBeginTag( HtmlTextWriterTag.Div );

			writer.Write( Text );

			writer.RenderEndTag();
			writer.RenderEndTag();

			writer.RenderEndTag();

			////////////////////////////////////////////////////////////////////
			// Cell 3 (Right)
			writer.AddAttribute( HtmlTextWriterAttribute.Class, CornerCss );
			writer.RenderBeginTag( HtmlTextWriterTag.Td );

			writer.AddAttribute( HtmlTextWriterAttribute.Src, ResolveClientUrl( BtnEnabled ? ImgRight : ImgDisabledRight ) );
			writer.AddAttribute( HtmlTextWriterAttribute.Class, CornerCss );
			writer.AddAttribute( HtmlTextWriterAttribute.Id, GetId( "Right" ) );
			writer.AddAttribute( HtmlTextWriterAttribute.Alt, string.Empty );
			writer.RenderBeginTag( HtmlTextWriterTag.Img );
			writer.RenderEndTag();

			writer.RenderEndTag();

			////////////////////////////////////////////////////////////////////

			writer.RenderEndTag();
		}

		protected override void AddAttributesToRender( HtmlTextWriter writer )
		{
			if ( BtnEnabled )
			{
				// ScriptKey is inserted unquoted, so SetButtonState receives the JavaScript array
				// that RegisterScript declared under that name. The fourth argument is false on
				// mouse-over and true on mouse-out.
				writer.AddAttribute( "onmouseover", string.Format( "SetButtonState('{0}', '{1}', '{2}', false, {3}, '{4}');", GetId( "Left" ), GetId( "Middle" ), GetId( "Right" ), ScriptKey, ClientID ) );
				writer.AddAttribute( "onmouseout", string.Format( "SetButtonState('{0}', '{1}', '{2}', true, {3}, '{4}');", GetId( "Left" ), GetId( "Middle" ), GetId( "Right" ), ScriptKey, ClientID ) );
			}
			else
			{
				// The disabled class replaces BtnCss in the field itself, so it stays on this
				// instance for the rest of the request.
				BtnCss = "SCButton_Disabled";
			}

			writer.AddAttribute( HtmlTextWriterAttribute.Class, BtnCss );
			writer.AddAttribute( HtmlTextWriterAttribute.Cellpadding, "0" );
			writer.AddAttribute( HtmlTextWriterAttribute.Cellspacing, "0" );

			if ( BtnEnabled )
			{
				ClientScriptManager cs = Page.ClientScript;

				// Builds the click script in order: any onclick already on Attributes, the
				// validation check, then the client script or the postback call, then "return
				// false;". With no prior onclick, validators present and ClientOnly false, the
				// result reads "if (CheckIsNotValid()) return false;<postback reference>;return
				// false;".
				string ls_OnClick = Attributes[ "onclick" ];

				if ( ls_OnClick == null )
				{
					ls_OnClick = string.Empty;
				}

				// CheckIsNotValid is registered by RegisterScript under the same condition of the
				// page having validators.
				if ( CausesValidation && Page != null && Page.Validators.Count > 0 )
				{
					ls_OnClick += "if (CheckIsNotValid()) return false;";
				}

				// ClientOnly swaps the postback call for OnClientClick, so the server Click and
				// Command events are then not raised by this button.
				if ( ClientOnly )
				{
					ls_OnClick += OnClientClick + ";";
				}
				else
				{
					ls_OnClick +=
						cs.GetPostBackEventReference( this, string.Empty ) + ";";
				}

				// Returning false keeps the browser from doing anything further with the click
				// once the script has run.
				ls_OnClick += "return false;";

				if ( !string.IsNullOrEmpty( ls_OnClick ) )
				{
					writer.AddAttribute( HtmlTextWriterAttribute.Onclick, ls_OnClick );
				}

				// The combined script was already written to the writer, so onclick is taken out
				// of Attributes before base.AddAttributesToRender, which writes that collection
				// and would otherwise emit a second onclick. It is put back afterwards.
				Attributes.Remove( "onclick" );

				if ( !string.IsNullOrEmpty( ls_OnClick ) )
				{
					Attributes.Add( "onclick", ls_OnClick );
				}

				string ls_AllOnClick = Attributes[ "onclick" ];
				Attributes.Remove( "onclick" );

				// Set on Style before the base call so the base writes it into the table's style
				// attribute.
				Style[ "width" ] = Unit.Pixel( BtnWidth ).ToString();

				// Writes the control's id, Style and remaining Attributes onto the table tag.
				base.AddAttributesToRender( writer );

				if ( ls_AllOnClick != null )
				{
					Attributes[ "onclick" ] = ls_AllOnClick;
				}
			}
			else
			{
				// The base attributes are not written on this path, so a disabled table gets no
				// id, Style or custom Attributes.
				writer.AddStyleAttribute( "cursor", "default" );
			}
		}

		private string GetId( string as_Cell )
		{
			// For example, ClientID "ctl00_Save" and cell "Left" give "ctl00_Save_WebButton_Left".
			return string.Format( "{0}_WebButton_{1}", ClientID, as_Cell );
		}

		private string GetImagesKey()
		{
			return string.Format( "{0}_gk_Images", ClientID );
		}

		private static string ScriptBlock
		{
			get
			{
				// Used as a string.Format template: {0} is the variable name, {1} to {3} the
				// normal left, middle and right URLs, and {4} to {6} the hover ones. Disabled
				// images are not included.
				return @"<script type=""text/javascript"">
					/* <![CDATA[ */
						
					var {0} = new Array('{1}', '{2}', '{3}', '{4}', '{5}', '{6}');

					/* ]]> */
					</script>";
			}
		}

		private void RegisterScript()
		{
			ClientScriptManager cs = Page.ClientScript;

			// The key is checked per control type, and ScriptKey depends only on ImgLeft. Buttons
			// sharing a left image therefore share one array, whichever registered first, even if
			// their other images differ.
			if ( !cs.IsClientScriptBlockRegistered( GetType(), ScriptKey ) )
			{
				string ls_Script = string.Format(
					ScriptBlock,
					ScriptKey,
					ResolveClientUrl( ImgLeft ),
					ResolveClientUrl( ImgMiddle ),
					ResolveClientUrl( ImgRight ),
					ResolveClientUrl( ImgOverLeft ),
					ResolveClientUrl( ImgOverMiddle ),
					ResolveClientUrl( ImgOverRight ) );

				// The last argument is false because the block already carries its own script
				// tags.
				cs.RegisterClientScriptBlock(
					GetType(),
					ScriptKey,
					ls_Script,
					false );
			}

			// Registered at most once per page. The helper reports a failure only when the ASP.NET
			// client validation function Page_ClientValidate exists and returns false.
			if ( Page.Validators.Count > 0 &&
				!Page.ClientScript.IsClientScriptBlockRegistered( GetType(), "CheckIsNotValid" ) )
			{
				string ls_Script = @"<script type=""text/javascript"">
                                            /* <![CDATA[ */
	                                             function CheckIsNotValid()
	                                             {
		                                             return (typeof(Page_ClientValidate) == 'function' && !Page_ClientValidate());
	                                             }
                                            /* ]]> */
                                        </script>";

				cs.RegisterClientScriptBlock(
					GetType(),
					"CheckIsNotValid",
					ls_Script,
					false );
			}
		}
		#endregion Rendering Functions

		#region IButtonControl Members

		public event EventHandler Click;

		public event CommandEventHandler Command;

		public bool CausesValidation
		{
			get
			{
				object savedState = ViewState[ "CausesValidation" ];
				// Anything other than a stored bool, including nothing stored, counts as true.
				return ( !( savedState is bool ) || ( ( bool )savedState ) );
			}
			set
			{
				ViewState[ "CausesValidation" ] = value;
			}
		}

		public string CommandArgument
		{
			get
			{
				// CommandArgument, CommandName, PostBackUrl and ValidationGroup return null when
				// never set.
				return ( string )ViewState[ "CommandArgument" ];
			}
			set
			{
				ViewState[ "CommandArgument" ] = value;
			}
		}

		public string CommandName
		{
			get
			{
				return ( string )ViewState[ "CommandName" ];
			}
			set
			{
				ViewState[ "CommandName" ] = value;
			}
		}

		public string PostBackUrl
		{
			get
			{
				return ( string )ViewState[ "PostBackUrl" ];
			}
			set
			{
				ViewState[ "PostBackUrl" ] = value;
			}
		}

		public string ValidationGroup
		{
			get
			{
				return ( string )ViewState[ "ValidationGroup" ];
			}
			set
			{
				ViewState[ "ValidationGroup" ] = value;
			}
		}

		#endregion

		#region IPostBackEventHandler Members

		public void RaisePostBackEvent( string eventArgument )
		{
			// Validates on the server too, as client validation may not have run.
			if ( CausesValidation )
				Page.Validate( ValidationGroup );

			// Click is raised even when validation fails, so handlers should check Page.IsValid.
			if ( Click != null )
				Click( this, EventArgs.Empty );

			// Command events only fire when a CommandName is set; an empty string still counts as
			// set.
			if ( CommandName != null )
			{
				CommandEventArgs e = new CommandEventArgs( CommandName, CommandArgument );
				if ( Command != null )
					Command( this, e );
				// Bubbling lets a containing control such as a data-bound list receive the command
				// as its own item command event.
				RaiseBubbleEvent( this, e );
			}
		}

		#endregion
	}
}

// Functions the portal's pages and controls call from their script blocks.

// Shows the hover images of an SCButton (ab_Normal false) or its normal ones again; ak_Images
// holds left, middle and right normal images, then the three hover images.
function SetButtonState(as_Left, as_Middle, as_Right, ab_Normal, ak_Images, as_ClientId) {
	var li_Offset = ab_Normal ? 0 : 3;
	var lk_Ids = [as_Left, as_Middle, as_Right];
	for (var i = 0; i < 3; i++) {
		var lk_Img = document.getElementById(lk_Ids[i]);
		if (lk_Img != null) lk_Img.src = ak_Images[i + li_Offset];
	}
}

// onbeforeunload of the counter window: asks before the window closes, unless it submits itself.
function CloseIt() {
	if (!window.noconfirm) return gs_ConfirmClose;
}

function MainLogoutClick() {
	return confirm(gs_ConfirmLogout);
}

var gk_CounterWindow = null;

function openCounter(as_Url) {
	gk_CounterWindow = window.open(as_Url, "Counter", "width=400,height=260,resizable=no,scrollbars=no");
}

// Opens the counter window again when it was closed.
function TestCounter() {
	if (gk_CounterWindow == null || gk_CounterWindow.closed) openCounter("Counter.aspx");
}

// Text of a second count as the server writes the time left (a DateTime's "HH:mm:ss").
function FormatTime(ai_Seconds) {
	var li_Seconds = parseInt(ai_Seconds);
	var lk_Parts = [Math.floor(li_Seconds / 3600) % 24, Math.floor(li_Seconds / 60) % 60, li_Seconds % 60];
	for (var i = 0; i < 3; i++) if (lk_Parts[i] < 10) lk_Parts[i] = "0" + lk_Parts[i];
	return lk_Parts.join(":");
}

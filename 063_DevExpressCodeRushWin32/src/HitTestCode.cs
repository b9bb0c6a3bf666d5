namespace DevExpress.CodeRush.Win32 {
	/// <summary>
	/// Where the mouse is over a window, as WM_NCHITTEST answers and WM_SETCURSOR passes on in the
	/// low word of its lParam.
	/// </summary>
	public enum HitTestCode : short {
		HTERROR = -2,
		HTTRANSPARENT = -1,
		HTNOWHERE = 0,
		HTCLIENT = 1,
		HTCAPTION = 2,
		HTSYSMENU = 3,
		HTGROWBOX = 4,
		HTSIZE = HTGROWBOX,
		HTMENU = 5,
		HTHSCROLL = 6,
		HTVSCROLL = 7,
		HTMINBUTTON = 8,
		HTREDUCE = HTMINBUTTON,
		HTMAXBUTTON = 9,
		HTZOOM = HTMAXBUTTON,
		HTLEFT = 10,
		HTRIGHT = 11,
		HTTOP = 12,
		HTTOPLEFT = 13,
		HTTOPRIGHT = 14,
		HTBOTTOM = 15,
		HTBOTTOMLEFT = 16,
		HTBOTTOMRIGHT = 17,
		HTBORDER = 18,
		HTOBJECT = 19,
		HTCLOSE = 20,
		HTHELP = 21
	}
}

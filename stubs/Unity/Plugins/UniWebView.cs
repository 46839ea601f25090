// Stand-in for the UniWebView plug-in (global namespace): a web view that shows nothing here but prints the
// address it would show, "UniWebView <url>", when it loads (at Start when loadOnStart) or is shown. It fetches
// the page to tell OnLoadComplete whether it loads; there is no close button, so OnWebViewShouldClose is never raised.
using System;
using System.Collections;
using UnityEngine;

public enum UniWebViewTransitionEdge
{
	None,
}

public class UniWebViewEdgeInsets
{
	public int top;
	public int left;
	public int bottom;
	public int right;

	public UniWebViewEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public static class UniWebViewHelper
{
	public static int screenWidth
	{
		get { return Screen.width; }
	}

	public static int screenHeight
	{
		get { return Screen.height; }
	}
}

public class UniWebView : MonoBehaviour
{
	public delegate void LoadCompleteDelegate(UniWebView webView, bool success, string errorMessage);

	public delegate bool WebViewShouldCloseDelegate(UniWebView webView);

	public event LoadCompleteDelegate OnLoadComplete;

	public event WebViewShouldCloseDelegate OnWebViewShouldClose;

	public bool loadOnStart;

	public bool autoShowWhenLoadComplete;

	bool shown;

	public string url { get; set; }

	public UniWebViewEdgeInsets insets { get; set; }

	void Start()
	{
		if (loadOnStart)
		{
			Print();
			StartCoroutine(Load());
		}
	}

	IEnumerator Load()
	{
		var page = new WWW(url);
		yield return page;
		if (page.error == null && autoShowWhenLoadComplete)
			shown = true;
		if (OnLoadComplete != null)
			OnLoadComplete(this, page.error == null, page.error);
	}

	void Print()
	{
		Console.Out.WriteLine("UniWebView " + url);
		Console.Out.Flush();
	}

	public void SetTransparentBackground(bool transparent = true)
	{
	}

	public void Show(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		if (!shown)
			Print();
		shown = true;
		// The finish action runs at once here; the plug-in runs it when the transition ends.
		if (finishAction != null)
			finishAction();
	}

	public void Hide(bool fade = false, UniWebViewTransitionEdge direction = UniWebViewTransitionEdge.None, float duration = 0.4f, Action finishAction = null)
	{
		shown = false;
		if (finishAction != null)
			finishAction();
	}
}

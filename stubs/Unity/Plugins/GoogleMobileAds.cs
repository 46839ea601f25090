// Stand-in for the Google Mobile Ads plug-in (namespace GoogleMobileAds.Api): an ad service that loads
// nothing and shows nothing.
namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);

		/// <summary>
		/// Width and height are dropped here; the plug-in's AdSize keeps them.
		/// </summary>
		public AdSize(int width, int height)
		{
		}
	}

	public class AdRequest
	{
		AdRequest()
		{
		}

		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
		}

		/// No ad is loaded: the banner stays empty.
		public void LoadAd(AdRequest request)
		{
		}

		public void Show()
		{
		}

		public void Hide()
		{
		}

		public void Destroy()
		{
		}
	}
}

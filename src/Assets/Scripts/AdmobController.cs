using Assets.Scripts;
using GoogleMobileAds.Api;
using UnityEngine;
public class AdmobController : MonoBehaviour
{

    BannerView bannerView;
    void Awake()
    {

        // Create a 320x50 banner at the top of the screen.
        this.bannerView = new BannerView(Globals.Settings.AdmobId, AdSize.Banner, AdPosition.Top);

        // Create an empty ad request.
        AdRequest request = new AdRequest.Builder().Build();
        // Load the banner with the request.
        this.bannerView.LoadAd(request);
    }
    /// <summary>
    /// Awake runs before OnEnable, so the banner exists before it is first shown. After that it is
    /// shown and hidden as this component is enabled and disabled.
    /// </summary>
    private void OnEnable()
    {
        this.bannerView.Show();
    }
    private void OnDisable()
    {
        this.bannerView.Hide();
    }
    private void OnDestroy()
    {
        this.bannerView.Destroy();
    }
}

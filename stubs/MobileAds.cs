// Stand-in for the Google Mobile Ads plug-in: the types that src/GoogleMobileAds/Common names.
// No ad is ever requested or shown.
namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
	}

	public class AdSize
	{
	}
}

// Stand-in for the ad service, which is not rebuilt: it shows no ad, so onVideoFinished is only kept.
public class AdsController
{
	private static AdsController instance;
	public System.Action onVideoFinished;

	public static AdsController Instance()
	{
		if (instance == null)
			instance = new AdsController();
		return instance;
	}
}

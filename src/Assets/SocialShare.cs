/// <summary>
/// Holds six flags, five for social actions and one for rating, all false on creation, and
/// SaveManager stores the whole object under one tag. showExclamation stays true until all six are
/// set, so a single false flag keeps it true.
/// </summary>
public class SocialShare
{
	private bool facebookLike;
	private bool facebookShare;
	private bool googleShare;
	private bool twitterShare;
	private bool instagramShare;
	
	private bool rateUs;

	public bool showExclamation()
	{
		bool allDone = facebookLike && facebookShare && googleShare && twitterShare && instagramShare && rateUs;

		return !allDone;
	}
	
	public bool FacebookLike
	{
		get {return facebookLike;}
		set {facebookLike = value;}
	}
	public bool FacebookShare
	{
		get {return facebookShare;}
		set {facebookShare = value;}
	}
	public bool GoogleShare
	{
		get {return googleShare;}
		set {googleShare = value;}
	}

	public bool TwitterShare
	{
		get {return twitterShare;}
		set {twitterShare = value;}
	}
	public bool InstagramShare
	{
		get {return instagramShare;}
		set {instagramShare = value;}
	}

	public bool RateUs
	{
		get {return rateUs;}
		set {rateUs = value;}
	}
}

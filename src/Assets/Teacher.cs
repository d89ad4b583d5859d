/// <summary>
/// Tracks which tutorial steps the player has finished as nine flags, all false on creation.
/// SaveManager stores the whole object under one tag and returns a fresh instance when none was
/// saved, so a new player sees every step as not done.
/// </summary>
public class Teacher
{
	private bool mainTutorialDone;

	private bool gamePlayTutorialDone;
	private bool fortuneSwipeDone;
	private bool firstHeroSwingDone;

	private bool heroesBarSwipeDone;
	private bool heroesHappySwingDone;      // heroes bar + happy to come

	private bool themesSwipeDone;
	private bool themesInfoDone;
	private bool chestInfoDone;

	public bool MainTutorialDone
	{
		get {return mainTutorialDone;}
		set {mainTutorialDone = value;}
	}


	public bool GamePlayTutorialDone
	{
		get {return gamePlayTutorialDone;}
		set {gamePlayTutorialDone = value;}
	}

	public bool FortuneSwipeDone
	{
		get {return fortuneSwipeDone;}
		set {fortuneSwipeDone = value;}
	}

	public bool HeroesBarSwipeDone
	{
		get {return heroesBarSwipeDone;}
		set {heroesBarSwipeDone = value;}
	}

	public bool FirstHeroSwingDone
	{
		get {return firstHeroSwingDone;}
		set {firstHeroSwingDone = value;}
	}

	public bool HeroesHappySwingDone
	{
		get {return heroesHappySwingDone;}
		set {heroesHappySwingDone = value;}
	}

	public bool ThemesSwipeDone
	{
		get {return themesSwipeDone;}
		set {themesSwipeDone = value;}
	}

	public bool ThemesInfoDone
	{
		get {return themesInfoDone;}
		set {themesInfoDone = value;}
	}

	public bool ChestInfoDone
	{
		get {return chestInfoDone;}
		set {chestInfoDone = value;}
	}
}

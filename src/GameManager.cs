using UnityEngine;

/// <summary>
/// Only the first instance is kept and carried across scene loads, holding the mode flags, score,
/// profile level and coins.
/// </summary>
public class GameManager : MonoBehaviour {

	public GameObject ball;
	public GameObject cpu;

	public GameObject[] rackets;

	public static GameManager instance = null;

	public bool isOnline;
	public bool fakeOnline;
	public int level;//Level of the picked game
	public float cpuSpeed;
	public bool fade;
	public bool newPoint;//new point bool
	public int whoIAm;

	public int p1Country;
	public int p2Country;


	public float p1Fast;
	public float p1Spin;

	public float p2Fast;
	public float p2Spin;
		

	public int score;//Current score
	public int star;//Current star
	public int profileLevel;//Current profile level
	public long coins;//Current $ package

	public bool tournament;
	public bool league;
	public bool online;
	public bool normal;


	public string[] StringColors =  new string[]{
		 "o",//BaseColor 
		"#FF0000" ,//red
		"#fc8904",//orange
		"#f6595c",//pink
		"#4fe765",//green
		"#a648e7",//perpole
		"#fda3ed",//baby pink
		"#126eec",//blue
		"#3dbffc",//sky blue
		"#a2f4ed",//light skin
		"#85d74e",//green
		"#fd4498",//red
		"#a17374",//brown
		"#8adcba",//light blue
		"#464d58",//dark blue
		"#000bfc",//strong blue
		"#feca3d",//yellow
		"#fd4040",//red
		"#6201fc",//violet
		"#fd0394",//rose
		"#FF00F7",//rose
		"#FF0000",//red
		"#FFFF00"//yellow
	};

	public string[] StringColors2 =  new string[]{
		"#4fe765",//BaseColor
		"#7b7c7b",//grey
		"#fc8904",//orange
		"#f6595c",//pink

		"#a648e7",//perpole
		"#fda3ed",//baby pink
		"#126eec",//blue

		"#fff182",//light yellow
		"#3dbffc",//sky blue
		"#a2f4ed",//light skin
		"#85d74e",//green
		"#fd4498",//red
		"#a17374",//brown
		"#8adcba",//light blue
		"#464d58",//dark blue
		"#000bfc",//strong blue
		"#feca3d",//yellow
		"#fd4040",//red
		"#6201fc",//violet
		"#fd0394",//rose
		"#FF00F7",//rose
		"#FF0000",//red
		"#FFFF00"//yellow
	};
	
	public int kindOfTournament;
	public int leagueRound;
	public int tournamentRound;
	public bool splitscreen;
	public int[] scorePerLevels;
	public bool training;
	public int kindOnline;
	public bool mark;
	public bool test;
	public bool tapjoy=true;


	/// <summary>
	/// kind 0 to 11 map to fixed prices and any other value costs 25; the result is long because
	/// 25000000000 does not fit an int.
	/// </summary>
	public long amount(int kind){

		long cost = 25;
		
		if (kind == 0) {
			cost = 100;}
				
		if (kind == 1) {
			cost = 250;}
		
		if (kind == 2) {
			cost = 2500;}
		
		if (kind == 3) {
			cost = 10000;}
		
		if (kind == 4) {
			cost = 25000;}
		
		if (kind == 5) {
			cost = 100000;}
		
		if (kind == 6) {
			cost = 250000;}
		
		if (kind == 7) {
			cost = 2500000;}
		
		if (kind == 8) {
			cost = 25000000;}
		
		if (kind == 9) {
			cost = 100000000;}
		
		if (kind == 10) {
			cost = 500000000;}
		
		if (kind == 11) {
			cost = 25000000000;}


		return cost;

	}//amount
		
	/// <summary>
	/// Only coins and profileLevel are written here, so they persist only if the application quits
	/// normally.
	/// </summary>
	void OnApplicationQuit()
	{
		//Save values on disk before leaving the game

		SetLong("coins",coins);


		PlayerPrefs.SetInt ("profileLevel", profileLevel);
	}

	void Awake()
	{


		//Check if instance already exists. instance is a static way to share variables with others scripts. There is only 1 game manager per scene so we can use it as singleton and finally make it dontdestroyonloading any scene
		if (instance == null) {
			
			instance = this;
			
		} else {
			
			// Destroy takes effect at the end of the frame, so the rest of Awake still runs on the
			// duplicate.
			Destroy (gameObject);

		}
		
		DontDestroyOnLoad(gameObject);




	
		newPoint = true;

		score = PlayerPrefs.GetInt ("score");//score


		//if we play for the first time use default 
		
		if (PlayerPrefs.GetInt ("1st") == 0) {
			//first time
			
			SetLong ("coins", 0);
			
			PlayerPrefs.SetInt ("1st", 1);
		}
		
		
		//0 means 1
		
		profileLevel = PlayerPrefs.GetInt("profileLevel");
		// A stored 0 means the level was never saved, and profile levels start at 1.
		if (profileLevel == 0) {
			
			profileLevel = 1;
		}

		coins = GetLong ("coins");//current coins

		// These override the loaded values, and OnApplicationQuit then saves them.
		if (test) {
			
			profileLevel = 1;
			coins = 50000;
		}
	}

	/// <summary>
	/// PlayerPrefs has no 64-bit integer, so the eight bytes of the long are kept as a Base64
	/// string in the machine's byte order.
	/// </summary>
	public void SetLong(string key, long x)
	{
		byte[] bytes = System.BitConverter.GetBytes(x);
		PlayerPrefs.SetString(key, System.Convert.ToBase64String(bytes));
	}
	
	/// <summary>
	/// Needs a key written by SetLong; any other content fails to decode into eight bytes.
	/// </summary>
	public long GetLong(string key)
	{
		byte[] bytes = System.Convert.FromBase64String(PlayerPrefs.GetString(key));
		return System.BitConverter.ToInt64( bytes, 0 );
	}


	public void SplitScreen(){

		splitscreen=true;

	}//SplitScreen

	
	/// <summary>
	/// Pads one group of thousands to three digits: 5 gives "005" and 42 gives "042".
	/// </summary>
	public string Add0(long a) {
		
		if (a < 10) {
			
			return "00" + a.ToString ();
			
		} else if (a < 100) {
			
			return "0" + a.ToString ();
			
		} else {
			
			return a.ToString ();
		}
	}//Add0
		
	
	/// <summary>
	/// Recurses on the thousands: 1234567 becomes format(1234) + ",567" and then "1,234,567".
	/// Values of 999 or less, including negatives, are returned unformatted.
	/// </summary>
	public string format(long s//Score or Coins
	                     ){
		
		if ( s <= 999 )//Until 999
			
			return s.ToString();

		return format( s / 1000 ) + "," + Add0( s % 1000 );

	}//eof format
		
	/// <summary>
	/// kind 0 to 10 map to fixed rewards; any other value, including negatives, gives 500000000.
	/// </summary>
	public long Bonus(int kind){
		
		//return $ amount base on what the player has selected
		
		int amount = 0;
		
		if (kind == 0) {
			amount = 50;
		}
		
		else if (kind == 1) {
			
			amount = 1000;
			
		} else if (kind == 2) {
			amount = 5000;
		}
			
		else if (kind == 3) {
			amount = 10000;
			
		} else if (kind == 4) {
			amount = 50000;
		} else if (kind == 5) {
			amount = 100000;
		}
			
		else if (kind == 6) {
			amount = 500000;
			
		} else if (kind == 7) {
			amount = 1000000;
		} else if (kind == 8) {
			amount = 5000000;
		}
		
		else if (kind == 9) {
			amount = 10000000;
			
		} else if (kind == 10) {
			amount = 50000000;
		} else {
			amount = 500000000;
		}
		
		return amount;

	}//bonus
	
	
	void Start () {

	}//Start

	/// <summary>
	/// Each Enter method clears every mode flag before setting its own, so only one mode is set at
	/// a time.
	/// </summary>
	public void EnterANormalMatch(){
				
				tournament = false;
				league = false;
				online = false;
				normal = false;
				training = false;
				splitscreen = false;
		
				normal=true;
		
		}//EnterANormalMatch

		public void EnterALeagueMatch(){
		
				tournament = false;
				league = false;
				online = false;
				normal = false;
				splitscreen = false;
				training = false;

				league=true;
		
		}//EnterALeagueMatch

		public void EnterATournamentMatch(){
		
				tournament = false;
				league = false;
				online = false;
				normal = false;
				training = false;
				splitscreen = false;
		
				tournament=true;
		
		}//EnterATournamentMatch

	
		public void KindOfTournament(int n){
		
				kindOfTournament=n;


		}//KindOfTournament

		public void EnterAOnlineMatch(){
		
			tournament = false;
			league = false;
			online = false;
			normal = false;
			training = false;
			splitscreen = false;
		
				online=true;
		
		}//EnterAOnlineMatch

	
	void Update(){}//Update

}//eof c

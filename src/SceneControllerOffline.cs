/*
 * Runs a table tennis rally scene in four modes: training against thrown balls, single play
 * against a CPU racket, split screen for two players on one device, and networked play between two
 * devices. Awake and Start pick the opponent and its difficulty, spawn the rackets, and start
 * coroutines that end by setting newPoint. FixedUpdate then rebuilds the ball, records touches
 * into points and points2, moves each racket to its latest touch, and steps a serve stage
 * (firstStage) and a rally stage (secondStage). Each shot sets target and timeTravel,
 * BallisticVelocityBasedOnTime turns them into a velocity written into the ball's MyRigidBody, and
 * isGonnaBounce marks table contacts in bounced. PointDoneCo scores from cpuTurn and bounced and
 * either requests a new point or ends the match, where UpdateBonus, UpdateLeague, UpdateTournament
 * and UpScoreCo write progress to PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class SceneControllerOffline : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so it refers to the most recently awakened controller; nothing in this
	/// class clears it.
	/// </summary>
	public static SceneControllerOffline instance = null;
	/// <summary>
	/// The ball in play; FixedUpdate destroys and re-creates it on each new point, and Throw
	/// replaces it in training.
	/// </summary>
	public GameObject ball;
	/// <summary>
	/// Near-side racket, driven by the latest sample in points seen through camera. On a networked
	/// client FindMyRacketCo assigns the remote racket here, because the client plays the far side.
	/// </summary>
	public GameObject racket;
	/// <summary>
	/// Far-side racket: the AI opponent in single play, the second player in split screen, and the
	/// racket driven by points2 online.
	/// </summary>
	public GameObject cpu;
	/// <summary>
	/// Start reassigns this to camera2 on a networked client, so every later use of camera follows
	/// that client's own view.
	/// </summary>
	public Camera camera;
	public Camera camera2;
	public Camera viewCamera;
	/// <summary>
	/// firstStage is true from a new point until the serve leaves the racket; secondStage is the
	/// rally that follows. FixedUpdate runs the matching block for whichever flag is set.
	/// </summary>
	public bool firstStage;
	public bool secondStage;
	public bool isIdle;
	/// <summary>
	/// target is the landing point of the current shot and target2 is the point the serve reaches
	/// after its first 0.2 s leg. timeTravel is the flight time given to
	/// BallisticVelocityBasedOnTime.
	/// </summary>
	public GameObject targetGameObject;
	public Vector3 target;
	public Vector3 target2;
	public float timeTravel, timeTravelAtServeFirstStage;

	/// <summary>
	/// Touch history for the near side (the host's side online), trimmed to 500 samples in
	/// FixedUpdate and cleared on every new point.
	/// </summary>
	List<Touch> points;
	/// <summary>
	/// Touch history for the far side, filled from the upper half of the screen in split screen or
	/// by the client online.
	/// </summary>
	List<Touch> points2;
	/// <summary>
	/// The last two touch samples, set by DetectDirection or DetectDirection2; arrowPoint minus
	/// rootPoint is the swipe direction that shot selection reads.
	/// </summary>
	public Vector2 rootPoint, arrowPoint;
	Vector3 velocity;
	/// <summary>
	/// minx and maxx hold the pixel span of a detected curve and are -1 when none was found;
	/// racketTurn and P2Turn reset them before detection. deltaX is the horizontal pixel step of
	/// the last swipe, which CpuTurn reads.
	/// </summary>
	float maxx, minx, maxy, miny, deltaX;
	/// <summary>
	/// Set once FixedUpdate has rebuilt the ball for a new point; until then FixedUpdate returns
	/// before any serve or rally logic runs.
	/// </summary>
	public bool didPrepareNewPoint;
	public Image testImage;
	/// <summary>
	/// Set by CurveDetect and CurveDetect2 when the swipe zigzags; a curved return gets sideways
	/// spin only while its flag is true.
	/// </summary>
	public bool curve1, curve2;
	/// <summary>
	/// cpuDestination is where the CPU racket is heading; once half of timeTravel has passed since
	/// timeAtReturn, FixedUpdate copies cpuDestination2 into it.
	/// </summary>
	Vector3 cpuDestination, cpuDestination2, cpuDestination3;
	/// <summary>
	/// True while the ball is travelling to the far side, so the far racket must return it.
	/// PointDoneCo combines it with bounced to decide who won the point.
	/// </summary>
	public bool cpuTurn;
	/// <summary>
	/// r scales the downward speed at landing to give the rebound speed, and timeA is how long
	/// after landing the CPU aims to meet the ball.
	/// </summary>
	private float r = 0.5f, timeA = 0.15f;
	/// <summary>
	/// tMin and tMax bound the CPU's return flight time and cpuSpeed is its Lerp rate; Start sets
	/// all three from the level.
	/// </summary>
	public float tMin, tMax, tMinS, tMaxS, cpuSpeed;
	public bool collided;
	/// <summary>
	/// newPoint requests a fresh ball and is consumed by FixedUpdate; tableCollide is reset there
	/// on each new point.
	/// </summary>
	public bool tableCollide, newPoint;
	public int p1Score, cpuScore;
	/// <summary>
	/// Which side serves; PointDoneCo flips it every second serve, as counted by nrServe.
	/// </summary>
	public bool p1Serve;
	public Text p1Scoretxt, cpuScoreTxt;

	/// <summary>
	/// didBehide becomes true once the serving racket is pulled back past z ±1.41, and the serve
	/// fires when the racket then comes forward again. didCpuRelax ends the CPU's pause before it
	/// serves.
	/// </summary>
	public bool didBehide, didCpuRelax;
	/// <summary>
	/// Gravity used both by the ballistic solver and as the ball's own g; shots with extra lift
	/// temporarily raise the ball's g above this value.
	/// </summary>
	public float g = 9.81f;
	public bool p2Move;

	public GameObject ballTest;

	/// <summary>
	/// Serves since the last change of server; PointDoneCo resets it to 0 and flips p1Serve once it
	/// reaches 2.
	/// </summary>
	public int nrServe;
	public Text infoTxt;
	public Text fPS, distanceTxt, angleTxt, infoTxt2;

	public Image p1CountryFlag, p2CountryFlag;

	public GameObject levelingUpPanel, votePanel, pausePanel, noticePanel, pausePanel2, pause, pause2;
	public Text coinsUpTxt, scoreUpTxt;
	public Image imageScoreUp;
	float hY;
	/// <summary>
	/// Set when the ball touches the table outside the serve's first bounce and cleared by each
	/// hit; returns are accepted only while it is true.
	/// </summary>
	public bool bounced;
	public int kindBonus;

	public Image infoImg;
	public Sprite[] statusImg;
	public GameObject sampleBall;
	/// <summary>
	/// Time.time of the last return, read by the half-flight switch of cpuDestination and by the
	/// Ani1 and Ani2 timers.
	/// </summary>
	public float timeAtReturn;

	public Transform herHandThrow;
	public GameObject g1, g2, g3, g4, g5;

	public Transform standard;

	public float durationTraining;
	public bool stop2;
	/// <summary>
	/// Extra half-width of the hit window, taken from the ball's x and kept at least accuracy away
	/// from zero.
	/// </summary>
	public float xb;
	public Text p1, p2;
	public Image img1, img2;
	public float aITime;
	/// <summary>
	/// Keep each CPU stroke animation from starting more than once per incoming ball; the CPU hit
	/// clears both.
	/// </summary>
	public bool ani1, ani2;

	/// <summary>
	/// In online, tournament and league play this hides one nested child of the pause panel, and in
	/// split screen it swaps pausePanel for pausePanel2. It does not change Time.timeScale.
	/// </summary>
	public void PauseGame()
	{
		if (GameManager.instance.online || GameManager.instance.tournament || GameManager.instance.league)
		{
			pausePanel.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
		}

		if (GameManager.instance.splitscreen)
		{
			pausePanel.gameObject.SetActive(false);
			pausePanel2.gameObject.SetActive(true);
		}


	}


	/// <summary>
	/// Forces cpuScore to 11 and records the result. With p1Score at most 11, P1Win then returns
	/// false, so the league or tournament books a loss.
	/// </summary>
	public void SetWin()
	{
		cpuScore = 11;
		if (GameManager.instance.league)
		{
			UpdateLeague();
		}
		else if (GameManager.instance.tournament)
		{
			UpdateTournament();
		}
	}
	/// <summary>
	/// leaveNow 1 leaves at once. In league or tournament this first records a loss: the CPU is given
	/// 11, or the player's score plus 2 from 10-all on. For example, 10 becomes 12-10, which
	/// AnyoneWin counts as finished.
	/// </summary>
	public void GoesToMenu(int leaveNow)
	{
		if (leaveNow == 1)
		{
			if (GameManager.instance.league)
			{
				if (p1Score < 10)
				{
					cpuScore = 11;
				}
				else
				{
					cpuScore = p1Score + 2;
				}
				UpdateLeague();
			}
			else if (GameManager.instance.tournament)
			{
				if (p1Score < 10)
				{
					cpuScore = 11;
				}
				else
				{
					cpuScore = p1Score + 2;
				}
				UpdateTournament();
			}


			// Time.timeScale goes back to 1 before leaving, in case a pause had set it to another
			// value.
			Time.timeScale = 1;
			QuitWhenVote();
		}
		else if (GameManager.instance.online || GameManager.instance.tournament || GameManager.instance.league)
		{
			noticePanel.gameObject.SetActive(true);
		}
		else
		{
			Time.timeScale = 1;
			QuitWhenVote();
		}
	}

	/// <summary>
	/// True from Serve, Serve2 or CpuServe until the first table contact; FixedUpdate then re-aims
	/// the ball at target with the remaining time instead of marking bounced.
	/// </summary>
	[HideInInspector]
	public bool isServe;
	public bool serving;
	public bool ballStage;
	/// <summary>
	/// Minimum magnitude of xb; Start sets it to 0.25 × (racket + 1) / 5, so racket 3 gives 0.2.
	/// </summary>
	public float accuracy;
	/// <summary>
	/// When true, the mouse position is recorded as a touch on every physics step.
	/// </summary>
	public bool mac;
	public GameObject cube;

	public bool superSpin;

	public Image smash, spin, super, smash1, spin1, super1;

	public GameObject par1, par2;
	public GameObject r1, r2;

	public GameObject T1, T2;


	/// <summary>
	/// Chooses the CPU racket from the level, then tournament and league raise the level and
	/// replace the racket with a random one from indices 0 to 9. The level 3 check runs before the
	/// level 2 check, so 2 becomes 3 and not 4.
	/// </summary>
	void Awake()
	{
		if (loadingmanager.instance != null)
		{
			loadingmanager.instance.Deactive();
		}
		if (GameManager.instance.level == 0)
		{
			GameManager.instance.cpu = GameManager.instance.rackets[10];
		}
		else if (GameManager.instance.level == 1)
		{
			GameManager.instance.cpu = GameManager.instance.rackets[12];
		}
		else if (GameManager.instance.level == 2)
		{
			GameManager.instance.cpu = GameManager.instance.rackets[4];
		}
		else if (GameManager.instance.level == 3)
		{
			GameManager.instance.cpu = GameManager.instance.rackets[3];
		}
		else if (GameManager.instance.level == 4)
		{
			GameManager.instance.cpu = GameManager.instance.rackets[16];
		}
		if (GameManager.instance.tournament || GameManager.instance.league)
		{
			if (GameManager.instance.level == 3)
			{
				GameManager.instance.level = 4;
			}
			if (GameManager.instance.level == 2)
			{
				GameManager.instance.level = 3;
			}
			GameManager.instance.cpu = GameManager.instance.rackets[UnityEngine.Random.Range(0, 10)];
		}
		// Stops sound effects left playing by the previous scene.
		if (AudioManager.instance != null)
		{
			AudioManager.instance.SFX.Stop();
		}

		// The IgnoreLayerCollision calls turn off physics contacts between the default layer and
		// each of the listed layers for the rest of the session.
		instance = this;
		Physics.IgnoreLayerCollision(0, 8);
		Physics.IgnoreLayerCollision(0, 9);
		Physics.IgnoreLayerCollision(0, 10);
		Physics.IgnoreLayerCollision(0, 11);
		Physics.IgnoreLayerCollision(0, 12);
		Physics.IgnoreLayerCollision(0, 13);
		Physics.IgnoreLayerCollision(0, 14);
		Physics.IgnoreLayerCollision(0, 25);
		// Reset because a paused previous scene may have left time scaled.
		Time.timeScale = 1;
	}

	/// <summary>
	/// True from the start sound until the intro banner ends.
	/// </summary>
	public bool audience;

	/// <summary>
	/// After 0.3 s plays the start sound, after another 0.3 s shows statusImg[0] (on both halves in
	/// split screen), and after 5 more seconds stops the sound.
	/// </summary>
	IEnumerator PlayInStartCo()
	{
		yield return new WaitForSeconds(0.3f);
		AudioManager.instance.PlayStart();
		audience = true;

		yield return new WaitForSeconds(0.3f);
		if (GameManager.instance.splitscreen)
		{
			img1.gameObject.SetActive(true);
			img1.sprite = statusImg[0];
			img1.GetComponent<TweenSequence>().BeginSequence();
			img2.gameObject.SetActive(true);
			img2.sprite = statusImg[0];
			img2.GetComponent<TweenSequence>().BeginSequence();
			yield return new WaitForSeconds(5);
			audience = false;
			AudioManager.instance.SOUND.Stop();
		}
		else
		{
			infoImg.sprite = statusImg[0];
			infoImg.gameObject.SetActive(true);
			infoImg.GetComponent<TweenSequence>().BeginSequence();
			yield return new WaitForSeconds(5);
			audience = false;
			AudioManager.instance.SOUND.Stop();
		}

	}

	/// <summary>
	/// The 0.2 s delay lets the new ball exist before CpuTurn picks target and timeTravel;
	/// ThrowVoid reads both, so the two calls must stay in this order.
	/// </summary>
	IEnumerator ThrowCo()
	{
		yield return new WaitForSeconds(0.2f);
		CpuTurn();
		ThrowVoid();
	}
	/// <summary>
	/// Training only: spawns a ball at the thrower's hand and destroys it after 4 s, whether or not
	/// the player returns it.
	/// </summary>
	public void Throw()
	{
		ball = Instantiate(GameManager.instance.ball, herHandThrow.position, Quaternion.identity);
		Destroy(ball, 4f);
		StartCoroutine(ThrowCo());
	}

	/// <summary>
	/// The host (whoIAm 1) sets a ready flag locally, while the client sends its readiness through
	/// its player command.
	/// </summary>
	public void AcceptMultiplayer()
	{
		if (GameManager.instance.whoIAm == 1)
		{
			Datas.instance.Networkmatchreadyserver = true;
		}
		else
		{
			myPlayer.CallCmdClientReady();
		}
	}

	/// <summary>
	/// After 0.2 s, sorts every "racket" object by network authority. The host takes the racket it
	/// owns as racket and the other as cpu; the client does the reverse, so its own racket sits on
	/// the far side. The first racket found for each role is cloned into r1 or r2, and FixedUpdate
	/// keeps those copies hidden.
	/// </summary>
	IEnumerator FindMyRacketCo()
	{
		yield return new WaitForSeconds(0.2f);
		GameObject[] rackets = GameObject.FindGameObjectsWithTag("racket");
		foreach (GameObject x in rackets)
		{
			if (x.GetComponent<NetworkIdentity>().hasAuthority)
			{
				if (GameManager.instance.whoIAm == 1 && x.tag != "r1" && x.tag != "r2")
				{
					racket = x;
					if (r1 == null)
					{
						r1 = Instantiate(racket, racket.transform.position, racket.transform.rotation);
						r1.tag = "r1";
					}
				}
				else
				{
					cpu = x;
					if (r2 == null)
					{
						r2 = Instantiate(x, x.transform.position, x.transform.rotation);
						r2.tag = "r2";
					}
				}
			}
			else
			{
				if (GameManager.instance.whoIAm == 1 && x.tag != "r1" && x.tag != "r2")
				{
					cpu = x;
					if (r2 == null)
					{
						r2 = Instantiate(x, x.transform.position, x.transform.rotation);
						r2.tag = "r2";
					}
				}
				else
				{
					racket = x;
					if (r1 == null)
					{
						r1 = Instantiate(racket, racket.transform.position, racket.transform.rotation);
						r1.tag = "r1";
					}
				}
			}
		}
	}

	/// <summary>
	/// The local CommandControllerCenter found in Start; online shots and serves are sent through
	/// it.
	/// </summary>
	public CommandControllerCenter myPlayer;

	public void FindMyRacket()
	{
		StartCoroutine(FindMyRacketCo());
	}

	/// <summary>
	/// Moves the racket copies 100 units away, shows Canvas child 18 for a second, and pays twice
	/// the stake. Setting mark keeps PointDoneCo from paying again before QuitAMatch runs 3 s
	/// later.
	/// </summary>
	IEnumerator WinOnlineCo()
	{
		if (r1 != null)
		{
			r1.gameObject.transform.position = new Vector3(r1.transform.position.x - 100, r1.transform.position.y - 100, r1.transform.position.z - 100);
		}
		if (r2 != null)
		{
			r2.gameObject.transform.position = new Vector3(r2.transform.position.x - 100, r2.transform.position.y - 100, r2.transform.position.z - 100);
		}
		GameObject.Find("Canvas").transform.GetChild(18).gameObject.SetActive(true);
		GameManager.instance.coins += 2 * GameManager.instance.amount(GameManager.instance.kindOnline);
		GameManager.instance.mark = true;
		infoImg.sprite = statusImg[2];
		yield return new WaitForSeconds(1f);
		GameObject.Find("Canvas").transform.GetChild(18).gameObject.SetActive(false);
		par2.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		QuitAMatch();
	}

	public void WinOnline()
	{
		StartCoroutine(WinOnlineCo());
	}
	/// <summary>
	/// Scores the point that just ended. When cpuTurn is true the far side had to return: if the
	/// ball had bounced, player one scores, otherwise the far side does. With cpuTurn false the
	/// roles are swapped. Then it either ends the match or schedules the next point.
	/// </summary>
	public IEnumerator PointDoneCo()
	{
		yield return new WaitForSeconds(0);

		if (GameManager.instance.online)
		{
			if (cpuTurn)
			{
				if (bounced)
				{
					p1Score += 1;
					p1Scoretxt.text = p1Score.ToString();
					p1.text = p1Score.ToString();
					// Online each device plays the win sound only for its own side's point.
					if (GameManager.instance.whoIAm == 1)
					{
						AudioManager.instance.PlayWin();
					}
					else
					{
						AudioManager.instance.PlayWave();
					}
				}
				else
				{
					cpuScore += 1;
					cpuScoreTxt.text = cpuScore.ToString();
					p2.text = cpuScore.ToString();
					if (GameManager.instance.whoIAm == 2)
					{
						AudioManager.instance.PlayWin();
					}
					else
					{
						AudioManager.instance.PlayWave();
					}
				}
			}
			else
			{
				if (bounced)
				{
					cpuScore += 1;
					cpuScoreTxt.text = cpuScore.ToString();
					p2.text = cpuScore.ToString();
					if (GameManager.instance.whoIAm == 2)
					{
						AudioManager.instance.PlayWin();
					}
					else
					{
						AudioManager.instance.PlayWave();
					}
				}
				else
				{
					p1Score += 1;
					p1Scoretxt.text = p1Score.ToString();
					p1.text = p1Score.ToString();
					if (GameManager.instance.whoIAm == 1)
					{
						AudioManager.instance.PlayWin();
					}
					else
					{
						AudioManager.instance.PlayWave();
					}
				}
			}
			// The total reaches 1 only after the first point, so the stake for kindOnline is taken
			// exactly once per match.
			if (p1Score + cpuScore == 1)
			{
				GameManager.instance.coins = GameManager.instance.coins - GameManager.instance.amount(GameManager.instance.kindOnline);
			}
			if (AnyoneWin())
			{
				// P1Win describes the near side, so the host (whoIAm 1) wins with it and the
				// client wins without it.
				if ((P1Win() && GameManager.instance.whoIAm == 1) || (!P1Win() && GameManager.instance.whoIAm == 2))
				{
					yield return new WaitForSeconds(2f);
					infoTxt.text = "You Win";
					AudioManager.instance.STOP();
					AudioManager.instance.PlayWinMatch();
					if (GameManager.instance.splitscreen)
					{
						img1.sprite = statusImg[2];
						img1.GetComponent<TweenSequence>().BeginSequence();
						img2.sprite = statusImg[3];
						img2.GetComponent<TweenSequence>().BeginSequence();
					}
					else
					{
						infoImg.sprite = statusImg[2];
						infoImg.GetComponent<TweenSequence>().BeginSequence();
					}
					// mark blocks a second payout when WinOnlineCo already paid for this match.
					if (!GameManager.instance.mark)
					{
						GameManager.instance.coins += 2 * GameManager.instance.amount(GameManager.instance.kindOnline);
						GameManager.instance.mark = true;
						PlayerPrefs.SetInt("cup" + GameManager.instance.kindOnline, PlayerPrefs.GetInt("cup" + GameManager.instance.kindOnline) + 1);
						AudioManager.instance.PlayWinMatch();
					}
					yield return new WaitForSeconds(2f);
					QuitAMatch();
				}
				else
				{
					yield return new WaitForSeconds(2f);

					if (GameManager.instance.splitscreen)
					{
						img1.sprite = statusImg[3];
						img1.GetComponent<TweenSequence>().BeginSequence();
						img2.sprite = statusImg[2];
						img2.GetComponent<TweenSequence>().BeginSequence();
					}
					else
					{
						infoImg.sprite = statusImg[3];
						infoImg.GetComponent<TweenSequence>().BeginSequence();
					}
					yield return new WaitForSeconds(2f);
					infoTxt.gameObject.SetActive(false);
					yield return new WaitForSeconds(2f);
					QuitAMatch();
				}
				yield break;
			}
			// Two serves per server: at the second serve the banner shows, the count resets and
			// p1Serve flips.
			if (nrServe == 2)
			{
				infoTxt.text = "Change Serve";
				if (GameManager.instance.splitscreen)
				{
					img1.sprite = statusImg[1];
					img1.GetComponent<TweenSequence>().BeginSequence();
					img2.sprite = statusImg[1];
					img2.GetComponent<TweenSequence>().BeginSequence();
				}
				else
				{
					infoImg.sprite = statusImg[1];
					infoImg.GetComponent<TweenSequence>().BeginSequence();
				}
				nrServe = 0;
				yield return new WaitForSeconds(2f);
				infoTxt.gameObject.SetActive(false);
				p1Serve = !p1Serve;
			}
			yield return new WaitForSeconds(1);
			// newPoint makes FixedUpdate rebuild the ball; didPrepareNewPoint false holds the
			// state machine until that happens.
			newPoint = true;
			didPrepareNewPoint = false;
		}
		else
		{
			if (cpuTurn)
			{
				if (bounced)
				{
					p1Score += 1;
					p1Scoretxt.text = p1Score.ToString();
					p1.text = p1Score.ToString();
					AudioManager.instance.PlayWin();
				}
				else
				{
					cpuScore++;
					cpuScoreTxt.text = cpuScore.ToString();
					p2.text = cpuScore.ToString();
					// cpuCelebrate ends at once, so only the sound marks the CPU's point.
					StartCoroutine(cpuCelebrate());
					AudioManager.instance.PlayWave();
				}
			}
			else
			{
				if (bounced)
				{
					cpuScore++;
					cpuScoreTxt.text = cpuScore.ToString();
					p2.text = cpuScore.ToString();
					AudioManager.instance.PlayWave();
				}
				else
				{
					p1Score += 1;
					p1Scoretxt.text = p1Score.ToString();
					p1.text = p1Score.ToString();
					AudioManager.instance.PlayWin();
				}
			}

			if (AnyoneWin() && P1Win())
			{
				yield return new WaitForSeconds(2f);
				infoTxt.text = "You Win";
				AudioManager.instance.STOP();
				AudioManager.instance.PlayWinMatch();
				AudioManager.instance.Firework();
				if (GameManager.instance.splitscreen)
				{
					img1.sprite = statusImg[2];
					img1.GetComponent<TweenSequence>().BeginSequence();
					img2.sprite = statusImg[3];
					img2.GetComponent<TweenSequence>().BeginSequence();
				}
				else
				{
					infoImg.sprite = statusImg[2];
					infoImg.GetComponent<TweenSequence>().BeginSequence();
				}
				// leagueRound is still 7 here because UpdateLeague, called from UpdateBonus below,
				// increments it afterwards.
				if (GameManager.instance.league && GameManager.instance.leagueRound == 7)
				{
					infoTxt2.text = "Tournament Complete!";
				}
				UpdateBonus();
				yield return new WaitForSeconds(2f);
				infoTxt.gameObject.SetActive(false);
				// UpScoreCo needs about 1.2 s plus 1.5 s, so the 6 s wait lets the bar finish
				// before the panel is hidden.
				StartCoroutine(UpScoreCo());
				yield return new WaitForSeconds(6f);
				levelingUpPanel.gameObject.SetActive(false);
				QuitAMatch();
			}
			else if (AnyoneWin() && !P1Win())
			{
				yield return new WaitForSeconds(2f);
				if (GameManager.instance.splitscreen)
				{
					img1.sprite = statusImg[3];
					img1.GetComponent<TweenSequence>().BeginSequence();
					img2.sprite = statusImg[2];
					img2.GetComponent<TweenSequence>().BeginSequence();
				}
				else
				{
					infoImg.sprite = statusImg[3];
					infoImg.GetComponent<TweenSequence>().BeginSequence();
				}
				if (GameManager.instance.league && GameManager.instance.leagueRound == 7)
				{
					infoTxt2.text = "Tournament Complete!";
				}
				UpdateBonus();
				// After a loss the lose sound plays only once the first match of the current mode
				// has been played and, in league, before round 8.
				if (PlayerPrefs.GetInt("1stacarde") != 0 || GameManager.instance.league || GameManager.instance.tournament)
				{
					if (!GameManager.instance.league || GameManager.instance.leagueRound < 8)
					{
						if (!GameManager.instance.league || PlayerPrefs.GetInt("1stleague") != 0)
						{
							if (!GameManager.instance.tournament || PlayerPrefs.GetInt("1sttournament") != 0)
							{
								AudioManager.instance.LoseGame();
							}
						}
					}
				}
				yield return new WaitForSeconds(2f);
				infoTxt.gameObject.SetActive(false);
				// A loss still runs the score bar when it is the first arcade, league or
				// tournament match or the league has ended, since UpScoreCo pays its 200 bonus in
				// those cases.
				if (PlayerPrefs.GetInt("1stacarde") == 0 && !GameManager.instance.league && !GameManager.instance.tournament || ((GameManager.instance.league && GameManager.instance.leagueRound >= 8
				) || (GameManager.instance.league && PlayerPrefs.GetInt("1stleague") == 0) || (GameManager.instance.tournament && PlayerPrefs.GetInt("1sttournament") == 0)))
				{
					StartCoroutine(UpScoreCo());
					yield return new WaitForSeconds(6f);
					levelingUpPanel.gameObject.SetActive(false);
				}
				QuitAMatch();
			}
			else
			{
				if (nrServe == 2)
				{
					infoTxt.text = "Change Serve";
					if (GameManager.instance.splitscreen)
					{
						img1.sprite = statusImg[1];
						img1.GetComponent<TweenSequence>().BeginSequence();
						img2.sprite = statusImg[1];
						img2.GetComponent<TweenSequence>().BeginSequence();
					}
					else
					{
						infoImg.sprite = statusImg[1];
						infoImg.GetComponent<TweenSequence>().BeginSequence();
					}
					nrServe = 0;
					yield return new WaitForSeconds(2f);
					infoTxt.gameObject.SetActive(false);
					p1Serve = !p1Serve;
				}
				// p2Move lets FixedUpdate glide the CPU toward a fresh random x within ±0.4 at its
				// home y and z while the next ball is prepared.
				p2Move = true;
				camera.GetComponent<SmoothCamera>().lookAt = camera.GetComponent<SmoothCamera>().origin;
				camera2.GetComponent<SmoothCamera>().lookAt = camera2.GetComponent<SmoothCamera>().origin;

				cpuDestination = new Vector3(Random.Range(-0.4f, 0.4f), 0.92149997f, 1.37f);
				cpuDestination2 = cpuDestination;
				yield return new WaitForSeconds(1f);
				newPoint = true;
				didPrepareNewPoint = false;
			}
		}

	}

	// Use this for initialization
	void Start()
	{
		loadingmanager.instance.Deactive();
		// Example: racket 7 gives 0.25 × 8 / 5 = 0.4, which widens every hit window.
		accuracy = 0.25f * (PlayerPrefs.GetInt("racket") + 1) / 5;
		if (PlayerPrefs.GetInt("graphic") == 1)
		{
			g1.gameObject.SetActive(false);
			g2.gameObject.SetActive(false);
			g3.gameObject.SetActive(false);
			g4.gameObject.SetActive(false);

		}
		// Online setup: find the local player, switch the client to camera2, and ask the server to
		// spawn this player's racket for side 1 or 2. The early return skips all the offline setup
		// below.
		if (GameManager.instance.online)
		{
			GameManager.instance.mark = false;
			GameObject[] players = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject player in players)
			{
				if (player.GetComponent<CommandControllerCenter>().isLocalPlayer)
				{
					myPlayer = player.GetComponent<CommandControllerCenter>();
				}
			}
			if (GameManager.instance.whoIAm == 2)
			{
				T2.gameObject.SetActive(true);
				camera.gameObject.SetActive(false);
				camera2.gameObject.GetComponent<InvertCamera>().enabled = false;
				camera2.gameObject.SetActive(true);
				camera = camera2;
				myPlayer.CallCmdSpawnRacketWithAuthority(PlayerPrefs.GetInt("racket"), 2);

			}
			else
			{
				T1.gameObject.SetActive(true);
				myPlayer.CallCmdSpawnRacketWithAuthority(PlayerPrefs.GetInt("racket"), 1);
			}
			GameObject.Find("Canvas").transform.GetChild(5).gameObject.SetActive(true);
			points = new List<Touch>();
			points2 = new List<Touch>();
			p1Serve = true;
			return;
		}
		// Training spawns only the player's racket and sets newPoint at once; FixedUpdate's
		// training branch then throws a ball every 2 s.
		if (GameManager.instance.training)
		{

			tMin = 0.5f;
			tMax = 0.65f;
			GameObject.Find("Canvas").transform.GetChild(0).gameObject.SetActive(true);
			p1CountryFlag.gameObject.SetActive(false);
			p2CountryFlag.gameObject.SetActive(false);
			p1Scoretxt.gameObject.SetActive(false);
			cpuScoreTxt.gameObject.SetActive(false);
			racket = Instantiate(GameManager.instance.rackets[PlayerPrefs.GetInt("racket")], new Vector3(0f, 0.92149997f, -1.67f), Quaternion.Euler(new Vector3(0f, -180f, 0f)));
			racket.gameObject.name = "myRacket";
			newPoint = true;
			Destroy(sampleBall);
			points = new List<Touch>();
			durationTraining = 2f;

		}
		else
		{
			// Split screen puts camera in the bottom half of the viewport and camera2 in the top
			// half, matching FixedUpdate's rule that touches at or above half the screen height go
			// to points2.
			if (GameManager.instance.splitscreen)
			{
				p1CountryFlag.transform.parent.gameObject.SetActive(false);
				p2CountryFlag.transform.parent.gameObject.SetActive(false);
				p1Scoretxt.gameObject.SetActive(false);
				cpuScoreTxt.gameObject.SetActive(false);
				GameObject.Find("Canvas").transform.GetChild(1).gameObject.SetActive(true);
				Screen.orientation = ScreenOrientation.PortraitUpsideDown;
				camera2.gameObject.SetActive(true);
				camera.GetComponent<Camera>().rect = new Rect(0, 0, 1, 0.5f);
				camera2.GetComponent<Camera>().rect = new Rect(0, 0.5f, 1, 0.5f);
			}
			StartCoroutine(PlayInStartCo());
			p1CountryFlag.sprite = Resources.Load(GameManager.instance.p1Country.ToString(), typeof(Sprite)) as Sprite;
			p2CountryFlag.sprite = Resources.Load(GameManager.instance.p2Country.ToString(), typeof(Sprite)) as Sprite;

			collided = false;
			p1Serve = true;
			p2Move = false;
			nrServe = 0;
			Time.timeScale = 1f;
			newPoint = false;
			didPrepareNewPoint = false;
			racket = Instantiate(GameManager.instance.rackets[PlayerPrefs.GetInt("racket")], new Vector3(0f, 0.92149997f, -1.67f), Quaternion.Euler(new Vector3(0f, -180f, 0f)));
			racket.gameObject.name = "myRacket";
			if (GameManager.instance.splitscreen == false)
			{
				// Both rackets start on the centre line, at z -1.67 near and 1.37 far.
				cpu = Instantiate(GameManager.instance.cpu, new Vector3(0f, 0.92149997f, 1.37f), Quaternion.Euler(new Vector3(0f, -180f, 0f)));
			}
			else
			{
				cpu = Instantiate(GameManager.instance.rackets[PlayerPrefs.GetInt("racket")], new Vector3(0f, 0.92149997f, 1.37f), Quaternion.Euler(new Vector3(0f, -180f, 0f)));
			}

			cpuDestination = cpu.transform.position;
			cpuDestination2 = cpuDestination;

			StartCoroutine(GameStartingCo());

			// Higher levels move the CPU faster and draw shorter return flights: level 4 uses
			// speed 5 with times 0.2 to 0.3 s, level 0 uses 2.5 with 0.5 to 0.75 s.
			if (GameManager.instance.level == 4)
			{
				cpuSpeed = 5f;
				tMin = 0.2f;
				tMax = 0.3f;
			}
			else if (GameManager.instance.level == 3)
			{
				cpuSpeed = 4f;
				tMin = 0.25f;
				tMax = 0.35f;
			}
			else if (GameManager.instance.level == 1)
			{
				cpuSpeed = 3.5f;
				tMin = 0.4f;
				tMax = 0.65f;
			}
			else if (GameManager.instance.level == 2)
			{
				cpuSpeed = 3.5f;
				tMin = 0.4f;
				tMax = 0.65f;
			}
			else
			{
				cpuSpeed = 2.5f;
				tMin = 0.5f;
				tMax = 0.75f;
			}
			tMinS = 0.75f - 0.05f;
			tMaxS = 1f;
			points = new List<Touch>();
			points2 = new List<Touch>();
			if (GameManager.instance.splitscreen)
			{
				pause.gameObject.SetActive(false);
				pause2.gameObject.SetActive(true);
			}
		}



	}

	/// <summary>
	/// Launches a training throw at target. The camera turns toward the target only when it lies
	/// outside the central area x ±0.4, z ≥ -1, and its look point never goes nearer than z -1.
	/// </summary>
	public void ThrowVoid()
	{
		if (!(target.x >= -0.4f && target.x <= 0.4f && target.z >= -1))
		{
			camera.GetComponent<SmoothCamera>().lookAt = target;
			if (camera.GetComponent<SmoothCamera>().lookAt.z <= -1f)
			{
				camera.GetComponent<SmoothCamera>().lookAt.z = -1f;
			}
		}

		Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
		bool spin = true;
		ball.GetComponent<MyRigidBody>().spin = spin;
		ball.GetComponent<MyRigidBody>().stop = false;
		ball.GetComponent<MyRigidBody>().v3Average = velocity;

		// Random.Range with int bounds excludes the upper one, so the sideways offset is 0 or 1
		// unit along the horizontal perpendicular of the throw.
		Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * Random.Range(0, 2);

		delta2.y = hY;

		if (ball.transform.position.x < target.x)
		{
			ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
			if (spin)
			{
				ball.GetComponent<MyRigidBody>().v3Average += delta2;
			}
		}
		else
		{
			ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
			if (spin)
			{
				ball.GetComponent<MyRigidBody>().v3Average -= delta2;
			}
		}
		// Half the throws get 1.5 more upward speed, and the ball's g rises by 1.5 / timeTravel ×
		// 2. Over time t, extra speed v with extra gravity 2v/t adds vt − (2v/t)t²/2 = 0 height,
		// so the ball still lands at the same moment.
		if (Random.Range(0f, 1f) > 0.5)
		{
			ball.GetComponent<MyRigidBody>().g = g + 1.5f / timeTravel * 2f;
			ball.GetComponent<MyRigidBody>().v3Average.y += 1.5f;
		}
		p2Move = false;
		bounced = false;
		AudioManager.instance.PlayHit2();
	}

	public bool Split()
	{
		return GameManager.instance.splitscreen;
	}

	/// <summary>
	/// Tints the preview ball from the saved colour indexes, shows "Start Game" for 1 s, and after
	/// another second destroys the preview and requests the first point.
	/// </summary>
	IEnumerator GameStartingCo()
	{
		sampleBall.GetComponent<TweenTransforms>().Begin();
		Color color;

		ColorUtility.TryParseHtmlString(GameManager.instance.StringColors[PlayerPrefs.GetInt("ball")], out color);
		sampleBall.GetComponent<MeshRenderer>().materials[0].color = color;
		ColorUtility.TryParseHtmlString(GameManager.instance.StringColors2[PlayerPrefs.GetInt("trail")], out color);
		sampleBall.GetComponent<TrailRenderer>().materials[0].color = color;
		infoTxt.text = "Start Game";
		yield return new WaitForSeconds(1f);
		infoTxt.gameObject.SetActive(false);
		yield return new WaitForSeconds(1f);
		Destroy(sampleBall);
		newPoint = true;
		didPrepareNewPoint = false;
	}

	public void Starting()
	{
		StartCoroutine(GameStartingCo());
		StartCoroutine(PlayInStartCo());
	}
	/// <summary>
	/// Waits one frame, restores landscape orientation and loads scene 1.
	/// </summary>
	IEnumerator QuitSplitScreenCo()
	{
		yield return new WaitForSeconds(0);
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Application.LoadLevel(1);
	}

	/// <summary>
	/// Leaves from a menu action. Online it first stops the client or the host depending on whoIAm.
	/// Tournament goes to scene 3 after an ad, split screen returns through QuitSplitScreenCo
	/// without an ad, and other modes show an ad and load scene 1.
	/// </summary>
	public void QuitWhenVote()
	{
		admobcontroller.instance.RequestInterstitial();
		if (GameManager.instance.online)
		{
			MultiplayerManager.instance.selfQuit = true;
			if (GameManager.instance.whoIAm == 2)
			{
				if (MultiplayerManager.instance != null)
				{
					MultiplayerManager.instance.GetComponent<CustomNetworkManager>().StopClient();
				}
			}
			else
			{
				if (MultiplayerManager.instance != null)
				{
					MultiplayerManager.instance.GetComponent<CustomNetworkManager>().StopHost();
				}
			}

		}
		if (GameManager.instance.tournament)
		{
			unityads.instance.Show();
			Application.LoadLevel(3);
		}
		else
		{
			if (GameManager.instance.splitscreen)
			{
				GameManager.instance.fade = false;
				StartCoroutine(QuitSplitScreenCo());
			}
			else
			{
				unityads.instance.Show();
				Application.LoadLevel(1);
			}
		}
	}
	/// <summary>
	/// Ends a finished match the same way as QuitWhenVote, but shows votePanel instead of loading a
	/// scene while the "voted" preference is 0; split screen never shows the panel.
	/// </summary>
	public void QuitAMatch()
	{
		if (GameManager.instance.online)
		{
			MultiplayerManager.instance.selfQuit = true;
			if (GameManager.instance.whoIAm == 2)
			{
				if (MultiplayerManager.instance != null)
				{
					MultiplayerManager.instance.GetComponent<CustomNetworkManager>().StopClient();
				}
			}
			else
			{
				if (MultiplayerManager.instance != null)
				{
					MultiplayerManager.instance.GetComponent<CustomNetworkManager>().StopHost();
				}
			}
		}
		if (GameManager.instance.tournament)
		{
			if (PlayerPrefs.GetInt("voted") == 0)
			{
				votePanel.gameObject.SetActive(true);
			}
			else
			{
				Application.LoadLevel(3);
			}
		}
		else
		{
			if (GameManager.instance.splitscreen)
			{
				GameManager.instance.fade = false;
				StartCoroutine(QuitSplitScreenCo());
			}
			else if (PlayerPrefs.GetInt("voted") == 0)
			{
				votePanel.gameObject.SetActive(true);
			}
			else
			{
				Application.LoadLevel(1);
			}
		}

	}

	/// <summary>
	/// Checks whether the player's finger was near the ball. With 11 or fewer samples it returns
	/// true. Otherwise up to the last 51 samples are raycast onto layer 8, and the first hit point
	/// within reach passes. In x, reach is the ball within 0.25 + |x| of the hit point: x = 0.3
	/// gives ±0.55. In z, the ball must be no more than 0.1 nearer than the hit point.
	/// </summary>
	public bool TouchNearBall(float x)
	{
		int last = points.Count - 1;
		if (last <= 10) return true;
		for (int i = Mathf.Max(0, last - 50); i <= last; i++)
		{
			Ray r = camera.ScreenPointToRay(points[i].position);
			RaycastHit hit;
			Physics.Raycast(r, out hit, 100.0f, 1 << 8);
			Vector3 mouse = hit.point;
			if (ball.transform.position.y > 0)
			{
				if (ball.transform.position.x >= mouse.x - 0.25f + (x >= 0 ? -x : 0) + (x <= 0 ? x : 0))
				{
					if (ball.transform.position.x <= mouse.x + 0.25f + (x >= 0 ? x : 0) + (x <= 0 ? -x : 0))
					{
						if (ball.transform.position.z >= mouse.z - 0.1f)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}
	/// <summary>
	/// Mirror of TouchNearBall for player two. The z test is reversed because that side faces the other way.
	/// </summary>
	public bool TouchNearBall2(float x)
	{
		int last = points2.Count - 1;
		if (last <= 10) return true;
		for (int i = Mathf.Max(0, last - 50); i <= last; i++)
		{
			Ray r = camera2.ScreenPointToRay(points2[i].position);
			RaycastHit hit;
			Physics.Raycast(r, out hit, 100.0f, 1 << 8);
			Vector3 mouse = hit.point;
			if (ball.transform.position.y > 0)
			{
				if (ball.transform.position.x >= mouse.x - 0.25f + (x >= 0 ? -x : 0) + (x <= 0 ? x : 0))
				{
					if (ball.transform.position.x <= mouse.x + 0.25f + (x >= 0 ? x : 0) + (x <= 0 ? -x : 0))
					{
						if (ball.transform.position.z <= mouse.z + 0.1f)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Physics-step driver. Online runs its own block and returns, training runs its own block and
	/// returns, and single play and split screen share the code after them.
	/// </summary>
	void FixedUpdate()
	{
		if (GameManager.instance.online)
		{
			// The hidden copies follow their originals at an offset of (100,100,100); if an
			// original is destroyed, its copy is shown instead.
			if (r1 != null && racket != null)
			{
				r1.transform.position = racket.transform.position + new Vector3(100, 100, 100);
				r1.transform.rotation = racket.transform.rotation;
				r1.gameObject.SetActive(false);
			}
			if (r2 != null && cpu != null)
			{
				r2.transform.position = cpu.transform.position + new Vector3(100, 100, 100);
				r2.transform.rotation = cpu.transform.rotation;
				r2.gameObject.SetActive(false);
			}
			if (racket == null && r1 != null)
			{
				r1.gameObject.SetActive(true);
			}
			if (cpu == null && r2 != null)
			{
				r2.gameObject.SetActive(true);
			}

			// Starts a point: a fresh ball at (0, 0.86, -0.2) in the saved colours, touch
			// histories cleared, and every per-point flag reset.
			if (newPoint)
			{
				camera.GetComponent<SmoothCamera>().lookAt = camera.GetComponent<SmoothCamera>().origin;
				if (ball != null)
				{
					Destroy(ball.gameObject);
				}
				ball = Instantiate(GameManager.instance.ball, new Vector3(0, 0.86f, -0.2f), Quaternion.identity);
				Color color;
				ColorUtility.TryParseHtmlString(GameManager.instance.StringColors[PlayerPrefs.GetInt("ball")], out color);
				ball.GetComponent<MeshRenderer>().materials[0].color = color;
				ColorUtility.TryParseHtmlString(GameManager.instance.StringColors2[PlayerPrefs.GetInt("trail")], out color);
				ball.GetComponent<TrailRenderer>().materials[0].color = color;

				firstStage = true;
				isIdle = true;
				tableCollide = false;
				didPrepareNewPoint = true;
				newPoint = false;
				collided = false;
				p2Move = false;
				didBehide = false;
				points.Clear();
				isServe = false;
				points2.Clear();
				didCpuRelax = false;
				serving = false;
				bounced = false;
			}
			if (!mac)
			{
				// Each device records its own input, into points on the host and into points2 on
				// the client; at 500 samples the oldest is dropped first.
				foreach (Touch t in Input.touches)
				{
					if (GameManager.instance.whoIAm == 1)
					{
						if (points.Count >= 500) points.RemoveAt(0);
						points.Add(t);
					}
					else
					{
						if (points2.Count >= 500) points2.RemoveAt(0);
						points2.Add(t);
					}
				}
			}
			else
			{
				Touch t = new Touch();
				t.position = Input.mousePosition;
				if (GameManager.instance.whoIAm == 1)
				{
					if (points.Count >= 500) points.RemoveAt(0);
					points.Add(t);
				}
				else
				{
					if (points2.Count >= 500) points2.RemoveAt(0);
					points2.Add(t);
				}
			}

			if (points.Count > 0)
			{
				if (newPoint || didPrepareNewPoint)
				{
					RaycastHit hit;

					//Move racket each frame
					Ray r = camera.ScreenPointToRay(points[points.Count - 1].position);

					if (Physics.Raycast(r, out hit, 100.0f, 1 << 8))
					{
						racket.gameObject.transform.position = hit.point;
					}
					float roll = racket.transform.position.x;
					roll = (roll / 4f) * 180;
					racket.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));

					if (!GameManager.instance.splitscreen)
					{
						roll = cpu.transform.position.x;
						roll = (roll / 4f) * 100;
						cpu.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));
					}
				}

			}
			if (points2.Count > 0)
			{
				if (newPoint || didPrepareNewPoint)
				{
					RaycastHit hit;

					//Move racket each frame
					Ray r = camera2.ScreenPointToRay(points2[points2.Count - 1].position);

					if (Physics.Raycast(r, out hit, 100.0f, 1 << 8))
					{
						cpu.gameObject.transform.position = hit.point;
					}
					float roll = cpu.transform.position.x;
					roll = (roll / 4f) * 180;
					cpu.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));
				}
			}
			// Nothing below runs until the new ball exists, and nothing runs while collided is
			// set.
			if (!didPrepareNewPoint)
			{
				return;
			}
			if (collided)
			{
				return;
			}
			// On table contact any "target" markers are destroyed. The serve's first contact
			// re-aims at target with the time left (timeTravel − timeTravelAtServeFirstStage). Any
			// later contact sets bounced and turns a falling ball upward.
			if (isGonnaBounce())
			{
				GameObject[] t = GameObject.FindGameObjectsWithTag("target");
				foreach (GameObject x in t)
				{
					Destroy(x.gameObject);
				}
				if (isServe)
				{
					ball.GetComponent<MyRigidBody>().v3Average = BallisticVelocityBasedOnTime(target, timeTravel - timeTravelAtServeFirstStage);
					isServe = false;
					if (ball.transform.position.z < 0)
					{
						AudioManager.instance.PlayCollide1();
					}
					else
					{
						AudioManager.instance.PlayCollide2();
					}
				}
				else
				{
					bounced = true;
					if (ball.GetComponent<MyRigidBody>().v3Average.y < 0)
					{
						ball.GetComponent<MyRigidBody>().v3Average.y *= -1;
					}
					if (ball.transform.position.z < 0)
					{
						AudioManager.instance.PlayCollide1();
					}
					else
					{
						AudioManager.instance.PlayCollide2();
					}
				}
			}

			// Serve stage online: only the serving device runs the swing; the other device just
			// pins the ball to the server's racket, so both screens show it held.
			if (firstStage)
			{
				if (p1Serve)
				{
					if (GameManager.instance.whoIAm == 1)
					{
						if (racket.transform.position.z <= -1.41f)
						{
							didBehide = true;
						}
						ball.transform.position = new Vector3(racket.transform.position.x, racket.transform.position.y, -1.37f);
						if (didBehide)
						{
							if (racket.transform.position.z > -1.41f)
							{
								Serve();
								ball.GetComponent<MyRigidBody>().g = g;
								Vector3 velocity2 = BallisticVelocityBasedOnTime(target2, timeTravelAtServeFirstStage);
								// The host sends both serve legs and the start position, so the
								// other device can replay the same flight.
								myPlayer.CallRpcSentAtServe(target2, timeTravelAtServeFirstStage, timeTravel, target, ball.transform.position);
								ball.GetComponent<MyRigidBody>().stop = false;
								ball.GetComponent<MyRigidBody>().v3Average = velocity2;
								ball.GetComponent<MyRigidBody>().spin = false;
								serving = true;
								nrServe++;
								isServe = true;
								cpuTurn = true;
								firstStage = false;
								secondStage = true;
								bounced = false;
								AudioManager.instance.PlayHit1();
							}
						}

					}
					else
					{
						ball.transform.position = new Vector3(racket.transform.position.x, racket.transform.position.y, -1.37f);
					}
				}
				else
				{
					if (GameManager.instance.whoIAm == 2)
					{
						if (cpu.transform.position.z >= 1.41f)
						{
							didBehide = true;
						}
						ball.transform.position = new Vector3(cpu.transform.position.x, cpu.transform.position.y, 1.37f);
						if (didBehide)
						{
							if (cpu.transform.position.z < 1.41f)
							{
								Serve2();
								ball.GetComponent<MyRigidBody>().g = g;
								Vector3 velocity2 = BallisticVelocityBasedOnTime(target2, timeTravelAtServeFirstStage);
								myPlayer.CallCmdSentAtServe(target2, timeTravelAtServeFirstStage, timeTravel, target, ball.transform.position);
								ball.GetComponent<MyRigidBody>().stop = false;
								ball.GetComponent<MyRigidBody>().v3Average = velocity2;
								ball.GetComponent<MyRigidBody>().spin = false;
								nrServe++;
								serving = true;
								isServe = true;
								cpuTurn = false;
								firstStage = false;
								secondStage = true;
								bounced = false;
								AudioManager.instance.PlayHit1();
							}
						}
					}
					else
					{
						ball.transform.position = new Vector3(cpu.transform.position.x, cpu.transform.position.y, 1.37f);
					}
				}
			}

			// Rally stage online: the client detects far-side hits while cpuTurn is true, and the
			// host detects near-side hits while it is false.
			if (secondStage)
			{
				if (cpuTurn)
				{
					if (GameManager.instance.whoIAm == 2)
					{
						// Example: ball x 0.3 gives 0.1, which accuracy 0.2 raises to 0.2, so the
						// window spreads 0.45 left and 0.7 right of the racket, the right edge
						// carrying an extra 0.25.
						xb = ball.transform.position.x / 3;
						if (xb >= 0)
						{
							if (xb <= accuracy)
							{
								xb = accuracy;
							}
						}
						else
						{
							if (xb >= -accuracy)
							{
								xb = -accuracy;
							}
						}

						if (bounced)
						{
							if (ball.transform.position.y > 0.3f)
							{
								if (ball.transform.position.x >= cpu.transform.position.x - 0.25f + (xb >= 0 ? -xb : 0) + (xb <= 0 ? xb : 0))
								{
									if (ball.transform.position.x <= cpu.transform.position.x + 0.25f + 0.25f + (xb >= 0 ? xb : 0) + (xb <= 0 ? -xb : 0))
									{
										// The ball must lie between the racket's z and 2 units
										// beyond it, and TouchNearBall2 must confirm the finger
										// was near it.
										if (ball.transform.position.z <= cpu.transform.position.z + 2f)
										{
											if (ball.transform.position.z >= cpu.transform.position.z && TouchNearBall2(xb))
											{
												P2Turn();
												serving = false;
												camera2.GetComponent<SmoothCamera>().lookAt = camera2.GetComponent<SmoothCamera>().origin;

												Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
												ball.GetComponent<MyRigidBody>().g = g;
												bool spin = false;
												if (target.z >= -1)
												{
													if (curve2)
														spin = true;
												}
												else
												{
													spin = false;
												}
												ball.GetComponent<MyRigidBody>().spin = spin;
												ball.GetComponent<MyRigidBody>().stop = false;
												ball.GetComponent<MyRigidBody>().v3Average = velocity;

												// Spin strength is the curve's pixel span / 70 plus
												// racket / 3 (integer division, so racket 5 adds 1),
												// capped at 8.5. A 420 px span with racket 5 gives 6
												// + 1 = 7. With no curve, minx and maxx are both -1
												// and the span is 0.
												float distance = 0;
												int n = 70;
												{
													if (points2.Count > 1) distance = Mathf.Abs(maxx - minx) / n;
												}
												distance += PlayerPrefs.GetInt("racket") / 3;
												if (distance > 8.5f)
												{
													distance = 8.5f;
												}
												superSpin = false;
												// superSpin is set only when a curve was found, the
												// strength reached 8 and the target is not past z 1.
												if (distance < 8 && (minx != -1) && target.z <= 1)
												{


												}
												else if ((minx != -1) && target.z <= 1)
												{
													superSpin = true;
												}
												StartCoroutine(HideShotIndicatorsCo());
												
												Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * distance;
												delta2.y = hY;

												// z tells the other device which way the sideways
												// offset was applied: 1 when the swipe ended left of
												// its previous sample, 2 otherwise.
												int z = 2;
												if (arrowPoint.x < rootPoint.x)
												{
													z = 1;
													ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
													if (spin)
													{
														ball.GetComponent<MyRigidBody>().v3Average += delta2;
													}
												}
												else
												{
													ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
													if (spin)
													{
														ball.GetComponent<MyRigidBody>().v3Average -= delta2;
													}
												}
												// h collects the upward speed added to the shot and
												// is sent along, so the other device can add the
												// same lift.
												float h = 0f;
												// Fast shots of 0.45 s or less get 2.5 more upward
												// speed and g rises by 2.5 / timeTravel × 2, which
												// keeps the landing time. At 0.3 s that adds about
												// 16.7.
												if (timeTravel <= 0.45f)
												{
													ball.GetComponent<MyRigidBody>().g = g + 2.5f / timeTravel * 2;
													h += 2.5f;
													ball.GetComponent<MyRigidBody>().v3Average.y += 2.5f;
													if (spin == false)
													{
														AudioManager.instance.PlayHit1();
													}
													else
													{
														AudioManager.instance.PlayHit1Spin();
													}
												}
												else
												{
													AudioManager.instance.PlayHit1Normal();
												}
												if (spin)
												{
													h += distance;
													ball.GetComponent<MyRigidBody>().g = g + distance / timeTravel * 2;
													ball.GetComponent<MyRigidBody>().v3Average.y += distance;
												}
												// type is 1 when the target lies within 0.8 of
												// either end (|z| ≥ 0.8), otherwise 0.
												if (target.z >= 0.8f || target.z <= -0.8f)
												{
													ball.GetComponent<MyRigidBody>().type = 1;
												}
												else
												{
													ball.GetComponent<MyRigidBody>().type = 0;
												}
												cpuTurn = false;
												timeAtReturn = Time.time;
												bounced = false;
												myPlayer.CallCmdSentReturn(target, timeTravel, delta2, z, ball.transform.position, spin, h);
											}
										}
									}
								}
							}
						}
					}
				}
				else if (GameManager.instance.whoIAm == 1)
				{
					// Host side of the rally: the same window as the client's, but the ball must
					// be above 0.2, between the racket's z and 2 units in front of it, and not
					// past z -3.
					xb = ball.transform.position.x / 3;
					if (xb >= 0)
					{
						if (xb <= accuracy)
						{
							xb = accuracy;
						}
					}
					else
					{
						if (xb >= -accuracy)
						{
							xb = -accuracy;
						}
					}

					if (bounced)
					{
						if (ball.transform.position.y > 0.2f)
						{
							if (ball.transform.position.x >= racket.transform.position.x - 0.25f + (xb >= 0 ? -xb : 0) + (xb <= 0 ? xb : 0))
							{
								if (ball.transform.position.x <= racket.transform.position.x + 0.25f + (xb >= 0 ? xb : 0) + (xb <= 0 ? -xb : 0))
								{
									if (ball.transform.position.z >= racket.transform.position.z - 2f)
									{
										if (ball.transform.position.z <= racket.transform.position.z && ball.transform.position.z >= -3 && TouchNearBall(xb))
										{
											racketTurn();
											serving = false;
											ball.GetComponent<MyRigidBody>().g = g;
											camera.GetComponent<SmoothCamera>().lookAt = camera.GetComponent<SmoothCamera>().origin;
											Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
											bool spin = false;
											if (target.z <= 1)
											{
												if (curve1)
													spin = true;
											}
											else
											{
												spin = false;
											}
											ball.GetComponent<MyRigidBody>().spin = spin;
											ball.GetComponent<MyRigidBody>().stop = false;
											ball.GetComponent<MyRigidBody>().v3Average = velocity;

											float distance = 0;
											int n = 70;
											{
												if (points.Count > 1) distance = Mathf.Abs(maxx - minx) / n;
											}
											distance += PlayerPrefs.GetInt("racket") / 3;
											if (distance > 8.5f)
											{
												distance = 8.5f;
											}
											superSpin = false;
											if (distance < 8 && (minx != -1) && target.z <= 1)
											{
											}
											else if ((minx != -1) && target.z <= 1)
											{
												superSpin = true;
											}
											StartCoroutine(HideShotIndicatorsCo());

											Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * distance;
											delta2.y = hY;
											int z = 2;
											if (arrowPoint.x < rootPoint.x)
											{
												z = 1;
												ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
												if (spin)
												{
													ball.GetComponent<MyRigidBody>().v3Average += delta2;
												}
											}
											else
											{
												ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
												if (spin)
												{
													ball.GetComponent<MyRigidBody>().v3Average -= delta2;
												}
											}
											float h = 0;
											if (timeTravel <= 0.45f)
											{
												h = 2.5f;
												ball.GetComponent<MyRigidBody>().g = g + 2.5f / timeTravel * 2;
												ball.GetComponent<MyRigidBody>().v3Average.y += 2.5f;
												if (spin == false)
												{
													AudioManager.instance.PlayHit1();
												}
												else
												{
													AudioManager.instance.PlayHit1Spin();
												}
											}
											else
											{
												AudioManager.instance.PlayHit1Normal();
											}
											if (spin)
											{
												h += distance;
												ball.GetComponent<MyRigidBody>().g = g + distance / timeTravel * 2;
												ball.GetComponent<MyRigidBody>().v3Average.y += distance;
											}
											if (target.z >= 0.8f || target.z <= -0.8f)
											{
												ball.GetComponent<MyRigidBody>().type = 1;
											}
											else
											{
												ball.GetComponent<MyRigidBody>().type = 0;
											}
											cpuTurn = true;
											timeAtReturn = Time.time;
											bounced = false;
											myPlayer.CallRpcSentReturn(target, timeTravel, delta2, z, ball.transform.position, spin, h);
										}
									}
								}
							}
						}
					}
				}
			}
			return;
		}
		else
		{
			// Training: unless stop2 is set, a ball is thrown every 2 s. A return needs only a
			// bounce and the ball within ±0.25 in x and up to 1 unit in front of the racket, and
			// RacketReturnVoid launches it.
			if (GameManager.instance.training)
			{
				{
					if (loadingmanager.instance != null)
					{
						loadingmanager.instance.Deactive();
					}
					if (!stop2)
					{
						durationTraining -= Time.fixedDeltaTime;
						if (durationTraining <= 0)
						{
							Throw();
							durationTraining = 2;
						}
					}
					else
					{
						durationTraining = 2;
					}
					if (!newPoint)
					{
						return;
					}
					foreach (Touch t in Input.touches)
					{
						if (points.Count >= 500) points.RemoveAt(0);
						points.Add(t);
					}

					if (points.Count > 0)
					{
						if (newPoint || didPrepareNewPoint)
						{
							RaycastHit hit;

							//Move racket each frame
							Ray r = camera.ScreenPointToRay(points[points.Count - 1].position);

							if (Physics.Raycast(r, out hit, 100.0f, 1 << 8))
							{
								racket.gameObject.transform.position = hit.point;
							}
							float roll = racket.transform.position.x;
							roll = (roll / 4f) * 180;
							racket.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));
						}
					}
					if (bounced)
					{
						if (ball.transform.position.x >= racket.transform.position.x - 0.25f)
						{
							if (ball.transform.position.x <= racket.transform.position.x + 0.25f)
							{
								if (ball.transform.position.z >= racket.transform.position.z - 1f)
								{
									if (ball.transform.position.z <= racket.transform.position.z)
									{
										racketTurn();
										RacketReturnVoid();
									}
								}
							}
						}
					}
				}
				return;
			}
		}




		// Half-way through the incoming flight the CPU switches from its first guess to
		// cpuDestination2.
		if (Time.time - timeAtReturn >= timeTravel / 2)
		{
			cpuDestination = cpuDestination2;
		}
		{
			// While p2Move is set the CPU glides at twice its rally speed and snaps into place
			// within 0.01, which ends the move.
			if (p2Move == true)
			{
				//Moving CPU racket
				if (Vector3.Distance(cpuDestination, cpu.transform.position) < 0.01f)
				{
					cpu.transform.position = cpuDestination;
					p2Move = false;
				}
				else
				{
					cpu.transform.position = Vector3.Lerp(cpu.transform.position, cpuDestination, cpuSpeed * 2f * Time.deltaTime);

				}
			}
		}

		if (newPoint)
		{
			camera.GetComponent<SmoothCamera>().lookAt = camera.GetComponent<SmoothCamera>().origin;
			//Initiate new ball game object each new point
			if (ball != null)
			{
				Destroy(ball.gameObject);
			}
			ball = Instantiate(GameManager.instance.ball, new Vector3(0, 0.86f, -0.2f), Quaternion.identity);
			Color color;
			ColorUtility.TryParseHtmlString(GameManager.instance.StringColors[PlayerPrefs.GetInt("ball")], out color);
			ball.GetComponent<MeshRenderer>().materials[0].color = color;
			ColorUtility.TryParseHtmlString(GameManager.instance.StringColors2[PlayerPrefs.GetInt("trail")], out color);
			ball.GetComponent<TrailRenderer>().materials[0].color = color;

			firstStage = true;
			isIdle = true;
			tableCollide = false;

			//Reset values
			didPrepareNewPoint = true;
			newPoint = false;
			collided = false;
			p2Move = false;
			didBehide = false;
			points.Clear();
			points2.Clear();
			ball.GetComponent<MyRigidBody>().g = g;
			isServe = false;
			serving = false;
			didCpuRelax = false;
			bounced = false;
		}
		// In split screen, touches at or above half the screen height feed points2 and those below
		// feed points; screen y grows upward, so the top half belongs to camera2's player.
		if (!mac)
		{
			foreach (Touch t in Input.touches)
			{
				if (!GameManager.instance.splitscreen)
				{
					if (points.Count >= 500) points.RemoveAt(0);
					points.Add(t);
				}
				else
				{
					if (points.Count >= 500) points.RemoveAt(0);
					if (points2.Count >= 500) points2.RemoveAt(0);
					if (t.position.y >= Screen.height / 2)
					{
						points2.Add(t);
					}
					else
					{
						points.Add(t);
					}
				}
			}
		}
		else
		{
			Touch t = new Touch();
			t.position = Input.mousePosition;
			if (!GameManager.instance.splitscreen)
			{
				if (points == null) points = new List<Touch>();
				if (points.Count >= 500) points.RemoveAt(0);
				points.Add(t);
			}
			else
			{
				if (points == null) points = new List<Touch>();
				if (points2 == null) points2 = new List<Touch>();
				if (points.Count >= 500) points.RemoveAt(0);
				if (points2.Count >= 500) points2.RemoveAt(0);
				if (t.position.y >= Screen.height / 2)
				{
					points2.Add(t);
				}
				else
				{
					points.Add(t);
				}
			}
		}

		if (points.Count > 0)
		{
			if (newPoint || didPrepareNewPoint)
			{
				RaycastHit hit;

				//Move racket each frame
				Ray r = camera.ScreenPointToRay(points[points.Count - 1].position);

				if (Physics.Raycast(r, out hit, 100.0f, 1 << 8))
				{
					racket.gameObject.transform.position = hit.point;
				}
				float roll = racket.transform.position.x;
				roll = (roll / 4f) * 180;
				racket.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));

				if (!GameManager.instance.splitscreen)
				{
					roll = cpu.transform.position.x;
					roll = (roll / 4f) * 100;
					cpu.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));
				}
			}

		}
		if (GameManager.instance.splitscreen)
		{
			if (points2.Count > 0)
			{
				if (newPoint || didPrepareNewPoint)
				{
					RaycastHit hit;

					//Move racket each frame
					Ray r = camera2.ScreenPointToRay(points2[points2.Count - 1].position);

					if (Physics.Raycast(r, out hit, 100.0f, 1 << 8))
					{
						cpu.gameObject.transform.position = hit.point;
					}
					float roll = cpu.transform.position.x;
					roll = (roll / 4f) * 180;
					cpu.transform.rotation = Quaternion.Euler(new Vector3(0, -180, roll));
				}
			}
		}
		if (!didPrepareNewPoint)
		{
			return;
		}
		// Same table-contact rule as online, but without removing target markers; the collided
		// check comes after it here.
		if (isGonnaBounce())
		{
			if (isServe)
			{
				ball.GetComponent<MyRigidBody>().v3Average = BallisticVelocityBasedOnTime(target, timeTravel - timeTravelAtServeFirstStage);
				isServe = false;
				if (ball.transform.position.z < 0)
				{
					AudioManager.instance.PlayCollide1();
				}
				else
				{
					AudioManager.instance.PlayCollide2();
				}
			}
			else
			{
				bounced = true;
				if (ball.GetComponent<MyRigidBody>().v3Average.y < 0)
				{
					ball.GetComponent<MyRigidBody>().v3Average.y *= -1;
				}
				if (ball.transform.position.z < 0)
				{
					AudioManager.instance.PlayCollide1();
				}
				else
				{
					AudioManager.instance.PlayCollide2();
				}
			}
		}
		if (collided)
		{
			return;
		}
		// Player one's serve: pull the racket back past z -1.41, then push it forward; the ball
		// rides the racket at z -1.37 until then.
		if (firstStage)
		{
			if (p1Serve)
			{
				if (racket.transform.position.z <= -1.41f)
				{
					didBehide = true;
				}
				ball.transform.position = new Vector3(racket.transform.position.x, racket.transform.position.y, -1.37f);
				if (didBehide)
				{
					if (racket.transform.position.z > -1.41f)
					{
						Serve();
						Vector3 velocity2 = BallisticVelocityBasedOnTime(target2, timeTravelAtServeFirstStage);
						ball.GetComponent<MyRigidBody>().stop = false;
						ball.GetComponent<MyRigidBody>().v3Average = velocity2;
						ball.GetComponent<MyRigidBody>().spin = false;
						serving = true;
						nrServe++;
						// Predicts where the CPU should meet the serve. The speed at landing is
						// scaled by r into a rebound, and the horizontal speed is projected timeA
						// past target. Example: target x 0.2, z 1.0 with first-leg speed (0.5, ·,
						// 3) gives (0.275, 1.06, 1.45).
						float fallingTime = (timeTravel - timeTravelAtServeFirstStage - velocity2.y / 9.81f) * 9.81f;
						if (target.z >= 0.8f || target.z <= -0.8f)
						{
							ball.GetComponent<MyRigidBody>().type = 1;
						}
						else
						{
							ball.GetComponent<MyRigidBody>().type = 0;
						}
						fallingTime *= r;
						float averageHeight = fallingTime / 9.81f;
						float timeHit, heightHit;
						if (averageHeight < timeA)
						{
							timeHit = timeA - averageHeight;
							heightHit = 0.8f + averageHeight * fallingTime - averageHeight * averageHeight / 2 * 9.81f - timeHit * timeHit / 2 * 9.81f;
						}
						else
						{
							heightHit = 0.8f + fallingTime * timeA - timeA * timeA / 2 * 9.81f;
						}
						cpuDestination = new Vector3(target.x + velocity2.x * timeA, 1.06f, target.z + velocity2.z * timeA);
						cpuDestination2 = cpuDestination;
						cpuTurn = true;
						p2Move = false;
						firstStage = false;
						secondStage = true;
						bounced = false;
						AudioManager.instance.PlayHit1();
					}
				}

			}
			else
			{
				// CPU serve: the ball rides the CPU once it is within 0.7 of its destination. The
				// CPU waits 0.5 s in RelaxCpu, then serves when within 0.01 of the destination.
				if (!Split())
				{
					if (Vector3.Distance(cpu.transform.position, cpuDestination) <= 0.7)
					{
						ball.transform.position = new Vector3(cpu.transform.position.x, cpu.transform.position.y, 1.37f);
					}
					if (!didCpuRelax)
					{
						StartCoroutine(RelaxCpu());
						return;
					}
					else
					{
						if (Vector3.Distance(cpu.transform.position, cpuDestination) <= 0.01f)
						{
							CpuServe();
							serving = true;
							Vector3 velocity2 = BallisticVelocityBasedOnTime(target2, timeTravelAtServeFirstStage);
							ball.GetComponent<MyRigidBody>().stop = false;
							ball.GetComponent<MyRigidBody>().v3Average = velocity2;
							ball.GetComponent<MyRigidBody>().spin = true;
							ball.GetComponent<MyRigidBody>().stop = false;
							if (target.z >= 0.8f || target.z <= -0.8f)
							{
								ball.GetComponent<MyRigidBody>().type = 1;
							}
							else
							{
								ball.GetComponent<MyRigidBody>().type = 0;
							}
							nrServe++;
							// Vector3.Lerp clamps t to 0..1, so draws above 1 (about 23% of 0 to
							// 1.3) send the CPU straight home to (0, 0.92149997, 1.37).
							cpuDestination = Vector3.Lerp(cpu.transform.position, new Vector3(0, 0.92149997f, 1.37f), Random.Range(0f, 1.3f));
							cpuDestination2 = cpuDestination;
							cpuTurn = false;
							p2Move = false;
							firstStage = false;
							secondStage = true;
							bounced = false;
							AudioManager.instance.PlayHit2();
						}
					}
				}
				else
				{
					// Second player's serve in split screen, mirrored: pull back past z 1.41, then
					// push forward.
					if (cpu.transform.position.z >= 1.41f)
					{
						didBehide = true;
					}
					ball.transform.position = new Vector3(cpu.transform.position.x, cpu.transform.position.y, 1.37f);
					if (didBehide)
					{
						if (cpu.transform.position.z < 1.41f)
						{
							Serve2();
							Vector3 velocity2 = BallisticVelocityBasedOnTime(target2, timeTravelAtServeFirstStage);
							ball.GetComponent<MyRigidBody>().stop = false;
							ball.GetComponent<MyRigidBody>().v3Average = velocity2;
							ball.GetComponent<MyRigidBody>().spin = false;
							nrServe++;
							serving = true;
							float fallingTime = (timeTravel - timeTravelAtServeFirstStage - velocity2.y / 9.81f) * 9.81f;
							if (target.z >= 0.8f || target.z <= -0.8f)
							{
								ball.GetComponent<MyRigidBody>().type = 1;
							}
							else
							{
								ball.GetComponent<MyRigidBody>().type = 0;
							}
							fallingTime *= r;
							float averageHeight = fallingTime / 9.81f;
							float timeHit, heightHit;
							if (averageHeight < timeA)
							{
								timeHit = timeA - averageHeight;
								heightHit = 0.8f + averageHeight * fallingTime - averageHeight * averageHeight / 2 * 9.81f - timeHit * timeHit / 2 * 9.81f;
							}
							else
							{
								heightHit = 0.8f + fallingTime * timeA - timeA * timeA / 2 * 9.81f;
							}
							cpuTurn = false;
							p2Move = false;
							firstStage = false;
							secondStage = true;
							bounced = false;
							AudioManager.instance.PlayHit1();
						}
					}
				}

			}
		}

		// Rally stage for single play and split screen; cpuTurn selects which side may return.
		if (secondStage)
		{
			if (cpuTurn)
			{
				if (!Split())
				{
					// Stroke animations start as the CPU nears its destination: Ani1 for deep
					// targets (z ≥ 1), Ani2 otherwise, but only while the expected meeting time,
					// plus 0.1 s, has not yet passed.
					if (Vector3.Distance(cpuDestination, cpu.transform.position) < 0.7f && target.z >= 1f && Time.time + 0.1f - timeAtReturn <= timeTravel + timeA)
					{
						ani1 = true;
						StartCoroutine(Ani1());
						Debug.Log("yes");
					}
					if (Vector3.Distance(cpuDestination, cpu.transform.position) < 0.2f && !ani1 && !ani2 && Time.time + 0.1f - timeAtReturn <= timeTravel + timeA && target.z <= 1)
					{
						ani2 = true;
						StartCoroutine(Ani2());
						Debug.Log("yes");
					}
					if (Vector3.Distance(cpuDestination, cpu.transform.position) < 0.01f)
					{
						cpu.transform.position = cpuDestination;
					}
					else
					{
						// Lerp by cpuSpeed × Δt moves the CPU a fixed fraction of the remaining
						// gap each step, so it slows as it arrives.
						cpu.transform.position = Vector3.Lerp(cpu.transform.position, cpuDestination, cpuSpeed * Time.deltaTime);
					}
					// The CPU returns the ball once it has bounced and lies within 0.2 in x and
					// between 0.15 behind and 0.5 in front of the CPU in z.
					if (bounced)
					{
						if (ball.transform.position.y > 0)
						{
							if (ball.transform.position.x >= cpu.transform.position.x - 0.2f)
							{
								if (ball.transform.position.x <= cpu.transform.position.x + 0.2f)
								{
									if (ball.transform.position.z <= cpu.transform.position.z + 0.5f)
									{
										if (ball.transform.position.z >= cpu.transform.position.z - 0.15f)
										{
											CpuTurn();
											if (!(target.x >= -0.4f && target.x <= 0.4f && target.z >= -1f))
											{
												camera.GetComponent<SmoothCamera>().lookAt = new Vector3(Mathf.Clamp(target.x, -0.72f, 0.72f), target.y, target.z);
												if (camera.GetComponent<SmoothCamera>().lookAt.z <= -1f)
												{
													camera.GetComponent<SmoothCamera>().lookAt.z = -1f;
												}
											}
											serving = false;
											ball.GetComponent<MyRigidBody>().g = g;
											// An Ani1 stroke sets the flight to 0.675 s, and an
											// Ani2 stroke shortens the flight from CpuTurn by 0.1
											// s.
											if (ani1)
											{
												timeTravel = 0.675f;
											}
											if (ani2)
											{
												timeTravel -= 0.1f;
											}
											Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
											bool spin = true;

											ball.GetComponent<MyRigidBody>().spin = spin;
											ball.GetComponent<MyRigidBody>().stop = false;
											ball.GetComponent<MyRigidBody>().v3Average = velocity;

											Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * Random.Range(0, 8);
											delta2.y = hY;

											// Only Ani1 returns curve: the offset is 2 to 2 ×
											// level units, and every other return gets no sideways
											// offset.
											if (ani1)
											{
												delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * Random.Range(2f, 2f * GameManager.instance.level);
												delta2.y = hY;
											}
											if (!ani1)
											{
												delta2 = Vector3.zero;
											}

											ani1 = false;
											ani2 = false;
											if (target.x > 0)
											{
												ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
												if (spin)
												{
													ball.GetComponent<MyRigidBody>().v3Average += delta2;
												}
											}
											else
											{
												ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
												if (spin)
												{
													ball.GetComponent<MyRigidBody>().v3Average -= delta2;
												}
											}
											// right records which side of the ball's x the target
											// lies on; while cpuTurn is still true here it is true
											// when the target is to the left.
											p2Move = false; if (cpuTurn)
											{
												if (target.x < ball.transform.position.x)
												{
													ball.GetComponent<MyRigidBody>().right = true;
												}
												else
												{
													ball.GetComponent<MyRigidBody>().right = false;
												}
											}
											else { if (target.x < ball.transform.position.x) { ball.GetComponent<MyRigidBody>().right = false; } else { ball.GetComponent<MyRigidBody>().right = true; } }
											if (timeTravel < 0.45f)
											{
												ball.GetComponent<MyRigidBody>().g = g + 2.5f / timeTravel * 2;
												ball.GetComponent<MyRigidBody>().v3Average.y += 2.5f;
											}
											if (target.z >= 0.8f || target.z <= -0.8f)
											{
												ball.GetComponent<MyRigidBody>().type = 1;
											}
											else
											{
												ball.GetComponent<MyRigidBody>().type = 0;
											}
											cpuTurn = false;
											// After hitting, the CPU heads to a random point
											// between its position and home (t clamped to 1, as in
											// its serve).
											cpuDestination = Vector3.Lerp(cpu.transform.position, new Vector3(0, 0.92149997f, 1.37f), Random.Range(0f, 1.3f));
											cpuDestination2 = cpuDestination;
											bounced = false;
											// The sound follows the flight time's quarter of the
											// tMin to tMax range. With 0.2 to 0.3, 0.275 s or more
											// plays PlayHit1 and 0.225 s or less plays
											// PlayHit1Spin.
											if (timeTravel >= tMax - (tMax - tMin) / 4)
											{
												AudioManager.instance.PlayHit1();
											}
											else if (timeTravel <= tMin + (tMax - tMin) / 4)
											{
												AudioManager.instance.PlayHit1Spin();
											}
											else
											{
												AudioManager.instance.PlayHit1Normal();
											}
										}
									}
								}
							}
						}
					}
				}
				else
				{
					// Second player's return in split screen, with the same window as the online
					// client but the ball needing only y > 0.
					xb = ball.transform.position.x / 3;
					if (xb >= 0)
					{
						if (xb <= accuracy)
						{
							xb = accuracy;
						}
					}
					else
					{
						if (xb >= -accuracy)
						{
							xb = -accuracy;
						}
					}

					if (bounced)
					{
						if (ball.transform.position.y > 0)
						{
							if (ball.transform.position.x >= cpu.transform.position.x - 0.25f + (xb >= 0 ? -xb : 0) + (xb <= 0 ? xb : 0))
							{
								if (ball.transform.position.x <= cpu.transform.position.x + 0.25f + 0.25f + (xb >= 0 ? xb : 0) + (xb <= 0 ? -xb : 0))
								{
									if (ball.transform.position.z <= cpu.transform.position.z + 2f)
									{
										if (ball.transform.position.z >= cpu.transform.position.z && TouchNearBall2(xb))
										{
											P2Turn();
											serving = false;
											camera2.GetComponent<SmoothCamera>().lookAt = camera2.GetComponent<SmoothCamera>().origin;
											if (!(target.x >= -0.4f && target.x <= 0.4f && target.z >= -1f))
											{
												camera.GetComponent<SmoothCamera>().lookAt = target;
												if (camera.GetComponent<SmoothCamera>().lookAt.z <= -1f)
												{
													camera.GetComponent<SmoothCamera>().lookAt.z = -1f;
												}
											}

											Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
											ball.GetComponent<MyRigidBody>().g = g;
											bool spin = false;
											if (target.z >= -1)
											{
												if (curve2)
													spin = true;
											}
											else
											{
												spin = false;
											}
											ball.GetComponent<MyRigidBody>().spin = spin;
											ball.GetComponent<MyRigidBody>().stop = false;
											ball.GetComponent<MyRigidBody>().v3Average = velocity;

											float distance = 0;
											int n = 70;
											{
												if (points2.Count > 1) distance = Mathf.Abs(maxx - minx) / n;
											}
											distance += PlayerPrefs.GetInt("racket") / 3;
											if (distance > 8.5f)
											{
												distance = 8.5f;
											}
											superSpin = false;
											if (distance < 8 && (minx != -1) && target.z <= 1)
											{


											}
											else if ((minx != -1) && target.z <= 1)
											{
												superSpin = true;
											}
											StartCoroutine(HideShotIndicators2Co());
											Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * distance;

											delta2.y = hY;
											if (arrowPoint.x < rootPoint.x)
											{
												ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
												if (spin)
												{
													ball.GetComponent<MyRigidBody>().v3Average += delta2;
												}
											}
											else
											{
												ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
												if (spin)
												{
													ball.GetComponent<MyRigidBody>().v3Average -= delta2;
												}
											}
											if (timeTravel <= 0.45f)
											{
												ball.GetComponent<MyRigidBody>().g = g + 2.5f / timeTravel * 2;
												ball.GetComponent<MyRigidBody>().v3Average.y += 2.5f;
												if (spin == false)
												{
													AudioManager.instance.PlayHit1();
												}
												else
												{
													AudioManager.instance.PlayHit1Spin();
												}
											}
											else
											{
												AudioManager.instance.PlayHit1Normal();
											}
											// Split-screen spin adds distance / 2 upward and g +
											// distance / timeTravel, the same 2v/t ratio, so the
											// landing time holds.
											if (spin)
											{
												ball.GetComponent<MyRigidBody>().g = g + distance / timeTravel;
												ball.GetComponent<MyRigidBody>().v3Average.y += distance / 2.0f;
											}
											if (target.z >= 0.8f || target.z <= -0.8f)
											{
												ball.GetComponent<MyRigidBody>().type = 1;
											}
											else
											{
												ball.GetComponent<MyRigidBody>().type = 0;
											}
											cpuTurn = false;
											timeAtReturn = Time.time;
											bounced = false;

										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				xb = ball.transform.position.x / 3;
				if (xb >= 0)
				{
					if (xb <= accuracy)
					{
						xb = accuracy;
					}
				}
				else
				{
					if (xb >= -accuracy)
					{
						xb = -accuracy;
					}
				}

				// While player one is to hit, the CPU keeps gliding toward its last destination.
				if (!Split())
				{
					if (Vector3.Distance(cpuDestination, cpu.transform.position) < 0.01f)
					{
						cpu.transform.position = cpuDestination;
					}
					else
					{
						cpu.transform.position = Vector3.Lerp(cpu.transform.position, cpuDestination, cpuSpeed * Time.deltaTime);
					}
				}

				if (bounced)
				{
					if (ball.transform.position.y > 0)
					{
						if (ball.transform.position.x >= racket.transform.position.x - 0.25f + (xb >= 0 ? -xb : 0) + (xb <= 0 ? xb : 0))
						{
							if (ball.transform.position.x <= racket.transform.position.x + 0.25f + (xb >= 0 ? xb : 0) + (xb <= 0 ? -xb : 0))
							{
								if (ball.transform.position.z >= racket.transform.position.z - 2f)
								{
									if (ball.transform.position.z <= racket.transform.position.z && ball.transform.position.z >= -3 && TouchNearBall(xb))
									{
										racketTurn();
										serving = false;
										ball.GetComponent<MyRigidBody>().g = g;
										camera.GetComponent<SmoothCamera>().lookAt = camera.GetComponent<SmoothCamera>().origin;
										// Wide or deep targets turn camera2 toward them, with its
										// look point held at or below z 1.
										if (!(target.x >= -0.4f && target.x <= 0.4f && target.z <= 1f))
										{
											camera2.GetComponent<SmoothCamera>().lookAt = target;
											if (camera2.GetComponent<SmoothCamera>().lookAt.z >= 1f)
											{
												camera2.GetComponent<SmoothCamera>().lookAt.z = 1f;
											}
										}
										Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
										bool spin = false;
										if (target.z <= 1)
										{
											if (curve1)
												spin = true;
										}
										else
										{
											spin = false;
										}

										ball.GetComponent<MyRigidBody>().spin = spin;
										ball.GetComponent<MyRigidBody>().stop = false;
										ball.GetComponent<MyRigidBody>().v3Average = velocity;

										float distance = 0;
										int n = 70;
										{
											if (points.Count > 1) distance = Mathf.Abs(maxx - minx) / n;
										}
										distance += PlayerPrefs.GetInt("racket") / 3;
										if (distance > 8.5f)
										{
											distance = 8.5f;
										}
										superSpin = false;
										if (distance < 8 && (minx != -1) && target.z <= 1)
										{
										}
										else if ((minx != -1) && target.z <= 1)
										{
											superSpin = true;
										}
										StartCoroutine(HideShotIndicatorsCo());

										Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * distance;

										delta2.y = hY;
										if (arrowPoint.x < rootPoint.x)
										{
											ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
											if (spin)
											{
												ball.GetComponent<MyRigidBody>().v3Average += delta2;
											}
										}
										else
										{
											ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
											if (spin)
											{
												ball.GetComponent<MyRigidBody>().v3Average -= delta2;
											}
										}
										if (timeTravel <= 0.45f)
										{
											ball.GetComponent<MyRigidBody>().g = g + 2.5f / timeTravel * 2;
											ball.GetComponent<MyRigidBody>().v3Average.y += 2.5f;
											if (spin == false)
											{
												AudioManager.instance.PlayHit1();
											}
											else
											{
												AudioManager.instance.PlayHit1Spin();
											}
										}
										else
										{
											AudioManager.instance.PlayHit1Normal();
										}
										if (spin)
										{
											ball.GetComponent<MyRigidBody>().g = g + distance / timeTravel;
											ball.GetComponent<MyRigidBody>().v3Average.y += distance / 2.0f;
										}
										if (target.z >= 0.8f || target.z <= -0.8f)
										{
											ball.GetComponent<MyRigidBody>().type = 1;
										}
										else
										{
											ball.GetComponent<MyRigidBody>().type = 0;
										}
										cpuTurn = true;

										// Predicts where the CPU meets the return. Landing speed
										// is 9.81 × timeTravel − vy; halved by r it gives the
										// rebound, and the time to its peak decides the height
										// timeA later. vy 3 with 0.75 s gives about 1.02 high.
										float fallingTime = (timeTravel - velocity.y / 9.81f) * 9.81f;
										fallingTime *= r;
										p2Move = false;
										float averageHeight = fallingTime / 9.81f;
										float timeHit, heightHit;
										if (averageHeight < timeA)
										{
											timeHit = timeA - averageHeight;
											heightHit = 0.8f + averageHeight * fallingTime - averageHeight * averageHeight / 2 * 9.81f - timeHit * timeHit / 2 * 9.81f;
										}
										else
										{
											heightHit = 0.8f + fallingTime * timeA - timeA * timeA / 2 * 9.81f;
										}
										cpuDestination = new Vector3(target.x + velocity.x * timeA, heightHit, target.z + velocity.z * timeA);

										velocity = ball.GetComponent<MyRigidBody>().v3Average;
										// With spin, vAdded's x and z parts stand in for a
										// constant sideways pull, and the same rebound projection
										// is run on each axis to move the CPU's x and z.
										if (((delta2 - new Vector3(0, hY)).magnitude > 0.1f) && spin)
										{
											float d1 = (ball.GetComponent<MyRigidBody>().vAdded.x);
											float d2 = (ball.GetComponent<MyRigidBody>().vAdded.z);
											float fallingX = (timeTravel - velocity.x / d1) * d1;
											float fallingZ = (timeTravel - velocity.z / d2) * d2;
											fallingZ *= -1;
											fallingX *= -1;
											averageHeight = fallingX / d1;
											float moveX;
											if (averageHeight < timeA)
											{
												timeHit = timeA - averageHeight;
												moveX = target.x + averageHeight * fallingX - averageHeight * averageHeight / 2 * d1 - timeHit * timeHit / 2 * d1;
											}
											else
											{
												moveX = target.x + fallingX * timeA - timeA * timeA / 2 * d1;
											}
											averageHeight = fallingZ / d2;
											float moveZ;
											if (averageHeight < timeA)
											{
												timeHit = timeA - averageHeight;
												moveZ = target.z + averageHeight * fallingZ - averageHeight * averageHeight / 2 * d2 - timeHit * timeHit / 2 * d2;
											}
											else
											{
												moveZ = target.z + fallingZ * timeA - timeA * timeA / 2 * d2;
											}
											cpuDestination = new Vector3(moveX, heightHit, moveZ);
										}
										{
											if (cpuDestination.x < target.x)
											{
												cpuDestination2 = new Vector3(2 * target.x - cpuDestination.x, cpuDestination.y, cpuDestination.z);
											}
											else
											{
												cpuDestination2 = new Vector3(target.x - (cpuDestination.x - target.x), cpuDestination.y, cpuDestination.z);
											}
										}

										// Restarts the half-flight clock for the CPU's switch to
										// cpuDestination2.
										timeAtReturn = Time.time;
										aITime = -1;
										cpuDestination2 = cpuDestination;
										bounced = false;

									}
								}
							}
						}
					}
				}

			}
		}

	}
	/// <summary>
	/// Plays "Spin" 0.1 s before the ball is due timeA after landing: a return at 10.0 s with 0.3 s
	/// flight and timeA 0.15 plays it at 10.35 s.
	/// </summary>
	IEnumerator Ani1()
	{
		yield return new WaitForSeconds(timeAtReturn + timeA + timeTravel - 0.1f - Time.time);
		cpu.transform.GetChild(0).GetComponent<Animator>().Play("Spin");
	}
	/// <summary>
	/// Starts the wind-up at once and the strike 0.05 s before the same meeting time.
	/// </summary>
	IEnumerator Ani2()
	{
		cpu.transform.GetChild(0).GetComponent<Animator>().Play("smash1");
		yield return new WaitForSeconds(timeAtReturn + timeA + timeTravel - 0.05f - Time.time);
		cpu.transform.GetChild(0).GetComponent<Animator>().Play("smash2");
	}

	/// <summary>
	/// Waits one frame, then hides the first player's shot indicators; HideShotIndicators2Co does
	/// the same for the second player's set.
	/// </summary>
	IEnumerator HideShotIndicatorsCo()
	{
		yield return new WaitForSeconds(0);
		distanceTxt.gameObject.SetActive(false);
		smash.gameObject.SetActive(false);
		spin.gameObject.SetActive(false);
		super.gameObject.SetActive(false);
	}

	IEnumerator HideShotIndicators2Co()
	{
		yield return new WaitForSeconds(0);
		distanceTxt.gameObject.SetActive(false);
		smash1.gameObject.SetActive(false);
		spin1.gameObject.SetActive(false);
		super1.gameObject.SetActive(false);
	}
	/// <summary>
	/// Training return at target. Spin applies only for targets up to z 0.8, and its strength is
	/// the swipe's last x step / 10 capped at 4.5: 30 px gives 3. With one sample or none,
	/// Random.Range(0, 3) gives 0, 1 or 2.
	/// </summary>
	public void RacketReturnVoid()
	{
		camera.GetComponent<SmoothCamera>().lookAt = camera.GetComponent<SmoothCamera>().origin;
		Vector3 velocity = BallisticVelocityBasedOnTime(target, timeTravel);
		bool spin = true;
		if (target.z <= 0.8f)
		{
			spin = true;
		}
		else
		{
			spin = false;
		}
		ball.GetComponent<MyRigidBody>().spin = spin;
		ball.GetComponent<MyRigidBody>().stop = false;
		ball.GetComponent<MyRigidBody>().v3Average = velocity;

		ball.GetComponent<MyRigidBody>().g = g;

		float distance = Random.Range(0, 3);
		int n = 10;
		{
			if (points.Count > 1) distance = Mathf.Abs(arrowPoint.x - rootPoint.x) / n;
		}
		if (distance > 4.5f)
		{
			distance = 4.5f;
		}

		Vector3 delta2 = Vector3.Cross(target - ball.transform.position, Vector3.up).normalized * distance;
		delta2.y = hY;
		if (arrowPoint.x < rootPoint.x)
		{
			ball.GetComponent<MyRigidBody>().vAdded = delta2 / timeTravel * 2;
			if (spin)
			{
				ball.GetComponent<MyRigidBody>().v3Average += delta2;
			}
		}
		else
		{
			ball.GetComponent<MyRigidBody>().vAdded = -delta2 / timeTravel * 2;
			if (spin)
			{
				ball.GetComponent<MyRigidBody>().v3Average -= delta2;
			}
		}
	}
	/// <summary>
	/// Chooses player one's shot from the swipe. DetectDirection must run first, since it fills
	/// rootPoint, arrowPoint, curve1 and minx/maxx, and both swipe points are then raycast onto
	/// layer 10 as world positions.
	/// </summary>
	private void racketTurn()
	{
		Vector3 rootPos, arrPos;
		maxx = minx = -1;
		{
			if (points.Count <= 1) { rootPos = ball.transform.position; arrPos = rootPos + Vector3.forward; }
			else
			{
				DetectDirection();
				Ray r = camera.ScreenPointToRay(rootPoint);
				RaycastHit hit;
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				rootPos = hit.point;
				r = camera.ScreenPointToRay(arrowPoint);
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				arrPos = hit.point;

			}
		}
		// A smash needs the last step to rise more than 94 − racket px (racket 4: 90 px). The
		// swipe is cast on layer 9 to aim it, z is kept at 1.1 to 1.2, and flight time is 0.35 −
		// min(racket+1,12)/12 × 0.1: racket 5 gives 0.30 s.
		if (points.Count > 1 && arrowPoint.y - rootPoint.y > 94 - PlayerPrefs.GetInt("racket"))
		{
			Physics.Raycast(rootPos, arrPos - rootPos, out RaycastHit hit, 100.0f, 1 << 9);
			target = hit.point;
			target.y = 0.8f;
			target.z = Mathf.Clamp(target.z, 1.1f, 1.2f);
			target.x = Mathf.Clamp(target.x, -1.2f, 1.2f);
			timeTravel = 0.35f;
			timeTravel -= (Mathf.Min(PlayerPrefs.GetInt("racket") + 1, 12)) / 12.0f * 0.1f;
			curve1 = false;
			if (target.x < -0.72f || target.x > 0.72f)
			{
				// Wide smashes swiped nearly upward (75 to 130 degrees from right) are pulled in
				// to x ±0.72.
				if ((Vector2.Angle(arrowPoint - rootPoint, Vector2.right) >= 75 && Vector2.Angle(arrowPoint - rootPoint, Vector2.right) <= 130))
				{
					if (target.x >= 0.72f)
					{
						target.x = 0.72f;
					}
					if (target.x <= -0.72f)
					{
						target.x = -0.72f;
					}
				}
			}
		}
		else
		{
			if (points.Count > 1)
			{
				// A curve or a rise over 5 px gives a lifted shot at 0.675 s (z 0.5 to 0.98 with a
				// curve, 0.7 without); anything else is a soft 0.75 s shot to z 0.4.
				if (curve1 || (arrowPoint.y - rootPoint.y > 5))
				{
					target.x = Random.Range(-0.6f, 0.6f);
					target.z = 0.7f;
					target.y = 0.6f;
					timeTravel = 0.675f;
					if (curve1)
					{
						target.z = Random.Range(0.5f, 0.98f);
					}
					else
					{
						maxx = -1;
						minx = -1;
					}
				}
				else
				{
					target.x = Random.Range(-0.6f, 0.6f);
					target.z = 0.4f;
					target.y = 0.8f;
					timeTravel = 0.75f;
				}
			}
			else
			{
				target.x = Random.Range(-0.6f, 0.6f);
				target.z = 0.4f;
				target.y = 0.8f;
				timeTravel = 0.75f;
			}
		}
		// CpuTurn reads this step to decide whether to answer to the ball's side.
		if (points.Count > 1) deltaX = arrowPoint.x - rootPoint.x; else deltaX = 0;
		bounced = false;
		isServe = false;
	}
	/// <summary>
	/// Mirror of racketTurn for the far player: the upward test is flipped, the aim is cast on
	/// layer 14, z is kept at -1.2 to -1.1 and angles are measured from left.
	/// </summary>
	private void P2Turn()
	{
		Vector3 rootPos, arrPos;
		maxx = minx = -1;
		{
			if (points2.Count <= 1) { rootPos = ball.transform.position; arrPos = rootPos + Vector3.back; }
			else
			{
				DetectDirection2();
				Ray r = camera2.ScreenPointToRay(rootPoint);
				RaycastHit hit;
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				rootPos = hit.point;
				r = camera2.ScreenPointToRay(arrowPoint);
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				arrPos = hit.point;

			}
		}
		if (points2.Count > 1 && -arrowPoint.y + rootPoint.y > 94 - PlayerPrefs.GetInt("racket"))
		{
			Physics.Raycast(rootPos, arrPos - rootPos, out RaycastHit hit, 100.0f, 1 << 14);
			target = hit.point;
			target.y = 0.8f;
			target.z = Mathf.Clamp(target.z, -1.2f, -1.1f);
			target.x = Mathf.Clamp(target.x, -1.2f, 1.2f);
			timeTravel = 0.35f;
			timeTravel -= (Mathf.Min(PlayerPrefs.GetInt("racket") + 1, 12)) / 12.0f * 0.1f;
			curve2 = false;
			if (target.x < -0.72f || target.x > 0.72f)
			{
				if ((Vector2.Angle(arrowPoint - rootPoint, Vector2.left) >= 75f && Vector2.Angle(arrowPoint - rootPoint, Vector2.left) <= 130f))
				{
					if (target.x >= 0.72f)
					{
						target.x = 0.72f;
					}
					if (target.x <= -0.72f)
					{
						target.x = -0.72f;
					}
				}
			}
		}
		else
		{
			if (points2.Count > 1)
			{
				if (curve2 || (-arrowPoint.y + rootPoint.y > 5))
				{
					target.x = Random.Range(-0.6f, 0.6f);
					target.z = -0.7f;
					target.y = 0.6f;
					timeTravel = 0.675f;
					if (curve2)
					{
						target.z = Random.Range(-0.98f, -0.5f);
					}
					else
					{
						maxx = -1;
						minx = -1;
					}
				}
				else
				{
					target.x = Random.Range(-0.6f, 0.6f);
					target.z = -0.4f;
					target.y = 0.8f;
					timeTravel = 0.75f;
				}
			}
			else
			{
				target.x = Random.Range(-0.6f, 0.6f);
				target.z = -0.4f;
				target.y = 0.8f;
				timeTravel = 0.75f;
			}
		}
		if (points2.Count > 1) deltaX = arrowPoint.x - rootPoint.x; else deltaX = 0;
		bounced = false;
		isServe = false;
	}

	/// <summary>
	/// Picks the CPU's return: flight time is a random draw between tMin and tMax, x lies within
	/// ±0.74, and z goes deeper (-1 to -0.8) when the incoming target was past 0.73.
	/// </summary>
	private void CpuTurn()
	{
		timeTravel = Random.Range(tMin, tMax);
		if (target.z >= 0.73f)
		{
			timeTravel = tMax;
		}
		timeTravel = Random.Range(tMin, tMax);
		// Against the player's 0.7 lifted shot, x always takes the ball's side: ball x -0.3 turns
		// 0.5 into -0.5. Otherwise that happens only when the swipe moved 70 px or more sideways.
		if (target.z >= 0.68f && target.z <= 0.72f)
		{
			target.x = Random.Range(-0.74f, 0.74f);
			if (target.z >= 0.73f)
			{
				target.z = Random.Range(-1f, -0.8f);
			}
			else
			{
				target.z = Random.Range(-1f, -0.5f);
			}
			target.y = 0.8f;
			if (ball.transform.position.x * target.x < 0)
			{
				target.x *= -1;
			}
		}
		else
		{
			target.x = Random.Range(-0.74f, 0.74f);
			if (target.z >= 0.73f)
			{
				target.z = Random.Range(-1f, -0.8f);
			}
			else
			{
				target.z = Random.Range(-1f, -0.5f);
			}
			target.y = 0.8f;
			if (Mathf.Abs(deltaX) >= 70f)
			{
				if (ball.transform.position.x * target.x < 0)
				{
					target.x *= -1;
				}
			}
		}
		bounced = false;
	}
	/// <summary>
	/// CPU serve to x ±0.7625 and z -1.3 to -1.1. Flight time is 1 s minus 0.05, 0.1 or 0.15 for
	/// levels 0 to 2 and 0.2 above, and target2 is where the ball is after the first 0.2 s at that
	/// speed.
	/// </summary>
	private void CpuServe()
	{
		target.x = Random.Range(-0.7625f, 0.7625f);
		target.z = Random.Range(-1.3f, -1.1f);
		target.y = 0.8f;
		timeTravel = 1f;
		if (GameManager.instance.level == 0)
		{
			timeTravel -= 0.05f;
		}
		else if (GameManager.instance.level == 1)
		{
			timeTravel -= 0.1f;
		}
		else if (GameManager.instance.level == 2)
		{
			timeTravel -= 0.15f;
		}
		else
		{
			timeTravel -= 0.20f;
		}
		timeTravelAtServeFirstStage = 0.2f;
		velocity = BallisticVelocityBasedOnTime(target, timeTravel);
		target2 = new Vector3(ball.transform.position.x + velocity.x * timeTravelAtServeFirstStage, 0.8f, ball.transform.position.z + velocity.z * timeTravelAtServeFirstStage);
		bounced = false;
		isServe = true;
	}
	/// <summary>
	/// Perpendicular pixel distance from X to the line through A and B. When A equals B the result
	/// is 0/0, and NaN fails every &gt; test.
	/// </summary>
	public float Distance(Vector2 X, Vector2 A, Vector2 B)
	{
		return Mathf.Abs(X.x * (B.y - A.y) - X.y * (B.x - A.x) - A.x * (B.y - A.y) + A.y * (B.x - A.x)) / Mathf.Sqrt((B.y - A.y) * (B.y - A.y) + (B.x - A.x) * (B.x - A.x));
	}
	/// <summary>
	/// Both legs of a zigzag must bow: the sample half-way along each leg must lie more than 30 − 2
	/// × racket px off its chord (racket 5: 20 px). Indices arrive newest first, a &gt; b &gt; c.
	/// </summary>
	public bool LegsBulge(int a, int b, int c)
	{
		bool resultA = false, resultC = false;
		if (Distance(points[b + (a - b + 1) / 2].position, points[b].position, points[a].position) > 30f - PlayerPrefs.GetInt("racket") * 2) resultA = true;
		if (Distance(points[c + (b - c + 1) / 2].position, points[b].position, points[c].position) > 30f - PlayerPrefs.GetInt("racket") * 2) resultC = true;
		return (resultA && resultC);
	}
	public bool LegsBulge2(int a, int b, int c)
	{
		bool resultA = false, resultC = false;
		if (Distance(points2[b + (a - b + 1) / 2].position, points2[b].position, points2[a].position) > 30f - PlayerPrefs.GetInt("racket") * 2) resultA = true;
		if (Distance(points2[c + (b - c + 1) / 2].position, points2[b].position, points2[c].position) > 30f - PlayerPrefs.GetInt("racket") * 2) resultC = true;
		return (resultA && resultC);
	}
	/// <summary>
	/// Reads a zigzag ("curve") from the swipe history by walking backward from the newest sample.
	/// It skips the tail that stays within 10 px in x of the last point, finds the first turning
	/// point in x (nChange1mu), then the one before that (nChange2mu). Both legs must span at least
	/// 100 px in x and pass LegsBulge. On success it stores the pixel span in minx/maxx, which later
	/// scales spin.
	/// </summary>
	public bool CurveDetect()
	{
		curve1 = false;
		int eps = 10;
		int equalT = points.Count;
		// At most three samples cannot hold two turns.
		if (equalT <= 3) return false;
		int nChange0x = equalT - 1;
		for (; nChange0x >= 0; nChange0x--)
		{
			if (Mathf.Abs(points[nChange0x].position.x - points[equalT - 1].position.x) > eps) break;
		}
		nChange0x--;
		int nChange1mu = nChange0x - 1;
		if (nChange1mu <= 0) return false;
		int direction = 0;
		// direction 1 means the last leg moves toward smaller x.
		if (points[equalT - 1].position.x < points[nChange0x].position.x) direction = 1; else direction = -1;
		for (; nChange1mu >= 0; nChange1mu--)
		{
			if (direction == 1)
			{
				if ((points[nChange1mu].position.x < points[nChange1mu + 1].position.x)) break;
			}
			else if ((points[nChange1mu].position.x > points[nChange1mu + 1].position.x)) break;
		}
		int nChange2mu = nChange1mu - 1;
		if (nChange2mu == 0) return false;
		for (; nChange2mu >= 0; nChange2mu--)
		{
			if (direction == 1)
			{
				if (points[nChange2mu].position.x > points[nChange2mu + 1].position.x) break;
			}
			else if ((points[nChange2mu].position.x < points[nChange2mu + 1].position.x)) break;
		}
		if (nChange2mu < 0) return false;
		// Rejected if the earlier turn sits right next to the later one or either leg spans under
		// 100 px in x.
		if (nChange2mu == nChange1mu - 1 || Mathf.Abs(points[equalT - 1].position.x - points[nChange1mu].position.x) < 100 || Mathf.Abs(points[nChange2mu].position.x - points[nChange1mu].position.x) < 100) return false;
		if (!LegsBulge(nChange0x, nChange1mu, nChange2mu)) return false;
		curve1 = true;
		Ray r = camera.ScreenPointToRay(points[equalT - 1].position);
		RaycastHit hit;
		if (direction == 1)
		{
			// Example with direction 1: last x 300, earlier turn 280, middle turn 700 gives minx
			// 300 and maxx 700, a 400 px span that later yields spin 400 / 70 ≈ 5.7.
			minx = Mathf.Max(points[equalT - 1].position.x, points[nChange2mu].position.x);
			maxx = points[nChange1mu].position.x;
		}
		else
		{
			minx = Mathf.Min(points[equalT - 1].position.x, points[nChange2mu].position.x);
			maxx = points[nChange1mu].position.x;
		}


		for (int i = points.Count - 1; i >= nChange2mu; i--)
		{
			r = camera.ScreenPointToRay(points[i].position);
			Physics.Raycast(r, out hit, 100.0f, 1 << 25);
		}
		curve1 = true;
		return true;
	}

	/// <summary>
	/// Same zigzag test on points2 through camera2; it sets curve2 but writes the shared minx and
	/// maxx.
	/// </summary>
	public bool CurveDetect2()
	{
		curve2 = false;
		int eps = 10;
		int equalT = points2.Count;
		if (equalT <= 3) return false;
		int nChange0x = equalT - 1;
		for (; nChange0x >= 0; nChange0x--)
		{
			if (Mathf.Abs(points2[nChange0x].position.x - points2[equalT - 1].position.x) > eps) break;
		}
		nChange0x--;
		int nChange1mu = nChange0x - 1;
		if (nChange1mu <= 0) return false;
		int direction = 0;
		if (points2[equalT - 1].position.x < points2[nChange0x].position.x) direction = 1; else direction = -1;
		for (; nChange1mu >= 0; nChange1mu--)
		{
			if (direction == 1)
			{
				if ((points2[nChange1mu].position.x < points2[nChange1mu + 1].position.x)) break;
			}
			else if ((points2[nChange1mu].position.x > points2[nChange1mu + 1].position.x)) break;
		}
		int nChange2mu = nChange1mu - 1;
		if (nChange2mu == 0) return false;
		for (; nChange2mu >= 0; nChange2mu--)
		{
			if (direction == 1)
			{
				if (points2[nChange2mu].position.x > points2[nChange2mu + 1].position.x) break;
			}
			else if ((points2[nChange2mu].position.x < points2[nChange2mu + 1].position.x)) break;
		}
		if (nChange2mu < 0) return false;
		if (nChange2mu == nChange1mu - 1 || Mathf.Abs(points2[equalT - 1].position.x - points2[nChange1mu].position.x) < 100 || Mathf.Abs(points2[nChange2mu].position.x - points2[nChange1mu].position.x) < 100) return false;
		if (!LegsBulge2(nChange0x, nChange1mu, nChange2mu)) return false;
		curve2 = true;
		Ray r = camera2.ScreenPointToRay(points2[equalT - 1].position);
		RaycastHit hit;
		if (direction == 1)
		{
			minx = Mathf.Max(points2[equalT - 1].position.x, points2[nChange2mu].position.x);
			maxx = points2[nChange1mu].position.x;
		}
		else
		{
			minx = Mathf.Min(points2[equalT - 1].position.x, points2[nChange2mu].position.x);
			maxx = points2[nChange1mu].position.x;
		}


		for (int i = points2.Count - 1; i >= nChange2mu; i--)
		{
			r = camera2.ScreenPointToRay(points2[i].position);
			Physics.Raycast(r, out hit, 100.0f, 1 << 25);
		}
		curve2 = true;
		return true;
	}

	/// <summary>
	/// Needs at least two samples, which its callers check. fPS shows whether a curve was found.
	/// </summary>
	private void DetectDirection()
	{
		int a = points.Count;
		if (CurveDetect()) fPS.text = "Curved detected!";
		else fPS.text = "straight " + Time.time.ToString();
		rootPoint = points[a - 2].position;
		arrowPoint = points[a - 1].position;
	}
	private void DetectDirection2()
	{
		int a = points2.Count;
		if (CurveDetect2()) fPS.text = "Curved detected!";
		else fPS.text = "straight " + Time.time.ToString();
		rootPoint = points2[a - 2].position;
		arrowPoint = points2[a - 1].position;
	}

	/// <summary>
	/// Player one's serve, aimed by casting the swipe on layer 9 with z kept at 0 to 1.87. Flight
	/// time is 1 − (racket+1)/12 × 0.15, so racket 5 gives 0.925 s. target2 is where that speed
	/// carries the ball in the first 0.2 s.
	/// </summary>
	private void Serve()
	{
		superSpin = false;
		Vector3 rootPos, arrPos;
		{
			if (points.Count <= 1) { rootPos = ball.transform.position; arrPos = rootPos + Vector3.forward; }
			else
			{
				DetectDirection();
				Ray r = camera.ScreenPointToRay(rootPoint);
				RaycastHit hit;
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				rootPos = hit.point;
				r = camera.ScreenPointToRay(arrowPoint);
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				arrPos = hit.point;

			}
		}
		Physics.Raycast(rootPos, arrPos - rootPos, out RaycastHit hit2, 100.0f, 1 << 9);
		target = hit2.point;
		target.y = 0.8f;
		target.z = Mathf.Clamp(target.z, 0f, 1.87f);
		timeTravel = 1f;
		timeTravel -= ((PlayerPrefs.GetInt("racket") + 1) / 12.0f) * 0.15f;

		timeTravelAtServeFirstStage = 0.2f;
		velocity = BallisticVelocityBasedOnTime(target, timeTravel);
		target2 = new Vector3(ball.transform.position.x + velocity.x * timeTravelAtServeFirstStage, 0.8f, ball.transform.position.z + velocity.z * timeTravelAtServeFirstStage);
		isServe = true;
		bounced = false;
	}
	/// <summary>
	/// Second player's serve, cast on layer 14 with z kept at -1.33 to 0 and the same timing as
	/// Serve.
	/// </summary>
	private void Serve2()
	{
		Vector3 rootPos, arrPos;
		{
			if (points2.Count <= 1) { rootPos = ball.transform.position; arrPos = rootPos + Vector3.back; }
			else
			{
				DetectDirection2();
				Ray r = camera2.ScreenPointToRay(rootPoint);
				RaycastHit hit;
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				rootPos = hit.point;
				r = camera2.ScreenPointToRay(arrowPoint);
				Physics.Raycast(r, out hit, 100.0f, 1 << 10);
				arrPos = hit.point;

			}
		}
		Physics.Raycast(rootPos, arrPos - rootPos, out RaycastHit hit2, 100.0f, 1 << 14);
		target = hit2.point;
		target.y = 0.8f;
		target.z = Mathf.Clamp(target.z, -1.33f, 0f);
		timeTravel = 1f;
		timeTravel -= ((PlayerPrefs.GetInt("racket") + 1) / 12.0f) * 0.15f;

		timeTravelAtServeFirstStage = 0.2f;
		velocity = BallisticVelocityBasedOnTime(target, timeTravel);
		target2 = new Vector3(ball.transform.position.x + velocity.x * timeTravelAtServeFirstStage, 0.8f, ball.transform.position.z + velocity.z * timeTravelAtServeFirstStage);
		isServe = true;
		bounced = false;
	}
	/// <summary>
	/// Velocity that takes the ball from its position to target in the given time and ends at
	/// height 0.8; target.y is not used. Both branches give vy = (g t² − 2 dY) / (2t), with dY the
	/// height above 0.8. For t 0.75 and dY 0.1, vy ≈ 3.55. time must be above 0.
	/// </summary>
	public Vector3 BallisticVelocityBasedOnTime(Vector3 target, float time)
	{
		float dY = 0, gy = 0;
		dY = ball.transform.position.y - 0.76f - 0.04f;
		if (time * time * 0.5f * g <= dY)
		{
			gy = -((dY - time * time * 0.5f * g) / time);
		}
		else
		{
			gy = (time * time * g - 2.0f * dY) / (2.0f * time);
		}
		float gx = (target.x - ball.transform.position.x) / time;
		float gz = (target.z - ball.transform.position.z) / time;
		return new Vector3(gx, gy, gz);
	}
	/// <summary>
	/// Same solver, but it aims at the field target2 and measures dY from target2's height; its
	/// target parameter is not read.
	/// </summary>
	public Vector3 BallisticVelocityBasedOnTime2(Vector3 target, float time)
	{
		float dY = 0, gy = 0;
		dY = target2.y - 0.76f - 0.04f;
		if (time * time * 0.5f * g <= dY)
		{
			gy = -((dY - time * time * 0.5f * g) / time);
		}
		else
		{
			gy = (time * time * g - 2.0f * dY) / (2.0f * time);
		}
		float gx = (target2.x - ball.transform.position.x) / time;
		float gz = (target2.z - ball.transform.position.z) / time;
		return new Vector3(gx, gy, gz);
	}

	/// <summary>
	/// Restores landscape orientation and loads scene 5.
	/// </summary>
	public void QuitGame()
	{
		Screen.orientation = ScreenOrientation.LandscapeLeft;
		Application.LoadLevel(5);
	}

	/// <summary>
	/// Pays coins after a match and persists them. A win pays Bonus(racket) / 2 times 2, 3, 4, 5 or
	/// 4 for levels 0 to 4. The league's seventh round and the first match of each mode pay extra
	/// win or lose. It then advances league or tournament progress.
	/// </summary>
	public void UpdateBonus()
	{
		if (AnyoneWin() && P1Win())
		{
			if (GameManager.instance.level == 4)
			{
				scoreUpTxt.text = "Score: +250";
				GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 4;
				coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 4);
			}
			else if (GameManager.instance.level == 2)
			{
				scoreUpTxt.text = "Score: +100";
				GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 4;
				coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 4);
			}
			else if (GameManager.instance.level == 3)
			{
				scoreUpTxt.text = "Score: +150";
				GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 5;
				coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 5);
			}
			else if (GameManager.instance.level == 1)
			{
				scoreUpTxt.text = "Score: +50";
				GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 3;
				coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 3);
			}
			else
			{
				scoreUpTxt.text = "Score: +25";
				GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 2;
				coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) / 2) * 2);
			}
		}
		if (GameManager.instance.league && GameManager.instance.leagueRound == 7)
		{
			scoreUpTxt.text = "Score: +200";
			GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) * 10);
			coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")) * 10));
		}
		if (!GameManager.instance.league && !GameManager.instance.tournament && PlayerPrefs.GetInt("1stacarde") == 0)
		{
			scoreUpTxt.text = "Score: +200";
			GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")));
			coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket"))));
			infoTxt2.text = "First Acarde Match Complete!";
		}
		if (GameManager.instance.league && PlayerPrefs.GetInt("1stleague") == 0)
		{
			scoreUpTxt.text = "Score: +200";
			GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")));
			coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket"))));
			infoTxt2.text = "First League Match Complete!";
		}
		if (GameManager.instance.tournament && PlayerPrefs.GetInt("1sttournament") == 0)
		{
			scoreUpTxt.text = "Score: +200";
			GameManager.instance.coins += (GameManager.instance.Bonus(PlayerPrefs.GetInt("racket")));
			coinsUpTxt.text = "Coins: +" + GameManager.instance.format((GameManager.instance.Bonus(PlayerPrefs.GetInt("racket"))));
			infoTxt2.text = "First Tournament Match Complete!";
		}
		if (GameManager.instance.league)
		{
			UpdateLeague();
		}
		if (GameManager.instance.tournament)
		{
			UpdateTournament();
		}
		GameManager.instance.SetLong("coins", GameManager.instance.coins);
	}

	/// <summary>
	/// Advances the bracket once per match. Round 1 decides the player's slot and simulates the
	/// other three pairings (lower seed wins 40%). Round 2 fills the final and third-place slots.
	/// Later rounds set rankFinal 1 or 2 in the final, or 3 or 4 otherwise.
	/// </summary>
	public void UpdateTournament()
	{
		if (GameManager.instance.tournamentRound == 1)
		{
			if (P1Win())
			{
				tournamentcontroller.instance.r2[0] = 0;
			}
			else
			{
				tournamentcontroller.instance.r2[0] = 1;
			}
			for (int i = 1; i <= 3; i++)
			{
				if (UnityEngine.Random.Range(0f, 1f) <= 0.4f)
				{
					tournamentcontroller.instance.r2[i] = i * 2;
				}
				else
				{
					tournamentcontroller.instance.r2[i] = i * 2 + 1;
				}
			}
		}
		else if (GameManager.instance.tournamentRound == 2)
		{
			if (P1Win())
			{
				tournamentcontroller.instance.r3[0] = tournamentcontroller.instance.r2[0];
				tournamentcontroller.instance.r3[2] = tournamentcontroller.instance.r2[1];
			}
			else
			{
				tournamentcontroller.instance.r3[0] = tournamentcontroller.instance.r2[1];
				tournamentcontroller.instance.r3[2] = tournamentcontroller.instance.r2[0];
			}
			for (int i = 1; i <= 1; i++)
			{
				if (UnityEngine.Random.Range(0f, 1f) <= 0.4f)
				{
					tournamentcontroller.instance.r3[i] = tournamentcontroller.instance.r2[i * 2];
					tournamentcontroller.instance.r3[3] = tournamentcontroller.instance.r2[i * 2 + 1];
				}
				else
				{
					tournamentcontroller.instance.r3[i] = tournamentcontroller.instance.r2[i * 2 + 1];
					tournamentcontroller.instance.r3[3] = tournamentcontroller.instance.r2[i * 2];
				}
			}
		}
		else if (tournamentcontroller.instance.cs[tournamentcontroller.instance.r3[0]] == GameManager.instance.p1Country)
		{
			if (P1Win())
			{
				tournamentcontroller.instance.rankFinal = 1;
			}
			else
			{
				tournamentcontroller.instance.rankFinal = 2;
			}
		}
		else
		{
			if (P1Win())
			{
				tournamentcontroller.instance.rankFinal = 3;
			}
			else
			{
				tournamentcontroller.instance.rankFinal = 4;
			}
		}
		GameManager.instance.tournamentRound++;
	}

	/// <summary>
	/// Eight-entry round robin in which slot 1 is the player and meets a different opponent in each
	/// of rounds 1 to 7. The round counter advances and is saved even past round 7.
	/// </summary>
	public void UpdateLeague()
	{
		switch (GameManager.instance.leagueRound)
		{
			case 1:
				UpScoreLeagueMatch(1, 5);
				UpScoreLeagueMatch(2, 6);
				UpScoreLeagueMatch(3, 7);
				UpScoreLeagueMatch(4, 8);
				break;
			case 2:
				UpScoreLeagueMatch(1, 2);
				UpScoreLeagueMatch(3, 5);
				UpScoreLeagueMatch(4, 6);
				UpScoreLeagueMatch(8, 7);
				break;
			case 3:
				UpScoreLeagueMatch(1, 3);
				UpScoreLeagueMatch(4, 2);
				UpScoreLeagueMatch(8, 5);
				UpScoreLeagueMatch(7, 6);
				break;
			case 4:
				UpScoreLeagueMatch(1, 4);
				UpScoreLeagueMatch(8, 3);
				UpScoreLeagueMatch(2, 7);
				UpScoreLeagueMatch(6, 5);
				break;
			case 5:
				UpScoreLeagueMatch(1, 8);
				UpScoreLeagueMatch(7, 4);
				UpScoreLeagueMatch(6, 3);
				UpScoreLeagueMatch(5, 2);
				break;
			case 6:
				UpScoreLeagueMatch(1, 7);
				UpScoreLeagueMatch(8, 6);
				UpScoreLeagueMatch(3, 2);
				UpScoreLeagueMatch(4, 5);
				break;
			case 7:
				UpScoreLeagueMatch(1, 6);
				UpScoreLeagueMatch(5, 7);
				UpScoreLeagueMatch(3, 4);
				UpScoreLeagueMatch(2, 8);
				break;
		}
		GameManager.instance.leagueRound++;
		PlayerPrefs.SetInt("leagueRound", GameManager.instance.leagueRound);
	}

	/// <summary>
	/// Slot 1 books the real score; other pairs are simulated. The side with more wins takes the
	/// match 70% of the time and ties go 50/50; the winner gets 11 points and the loser 0 to 8.
	/// </summary>
	public void UpScoreLeagueMatch(int a, int b)
	{
		if (a == 1)
		{
			if (P1Win())
			{
				PlayerPrefs.SetInt("p1Score", PlayerPrefs.GetInt("p1Score") + p1Score);
				PlayerPrefs.SetInt("p1Win", PlayerPrefs.GetInt("p1Win") + 1);
				PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + cpuScore);
			}
			else
			{
				PlayerPrefs.SetInt("p1Score", PlayerPrefs.GetInt("p1Score") + p1Score);
				PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + cpuScore);
				PlayerPrefs.SetInt("p" + b.ToString() + "Win", PlayerPrefs.GetInt("p" + b.ToString() + "Win") + 1);
			}
		}
		else
		{
			if (PlayerPrefs.GetInt("p" + a.ToString() + "Win") > PlayerPrefs.GetInt("p" + b.ToString() + "Win"))
			{
				if (Random.Range(0f, 1f) > 0.3f)
				{
					PlayerPrefs.SetInt("p" + a.ToString() + "Score", PlayerPrefs.GetInt("p" + a.ToString() + "Score") + 11);
					PlayerPrefs.SetInt("p" + a.ToString() + "Win", PlayerPrefs.GetInt("p" + a.ToString() + "Win") + 1);
					PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + Random.Range(0, 9));
				}
				else
				{
					PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + 11);
					PlayerPrefs.SetInt("p" + b.ToString() + "Win", PlayerPrefs.GetInt("p" + b.ToString() + "Win") + 1);
					PlayerPrefs.SetInt("p" + a.ToString() + "Score", PlayerPrefs.GetInt("p" + a.ToString() + "Score") + Random.Range(0, 9));
				}
			}
			else if (PlayerPrefs.GetInt("p" + a.ToString() + "Win") < PlayerPrefs.GetInt("p" + b.ToString() + "Win"))
			{
				if (Random.Range(0f, 1f) < 0.3f)
				{
					PlayerPrefs.SetInt("p" + a.ToString() + "Score", PlayerPrefs.GetInt("p" + a.ToString() + "Score") + 11);
					PlayerPrefs.SetInt("p" + a.ToString() + "Win", PlayerPrefs.GetInt("p" + a.ToString() + "Win") + 1);
					PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + Random.Range(0, 9));
				}
				else
				{
					PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + 11);
					PlayerPrefs.SetInt("p" + b.ToString() + "Win", PlayerPrefs.GetInt("p" + b.ToString() + "Win") + 1);
					PlayerPrefs.SetInt("p" + a.ToString() + "Score", PlayerPrefs.GetInt("p" + a.ToString() + "Score") + Random.Range(0, 9));
				}
			}
			else
			{
				if (Random.Range(0f, 1f) >= 0.5f)
				{
					PlayerPrefs.SetInt("p" + a.ToString() + "Score", PlayerPrefs.GetInt("p" + a.ToString() + "Score") + 11);
					PlayerPrefs.SetInt("p" + a.ToString() + "Win", PlayerPrefs.GetInt("p" + a.ToString() + "Win") + 1);
					PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + Random.Range(0, 9));
				}
				else
				{
					PlayerPrefs.SetInt("p" + b.ToString() + "Score", PlayerPrefs.GetInt("p" + b.ToString() + "Score") + 11);
					PlayerPrefs.SetInt("p" + b.ToString() + "Win", PlayerPrefs.GetInt("p" + b.ToString() + "Win") + 1);
					PlayerPrefs.SetInt("p" + a.ToString() + "Score", PlayerPrefs.GetInt("p" + a.ToString() + "Score") + Random.Range(0, 9));
				}
			}
		}
	}

	/// <summary>
	/// 11 with the opponent below 11, or beyond 11 with a lead of two.
	/// </summary>
	public bool P1Win()
	{
		if (p1Score == 11 && cpuScore < 11) return true;
		if (p1Score - cpuScore >= 2 && p1Score > 11) return true;
		return false;
	}
	/// <summary>
	/// 11-10 is not a finish, though P1Win already returns true there; past 10-all a side needs
	/// more than 11 and a two-point lead, so 12-10 ends.
	/// </summary>
	public bool AnyoneWin()
	{
		if (p1Score == 11 && cpuScore < 10) return true;
		if (p1Score - cpuScore >= 2 && p1Score > 11) return true;
		if (cpuScore == 11 && p1Score < 10) return true;
		if (cpuScore - p1Score >= 2 && cpuScore > 11) return true;
		return false;
	}

	/// <summary>
	/// Animates the level bar. Its x is width × (score − cap) / cap, with cap taken from
	/// scorePerLevels for the current level, so it stays negative until the cap: width 400, cap
	/// 1000, score 250 give -300. The bonus follows the level, 200 for first matches and a finished
	/// league, and sets the first-match flags.
	/// </summary>
	IEnumerator UpScoreCo()
	{
		imageScoreUp.GetComponent<RectTransform>().localPosition = new Vector3(imageScoreUp.GetComponent<RectTransform>().rect.width * (GameManager.instance.score - GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1]) / GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1],
		imageScoreUp.GetComponent<RectTransform>().localRotation.y, imageScoreUp.GetComponent<RectTransform>().localRotation.z);

		yield return new WaitForSeconds(0.5f);
		int bonus;
		if (GameManager.instance.level == 0)
		{
			bonus = 25;
		}
		else if (GameManager.instance.level == 1)
		{
			bonus = 50;
		}
		else if (GameManager.instance.level == 2)
		{
			bonus = 100;
		}
		else if (GameManager.instance.level == 3)
		{
			bonus = 150;
		}
		else
		{
			bonus = 250;
		}
		if (GameManager.instance.league && GameManager.instance.leagueRound >= 8)
		{
			bonus = 200;
		}

		if (!GameManager.instance.league && !GameManager.instance.tournament && PlayerPrefs.GetInt("1stacarde") == 0)
		{
			bonus = 200;
			PlayerPrefs.SetInt("1stacarde", 1);
		}
		if (GameManager.instance.league && PlayerPrefs.GetInt("1stleague") == 0)
		{
			bonus = 200;
			PlayerPrefs.SetInt("1stleague", 1);
		}
		if (GameManager.instance.tournament && PlayerPrefs.GetInt("1sttournament") == 0)
		{
			bonus = 200;
			PlayerPrefs.SetInt("1sttournament", 1);
		}
		levelingUpPanel.gameObject.SetActive(true);

		//Get Bonus

		yield return new WaitForSeconds(0.2f);
		PlayerPrefs.SetInt("total", PlayerPrefs.GetInt("total") + bonus);
		float x0 = imageScoreUp.GetComponent<RectTransform>().rect.width * (GameManager.instance.score - GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1]) / GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1];
		AudioManager.instance.RiseBar();
		if (bonus + GameManager.instance.score < GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1])
		{
			float x1 = imageScoreUp.GetComponent<RectTransform>().rect.width * (GameManager.instance.score + bonus - GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1]) / GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1];
			float delta = (x1 - x0) / 10;
			// The bar moves in 10 steps of 0.03 s.
			for (int i = 1; i <= 10; i++)
			{
				x0 += delta;
				imageScoreUp.GetComponent<RectTransform>().localPosition = new Vector3(x0, imageScoreUp.GetComponent<RectTransform>().localPosition.y, imageScoreUp.GetComponent<RectTransform>().localPosition.z);
				yield return new WaitForSeconds(0.03f);
			}
		}
		else
		{
			float x1 = imageScoreUp.GetComponent<RectTransform>().rect.width * (GameManager.instance.score + bonus - GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1]) / GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1];
			float delta = (x1 - x0) / 10;
			for (int i = 1; i <= 10; i++)
			{
				x0 += delta;
				if (x0 >= 0 && GameManager.instance.score + bonus >= GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1])
				{
					// Crossing zero with enough points left means a level-up: the bar wraps back by
					// one width, that level's cap is taken out of the bonus, and the new level is saved.
					x0 = imageScoreUp.GetComponent<RectTransform>().rect.width * -1 + x0;
					bonus -= GameManager.instance.scorePerLevels[GameManager.instance.profileLevel - 1];
					GameManager.instance.profileLevel++;
					PlayerPrefs.SetInt("profileLevel", GameManager.instance.profileLevel);
				}
				imageScoreUp.GetComponent<RectTransform>().localPosition = new Vector3(x0, imageScoreUp.GetComponent<RectTransform>().localPosition.y, imageScoreUp.GetComponent<RectTransform>().localPosition.z);
				yield return new WaitForSeconds(0.03f);
			}
		}


		yield return new WaitForSeconds(1.5f);
		par1.gameObject.SetActive(true);
		AudioManager.instance.Firework();
		// Level-ups already took their caps from bonus, so score 900 with cap 1000 and bonus 250
		// ends at 150 on the next level.
		GameManager.instance.score += bonus;
		PlayerPrefs.SetInt("score", GameManager.instance.score);
	}

	IEnumerator cpuCelebrate()
	{
		yield break;
	}

	/// <summary>
	/// Ends the CPU's 0.5 s pause before it may serve.
	/// </summary>
	IEnumerator RelaxCpu()
	{
		yield return new WaitForSeconds(0.5f);
		didCpuRelax = true;
	}
	/// <summary>
	/// True while the ball falls through the band 0.5 to 0.767 high over the area x ±0.817, z
	/// ±1.395. Turning its vertical speed upward makes later steps return false, so each contact is
	/// handled once.
	/// </summary>
	private bool isGonnaBounce()
	{
		if (ball.GetComponent<MyRigidBody>().v3Average.y > 0)
		{
			return false;
		}
		if (ball.transform.position.y <= 0.767f)
		{
			if (ball.transform.position.x >= -0.81700003f)
			{
				if (ball.transform.position.x <= 0.81700003f)
				{
					if (ball.transform.position.z >= -1.395f)
					{
						if (ball.transform.position.z <= 1.395f)
						{
							if (ball.transform.position.y >= 0.5f)
							{
								return true;
							}
						}
					}
				}
			}
		}
		return false;
	}
}

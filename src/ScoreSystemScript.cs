/*
 * Keeps the score, note streak, multiplier, performance rating and mix power meter for one song.
 * HitNote, MissedNote and ScoreSustain update the totals, stats and song volume. Update watches
 * the mix power key, starts mix power and drains the meter. GamePerformanceRatingMeter maps the
 * rating to 0..1; when the rating falls too low it broadcasts GameOver, which also halts this
 * Update. SetResultScoreArray must size the per-note results before HitNote writes to them.
 */
using UnityEngine;

public class ScoreSystemScript : MonoBehaviour {
	private StatUpdateScript statUpdateScript;
	private AudioControl audioControl;
	public bool mixPowerIsOn;
	private bool canDoMixPower;
	private float mixPowerStartTime;
	private int mixPowerDeploymentCount;
	public int numMixPowerNote;
	public int curMixPowerCollect;
	public int curMixPowerUnit;

	private int startMixPowerUnit;
	public int maxMixPowerMeter = 4;
	public int decreaseMixPowerUnit = 16;
	public int increaseMixPowerUnit = 10;
	private float decreaseMixPowerInterval = 0.2f;
	public int mixPowerLevel;

	public int totalScore;
	public int curStreak;
	private int curMultiplyer=1;
	public int numMissingNote;
	public bool makeMultiGream;
	
	/// <summary>
	/// Indexed by difficultyLevel, 0 to 4. Points and chordScore are indexed by accuracy and chord
	/// count, 0 to 3.
	/// </summary>
	private float[] difficultyMultiplyer = new float[]{1,1,1.5f,2f,2f}; 
	private float[] Points = new float[]{75,83,91f,100f};
	private float[] chordScore = new float[]{1,1.2f,1.4f,1.6f};
	private float[] sustainScoreValue = new float[]{3f,4f,5f,5f,5f};
	private int CHEER_THRESHOLD = 10;

	public float performanceRating = 0f;
	private float GAMEOVER_THRESHOLD = -0.9f;
	public static  float FAIL_WARNING_THRESHOLD = 0.3f;
	private float[] performanceRatingNegativeImpacts = new float[]{-0.6f,-0.7f,-1.4f,-2f,-3f};
	/// <summary>
	/// Weight of each new sample in the rating's moving average, per difficulty. A smaller value
	/// makes the rating move more slowly.
	/// </summary>
	private float[] performancePassFilter = new float[]{0.02f,0.018f,0.02f,0.01f,0.005f};
	
	public int [] resultScoreArray;
	public int numOfObjectNote;
	public int longestStreak;
	public int hitNoteCount;//for percentage
	
	private bool isGameOver = false;
	private bool isPause = false;
	
	public int numOfKeyPressed;
	private GameManageScript gameManageScript;
	private GameDataScript gameDataScript;
	private MixPowerControlScript mixPowerControlScript;
	private	HUDDrawScript				hudDrawScript;
	private float sustainScoreTolerance = 0.05f;
	private int totalSustainPoint;
	private KeyCode keyCode;
	public MotionBlur motionBlur;
	public KeyPressScript [] keyPressScript;
	
	
	void Start () {
		keyCode = Setting.MappedKeyCodes[8];
		statUpdateScript = (StatUpdateScript) FindObjectOfType(typeof(StatUpdateScript));
		audioControl = (AudioControl) FindObjectOfType(typeof(AudioControl));
		gameDataScript = (GameDataScript) FindObjectOfType(typeof(GameDataScript));
		gameManageScript = (GameManageScript) FindObjectOfType(typeof(GameManageScript));
		mixPowerControlScript = (MixPowerControlScript) FindObjectOfType(typeof(MixPowerControlScript));
		hudDrawScript = (HUDDrawScript) FindObjectOfType(typeof(HUDDrawScript));
		ResetGame();
	}
	
	public void SetMixPowerValue(int num)
	{
		numMixPowerNote = num;
	}
	
	public void ResetGame()
	{
		totalScore = 0;
		curStreak = 0;
		numMissingNote = 0;
		mixPowerIsOn = false;
		canDoMixPower = false;
		mixPowerDeploymentCount = 0;
		longestStreak = 0;
		hitNoteCount = 0;
		numOfKeyPressed = 0;
		performanceRating = 0f;
		isGameOver = false;
		isPause = false;
		// Resets only up to numOfObjectNote, so the array must already exist. A value of -1 marks
		// a note that was not hit.
		for (int i = 0; i < numOfObjectNote; i++)
			resultScoreArray[i] = -1;
		
	}
	
	public void SetResultScoreArray(int numArray)
	{
		if (numArray == 0) return;
		numOfObjectNote = numArray;
		resultScoreArray = new int[numArray];
		for (int i = 0; i < numArray; i++)
			resultScoreArray[i] = -1;
	}
	
	public float GamePerformanceRatingMeter()
	{
		// At or below -0.9 the game ends, unless quick play with no fail is on, which returns 0.5
		// instead.
		if (performanceRating <= GAMEOVER_THRESHOLD)
		{
			
			if (gameDataScript.IsQuickPlay && gameDataScript.QuickPlayNoFail)
				return 0.5f;
			
			// This object also receives the broadcast GameOver, which sets isGameOver, so the
			// broadcast goes out only once.
			if (!isGameOver)
			{
				GameObject[] gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
				foreach (GameObject gb in gameObjects) {
					gb.SendMessage("GameOver", true, SendMessageOptions.DontRequireReceiver);
				}
			}
			return 0f;
		}
		
		// Maps -1..1 to 0..1: a rating of 0 gives 0.5, and -0.4 gives 0.3, the fail warning level.
		return Mathf.Clamp01((performanceRating+1)/2.0f);
	}
	public bool CanDoMixPower()
	{
		canDoMixPower = false;
		// This is integer division, so at least decreaseMixPowerUnit units are needed (16 by
		// default).
		if (curMixPowerUnit/decreaseMixPowerUnit >= 1) //if have at least 1
			canDoMixPower = true;
		return canDoMixPower;
	}
	
	public int GetCurMutiplyer()
	{
		int newMulti = 0;
		
		// Adds one step per 11 notes of streak, capped at 5 and doubled under mix power. A streak
		// of 25 gives 3, or 6 with mix power.
		newMulti = curStreak / 11 + 1;
		if (newMulti > 5)
			newMulti = 5;
		
		if (mixPowerIsOn)
			newMulti *= 2;
		
		// Only a rise counts as an earned multiplier. The stored value updates on each call, so
		// each rise is reported once.
		if (newMulti > curMultiplyer)
		{
			makeMultiGream = true;
			statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_MULTIPLIERS_EARNED, StatUpdateScript.ACTION.INCREMENT, 1, false);
		}
		
		curMultiplyer = newMulti;
		
		return newMulti;
	}
	
	public void HitNote(int noteID, float noteDeviationFromPerfect, int accuracy, int numChord, bool isMixPower, int keyIndex)
	{
		if (isMixPower)
		{
			curMixPowerCollect++;

			//setup mixPower chip partical info
			int curMixCollectmod = curMixPowerCollect % 11;
			// Remainders 1 to 10 of the mix power note count show chips 0 to 9; at multiples of 11
			// no chip is shown.
			if (curMixCollectmod > 0)
				hudDrawScript.CreateMixChipParticle(curMixCollectmod-1);
		}
		
		curStreak++;

		if ( curStreak % 50 == 0 && curStreak > 0)
			hudDrawScript.SetMessage(HUDDrawScript.MESSAGE_TYPE.STREAK, curStreak);
		
		//setup multiplyer chip partical info
		int curMulmod = curStreak % 11;
		if (curMulmod > 0)
			hudDrawScript.CreateMultiChipParticle(curMulmod-1);
		
		if (curStreak > longestStreak)
		{
			longestStreak = curStreak;	
			statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.MAX_NOTE_STREAK, StatUpdateScript.ACTION.SET, longestStreak, false);
		}
		
		resultScoreArray[noteID] = accuracy;
		hitNoteCount++;
		
		updatePerformanceRating(noteDeviationFromPerfect);
		
		if (gameDataScript.SongDucking)
		{
			// Song volume is the rating plus 0.5, so at -0.5 or lower the song is silent.
			float newVal = Mathf.Clamp(performanceRating + 0.5f, 0f, 1f);
			audioControl.SetVolume((int)AudioControl.SOUNDS.SOUND_SONG,newVal);
		}
		// Example: multiplier 3, difficulty 2 (1.5), accuracy 3 (100) and numChord 1 (1.2) give
		// 540.
		int curScore = (int)(GetCurMutiplyer() * difficultyMultiplyer[gameDataScript.difficultyLevel] * Points[accuracy] * chordScore[numChord]);
		totalScore += curScore;
		statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_POINTS_EARNED, StatUpdateScript.ACTION.INCREMENT, curScore, false);
	}
	
	public void MissedNote(bool playAudio)
	{
		if (gameManageScript.gameState != GameManageScript.GAME_STATE.PLAY_GAME)
			return;
		
		curStreak = 0;
		updatePerformanceRating(performanceRatingNegativeImpacts[gameDataScript.difficultyLevel]);
		if (gameDataScript.SongDucking)
		{
			float newVal = Mathf.Clamp(performanceRating + 0.5f, 0f, 1f);
			audioControl.SetVolume((int)AudioControl.SOUNDS.SOUND_SONG,newVal);
		}
		if (playAudio)
			audioControl.ForcePlaySound((int)AudioControl.SOUNDS.SOUND_MISS); 
	}
	
	void updatePerformanceRating(float newVal)
	{
		float m = 1f;
		float val;
		if ( newVal > 0f)
		{
			// A hit is worth 0.4 plus 0.6 times the input, doubled under mix power and raised up
			// to 35% as the streak nears 80. An input of 0.5 at streak 40 gives 0.7 × 1.175 ≈
			// 0.82.
			m = (mixPowerIsOn)? 2f: 1f;
			m*=  (curStreak >80f) ? 1.35f : 1f+ 0.35f* (curStreak / 80f);
			val = (0.4f+0.6f*newVal) * m;
		}
		else
		{
			// With a negative rating, a penalty is scaled by 1 minus the rating, so a rating of
			// -0.5 makes it 1.5 times stronger. An input of exactly 0 lands here and only decays
			// the rating.
			m = (performanceRating < 0f)? 1f+ performanceRating/-1f : 1f;
			val = newVal*m;
		}
		// With filter 0.02 and a rating of 0, a value of 0.82 moves the rating to about 0.016.
		performanceRating = performanceRating *(1-performancePassFilter[gameDataScript.difficultyLevel])+performancePassFilter[gameDataScript.difficultyLevel] * val;
		
	}
	
	public void ScoreSustain(float timeDifference, SustainScript susScript)
	{
		// A hold time of 0 marks a new sustain, so its point total restarts.
		if (susScript.totalTimeUserHeldKey == 0)
			totalSustainPoint = 0;
		
		float mulPoints;
		// Within 0.05 seconds the tick scores in full; otherwise the share depends on the hold
		// time relative to the sustain length.
		if (timeDifference < sustainScoreTolerance)
			mulPoints = 1f;
		else if (susScript.totalTimeUserHeldKey > susScript.sustainDuration)
			mulPoints = (susScript.sustainDuration - timeDifference)/susScript.sustainDuration;
		else
			mulPoints = susScript.totalTimeUserHeldKey/susScript.sustainDuration;
		
		// Base points are truncated before the multiplier: 0.7 × 5 = 3.5 becomes 3, then 6 at
		// multiplier 2.
		int points = (int)(mulPoints * sustainScoreValue[gameDataScript.difficultyLevel]) * GetCurMutiplyer();
		totalScore += points;
		totalSustainPoint += points;
	}
	public void ScoreSustain(SustainScript susScript)
	{
		statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_POINTS_EARNED, StatUpdateScript.ACTION.INCREMENT, totalSustainPoint, false);
	}
	
	
	//---------------------mix power
	private void StartMixPower()
	{
		mixPowerIsOn = true;
		mixPowerStartTime = Time.time;
		//start mix power animation
		mixPowerLevel = curMixPowerUnit/decreaseMixPowerUnit - 1;
		mixPowerControlScript.DoMixPower(mixPowerLevel);
		for (int i = 0; i < keyPressScript.Length; i++) {
			keyPressScript[i].DoMixPower(mixPowerLevel);
		}
		
		mixPowerDeploymentCount++;
	}
	
	public int GetAccuracy()
	{
		if (numOfKeyPressed == 0) return 0;
		return (int)(((float)hitNoteCount/(float)(numOfKeyPressed + numMissingNote))*100);
	}
	
	public bool achievementCriteriaMet(ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS a)
	{
		switch(a)
		{
		case ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.EXPERT_BADASSERY:
			if (GetAccuracy() >= 95 && mixPowerDeploymentCount > 0 && longestStreak >= 250 && gameDataScript.difficultyLevel == 3)
			{
				return true;
			}
			return false;
			
		case ThirdPartyCommunityDataInterfaceScript.ACHIEVEMENTS.CONTROL_SCHEME:
			
			if (gameDataScript.difficultyLevel != 2 && gameDataScript.difficultyLevel != 3)
				return false;
			
			int match = 0;
			// Each mapping to W, A, S or D adds one, and exactly four such mappings pass.
			for (int i = 0; i < Setting.MappedKeyCodes.Length; i++)
			{
				if (Setting.MappedKeyCodes[i] == KeyCode.W)
					match ++;
				else if (Setting.MappedKeyCodes[i] == KeyCode.A)
					match ++;
				else if (Setting.MappedKeyCodes[i] == KeyCode.S)
					match ++;
				else if (Setting.MappedKeyCodes[i] == KeyCode.D)
					match ++;
			}
			
			if (match == 4)
				return true;
			return false;

				
			default:
				return false;
		}
	}
	
	void Update () {
		if (isGameOver || isPause) return;
		if (Input.GetKeyDown(keyCode) && CanDoMixPower() && mixPowerIsOn == false)
		{
			// The starting meter is kept so the blur can fall from 1 toward 0 as units drain.
			startMixPowerUnit = curMixPowerUnit;
			curMixPowerCollect = 0;
			hudDrawScript.healthBaseGleam.enabled = true;
			hudDrawScript.curNumHealthBaseGleam = 0;
			hudDrawScript.startHealthBaseAnimTime = Time.time;
			StartMixPower();

			//NOT MANDITORY ACHIEVEMENT
			statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_FOCUS_POWER_DEPLOYED, StatUpdateScript.ACTION.INCREMENT, 1, false );
			if (GamePerformanceRatingMeter() <= FAIL_WARNING_THRESHOLD)
				statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TIMES_FOCUS_POWER_DEPLOYED_WHEN_FAILING, StatUpdateScript.ACTION.INCREMENT, 1, false );
			
		}
		if (mixPowerIsOn)
		{
			float curMixPowerTime = Time.time - mixPowerStartTime;
			// One unit drains every 0.2 seconds, with mixPowerStartTime reused as the tick clock.
			// 32 units last about 6.4 seconds, with blur stepping 31/32, 30/32 and so on.
			if ( curMixPowerTime > decreaseMixPowerInterval )
			{
				curMixPowerUnit --;
				motionBlur.blurAmount = (float)curMixPowerUnit/(float)startMixPowerUnit;
				mixPowerStartTime = Time.time;	
				if (curMixPowerUnit <= 0)
				{
					curMixPowerUnit = 0;
					mixPowerIsOn = false;
					mixPowerControlScript.StopMixPower();
				}
			}
			
		}
	}

	void GameOver(bool failed)
	{
		isGameOver = true;
	}
	public void DidPause(bool pause)
	{
		isPause = pause;
	}
}

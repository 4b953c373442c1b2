/*
 * Handles one coloured lane's hit button: LEDType picks the lane's note and sustain arrays and two
 * keys from Setting.MappedKeyCodes. Each Update first marks sustains whose status became MISSED
 * and animates the button while a press is open. On key down it scores the first note inside the
 * hit window and starts any sustain in the target zone. On key up it cancels sustains and scores a
 * miss for a press that hit nothing. A press also ends when 0.2 s pass without a sustain, or when
 * the held sustain leaves the zone. Note status lives in GameManageScript's shared arrays, which
 * LEDScript also writes.
 */
using UnityEngine;

public class KeyPressScript : MonoBehaviour {
        /// <summary>
        /// Seconds a press stays open without a hit or a sustain before the miss check ends it.
        /// </summary>
        static float keypressInterval = 0.2f;
        StatUpdateScript    statUpdateScript;
        GameObject		    gameLevelObject;
        AudioControl	    audioControl;
        GameManageScript    gameManageScript;
        public int			LEDType; // red, blue, green, yellow
        int					mainNoteID;
        public string[]		keyValue;
        public int			keyIndex;
        float				requiredAccuracyToScoreNote;
        /// <summary>
        /// True from key down until key up or the miss check ends the press; it drives the button
        /// animation.
        /// </summary>
        bool				keyPressed;
        Transform			hitButton;
        Material			hitMaterial;
        Vector3				orgHitButtonPosition;
        bool				sustaining;
        public float		bounceUpperHeightOffsetFromOriginal;
        public float		bounceLowerHeightOffsetFromOriginal;
        public ParticleEmitter[] hitParticle;
        public ParticleEmitter	hitParticle2;
        public ParticleEmitter	sustainParticle;
        Renderer			sustainTopAnimationMaterial;
        float				initialBounceTime = 0.2f;
        float				oscillationTime = 0.1f;
        /// <summary>
        /// The sustain whose parent note this press scored; it earns sustain score each frame while
        /// the key is held.
        /// </summary>
        SustainScript		activeScoringSustain;
        public GameObject	sustainTopAnimation;
        public GameObject	sustainTargetAnimationMask;
        public Material[]	hitTextures_mixPower;
        public Material[]	hitTextures_colored;
        public Material[]	hitTextures_mixPowerNote;
        Color				orgEmissiveColor;
        Color[]				emissiveColors;
        /// <summary>
        /// The time the open press started or last scored a note; -1 when no press is open.
        /// </summary>
        float				keypressedTime;
        ScoreSystemScript	scoreSystemScript;
        /// <summary>
        /// Whether the current press scored a note, which decides whether ending the press counts
        /// as a miss.
        /// </summary>
        bool				isHitNote;
        bool				isGameOver;
        bool				isPause;
        KeyCode				keyCode1;
        KeyCode				keyCode2;
        public Renderer[]	missTrackMasks;
        GameObject[]		activeLEDs;
        GameObject[]		activeSustains;
        Color[]				mixPowerNoteColors;
        Color[]				mixPowerEmisColors;
        Color[]				sustainTopColors;
        int					mixPowerLevel;
        bool				mixPowerOn;
        LEDScript			ledScript;
        /// <summary>
        /// The last sustain started in the target zone; the miss check watches whether it leaves
        /// the zone.
        /// </summary>
        SustainScript		currentSustainScript;
	
        void Start () {
            gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
            scoreSystemScript = (ScoreSystemScript)FindObjectOfType(typeof(ScoreSystemScript));
            statUpdateScript = (StatUpdateScript)FindObjectOfType(typeof(StatUpdateScript));
            audioControl = (AudioControl)FindObjectOfType(typeof(AudioControl));
            requiredAccuracyToScoreNote = gameManageScript.get_REQUIRED_ACCURACY_TO_SCORE();
            // The lane's two keys sit at LEDType and LEDType + 4, so the mapping needs at least
            // LEDType + 5 entries.
            keyCode1 = Setting.MappedKeyCodes[LEDType];
            keyCode2 = Setting.MappedKeyCodes[LEDType + 4];
            hitButton = transform;
            orgHitButtonPosition = hitButton.position;
            // Reading renderer.material gives this button its own material instance, which
            // OnApplicationQuit destroys.
            hitMaterial = renderer.material;
            orgEmissiveColor = hitMaterial.GetColor("_Emission");
            sustainTopAnimationMaterial = sustainTopAnimation.renderer;
            emissiveColors = new Color[] {Color.red, Color.blue, Color.green, Color.yellow};
            // Both names refer to one array, ordered opposite to emissiveColors, so index 3 -
            // LEDType yields the lane's own colour. For example, LEDType 0 gives index 3, which is
            // red.
            mixPowerEmisColors = sustainTopColors = new Color[] {Color.yellow, Color.green, Color.blue, Color.red};
            clearSustainVariables();
        }
	
        void OnApplicationQuit(){
            if( hitMaterial)
                Destroy(hitMaterial);
        }
	
        /// <summary>
        /// Turns off the held-sustain visuals and the sustaining flag that the miss check relies
        /// on.
        /// </summary>
        void clearSustainVariables() {
            sustaining = false;
            sustainParticle.emit = false;
            sustainTopAnimationMaterial.enabled = false;
            sustainTargetAnimationMask.renderer.enabled = false;
        }
	
        void setSustainObjectMissed(SustainScript script) {
            clearSustainVariables();
            script.SetMissed ();
        }
	
        /// <summary>
        /// Copies the mask template at its place and gives the copy the distance the sustain still
        /// had to travel.
        /// </summary>
        void spawnTargetAreaMask(float distToTravel) {
            GameObject mask = (GameObject)Instantiate (sustainTargetAnimationMask, sustainTargetAnimationMask.transform.position, sustainTargetAnimationMask.transform.rotation);
            mask.renderer.enabled = true;
            TargetZoneMaskScript maskScript = mask.GetComponent("TargetZoneMaskScript") as TargetZoneMaskScript;
            maskScript.distanceToTravel = distToTravel;
        }
	
        void reloadObjectsIfNecessary() {
            if( GameManageScript.needToReloadActiveLEDs)
                gameManageScript.reloadActiveLEDs();
            if( GameManageScript.needToReloadActiveSustains)
                gameManageScript.reloadActiveSustains();
        }
	
        public void DoMixPower(int level) {
            mixPowerOn = true;
            mixPowerLevel = level;
            // level indexes a four-colour array, so it must be 0 to 3.
            hitMaterial.SetColor("_Emission", mixPowerEmisColors[level]);
        }
	
        public void StopMixPower() {
            mixPowerOn = false;
            // Returns to the lane colour from the reversed table, not to orgEmissiveColor.
            hitMaterial.SetColor("_Emission", mixPowerEmisColors[3 - LEDType]);
        }
	
        void Update () {
            if( isGameOver || isPause )
                return;
			
            // Reads the lane's current arrays from GameManageScript's static fields on every
            // frame.
            switch(LEDType) {
            case 0 :
                activeLEDs = GameManageScript.activeRED_LEDs;
                activeSustains = GameManageScript.activeRED_Sustains;
                break;
            case 1 :
                activeLEDs = GameManageScript.activeBLUE_LEDs;
                activeSustains = GameManageScript.activeBLUE_Sustains;
                break;
            case 2 :
                activeLEDs = GameManageScript.activeGREEN_LEDs;
                activeSustains = GameManageScript.activeGREEN_Sustains;
                break;
            case 3 :
                activeLEDs = GameManageScript.activeYELLOW_LEDs;
                activeSustains = GameManageScript.activeYELLOW_Sustains;
                break;
            }
			
            // Update Sustains
            if( null != activeSustains ) {
                for(int i=0;i<activeSustains.Length;i++) {
                    if( null == activeSustains[i]) continue;
                    SustainScript sustainScript = (SustainScript)activeSustains[i].GetComponent("SustainScript");
                    // LEDScript sets its parent's status to MISSED when an unhit note leaves the
                    // window; the sustain tied to that index is marked missed here.
                    if( (int)GameManageScript.NOTE_OBJECT_STATUS.MISSED == gameManageScript.spawnedNoteObjectStatus[sustainScript.getGameObjectArrayIndex()]) {
                        setSustainObjectMissed(sustainScript);
                    }
                }
            }
			
            if( keyPressed) {
                // With mix power on, emissiveColors[3 - mixPowerLevel] is the same colour as the
                // mixPowerEmisColors[mixPowerLevel] used when the key is released. For example,
                // level 0 gives yellow in both.
                if(scoreSystemScript.mixPowerIsOn)
                    hitMaterial.SetColor("_Emission", emissiveColors[3-mixPowerLevel]);
                else
                    hitMaterial.SetColor("_Emission", emissiveColors[LEDType]);
                // Bounce: the button is raised for the first 0.1 s, lowered until 0.2 s, then
                // alternates between rest and raised every 0.1 s. At 0.35 s, 150 ms / 100 = 1 is
                // odd, so it is raised. The last phase is reached only while sustaining, because
                // the miss check ends other presses after 0.2 s.
                float passedTime = Time.time - keypressedTime;
                if( passedTime < initialBounceTime / 2.0f) {
                    hitButton.position = new Vector3(orgHitButtonPosition.x, orgHitButtonPosition.y + bounceUpperHeightOffsetFromOriginal, orgHitButtonPosition.z);
                }
                else
                if( passedTime < initialBounceTime) {
                    hitButton.position = new Vector3(orgHitButtonPosition.x, orgHitButtonPosition.y - bounceLowerHeightOffsetFromOriginal, orgHitButtonPosition.z);
                }
                else {
                    passedTime -= initialBounceTime;
                    passedTime *= 1000;
                    if( ((int)passedTime / (int)(oscillationTime * 1000)) % 2 == 0)
                        hitButton.position = new Vector3(orgHitButtonPosition.x, orgHitButtonPosition.y, orgHitButtonPosition.z);
                    else
                        hitButton.position = new Vector3(orgHitButtonPosition.x, orgHitButtonPosition.y + bounceUpperHeightOffsetFromOriginal, orgHitButtonPosition.z);
                }
				
                if( null != activeScoringSustain) {
                    // The frame's time is scored and also added to the sustain's held total.
                    scoreSystemScript.ScoreSustain(Time.deltaTime, activeScoringSustain);
                    activeScoringSustain.totalTimeUserHeldKey += Time.deltaTime;
                }
            }
            else {
                hitButton.position = orgHitButtonPosition;
                if(mixPowerOn)
                    hitMaterial.SetColor("_Emission", mixPowerEmisColors[mixPowerLevel]);
                else
                    hitMaterial.SetColor("_Emission", orgEmissiveColor);
            }
			
            if( Input.GetKeyDown(keyCode1) || Input.GetKeyDown(keyCode2) ) {
                isHitNote = false;
                keyPressed = true;
                keypressedTime = Time.time;
				
                // A new press drops any sustain visuals left from the previous one.
                clearSustainVariables();
				
                // Update Num of Key pressed
                scoreSystemScript.numOfKeyPressed++;
				
                // Update LEDs
                if( null != activeLEDs )
                for(int i=0;i<activeLEDs.Length;i++) {
                    if( null == activeLEDs[i]) continue;
                    LEDScript noteScript = (LEDScript)activeLEDs[i].GetComponent("LEDScript");
                    float forgiveness = 0;
                    // Forgiveness widens only the late edge, by the part of the frame beyond 20
                    // ms. At 30 fps, 0.033 - 0.020 gives 0.013.
                    forgiveness = Mathf.Max(0f, Time.deltaTime - 0.020f);
                    // The hit window surrounds percent 1, the target. With a required accuracy of
                    // 0.8 it runs from 0.8 to 1.2 plus forgiveness.
                    if( noteScript.getPercent() >= requiredAccuracyToScoreNote &&
                    noteScript.getPercent() <= 1 + (1.0f - requiredAccuracyToScoreNote) + forgiveness) {
                        if( null != activeSustains ) {
                            for(int j=0;j<activeSustains.Length;j++) {
                                if( null == activeSustains[j]) continue;
                                SustainScript checkScript = (SustainScript)activeSustains[j].GetComponent("SustainScript");
                                // A sustain whose array index equals the note's parentID belongs
                                // to that note, so it is armed for scoring.
                                if( checkScript.getGameObjectArrayIndex() == noteScript.parentID) {
                                    checkScript.parentNoteWasScored = true;
                                    checkScript.sustainIsInTargetZone = true;
                                    activeScoringSustain = checkScript;
                                }
                            }
                        }
                        ScoreNoteAndDestroy(activeLEDs[i],this.LEDType);
                        // Only the first note in the window is tried per press, even if
                        // ScoreNoteAndDestroy rejects it.
                        break;
                    }
                }
				
                // Update Sustains
                if( null != activeSustains ) {
                    for(int i=0;i<activeSustains.Length;i++) {
                        if( null == activeSustains[i]) continue;
                        SustainScript sustainScript = (SustainScript)activeSustains[i].GetComponent("SustainScript");
                        // ScoreNoteAndDestroy has just set the scored note's status to HIT, so
                        // that note's sustain starts here. A sustain in the zone whose note was
                        // not hit is marked missed.
                        if( sustainScript.isInTargetZone() ) {
                            currentSustainScript = sustainScript;
                            if( (int)GameManageScript.NOTE_OBJECT_STATUS.HIT == gameManageScript.spawnedNoteObjectStatus[currentSustainScript.getGameObjectArrayIndex()]) {
                                sustaining = true;
                                sustainTopAnimationMaterial.enabled = true;
                                if(!scoreSystemScript.mixPowerIsOn) {
                                    // Without mix power the tint is the lane's colour and
                                    // particles emit. With mix power the tint follows the level
                                    // and no particles start.
                                    sustainTopAnimationMaterial.material.SetColor("_TintColor", sustainTopColors[3-LEDType]);
                                    sustainParticle.emit = true;
                                }
                                else {
                                    sustainTopAnimationMaterial.material.SetColor("_TintColor", sustainTopColors[mixPowerLevel]);
                                }
                                sustainTargetAnimationMask.renderer.enabled = true;
                                currentSustainScript.SetHit ();
                            }
                            else {
                                setSustainObjectMissed(sustainScript);
                            }
                        }
                    }
                }
            }
            if( Input.GetKeyUp(keyCode1) || Input.GetKeyUp(keyCode2) ) {
                // A press the miss check below already ended has scored its miss.
                bool pressOpen = keyPressed;
                keyPressed = false;
                keypressedTime = -1;
                clearSustainVariables();
			
                if( null != activeSustains ) {
                    for(int i=0;i<activeSustains.Length;i++) {
                        if( null == activeSustains[i]) continue;
                        SustainScript sustainScript = (SustainScript)activeSustains[i].GetComponent("SustainScript");
                        if( sustainScript.isInTargetZone()) {
                            // Releasing while a sustain is in the zone cancels it; the spawned
                            // mask covers the length the sustain had left.
                            gameManageScript.spawnedNoteObjectStatus[sustainScript.getGameObjectArrayIndex()] = (int)GameManageScript.NOTE_OBJECT_STATUS.SUSTAIN_CANCELLED;
                            spawnTargetAreaMask(sustainScript.getDistanceLeftToTravel());
                            setSustainObjectMissed(sustainScript);
                        }
                    }
                }
                if( null != activeScoringSustain) {
                    // This overload, which takes only the sustain, runs once when the hold ends.
                    scoreSystemScript.ScoreSustain(activeScoringSustain);
                    activeScoringSustain = null;
                }
                if( false == isHitNote && pressOpen ) {
                    scoreSystemScript.MissedNote(true);
                }
                activeScoringSustain = null;
            }
			
            float curTime = Time.time;
            bool doScoreMiss = false;
            // A press ends when the held sustain leaves the target zone, or when 0.2 s pass with
            // no sustain. A miss counts only if the press scored no note.
            if( sustaining && !currentSustainScript.isInTargetZone()) {
                spawnTargetAreaMask(currentSustainScript.getDistanceLeftToTravel());
                doScoreMiss = true;
            }
            else
            if( keypressedTime != -1 &&
            curTime - keypressedTime > keypressInterval &&
            !sustaining) {
                doScoreMiss = true;
            }
            if( doScoreMiss) {
                keyPressed = false;
                keypressedTime = -1;
                clearSustainVariables();
                if( false == isHitNote ) {
                    scoreSystemScript.MissedNote(true);
                }
            }
        }
        /// <summary>
        /// In this class only NUM_INDICATORS is used, as the number of bands the hit window is
        /// split into.
        /// </summary>
        enum ACCURACY_INDICATORS {
                POOR,
                GOOD,
                GREAT,
                PERFECT,
                NUM_INDICATORS,
        };
	
        void ScoreNoteAndDestroy(GameObject other, int ledColor) {
            LEDScript curScript = (LEDScript)other.GetComponent("LEDScript");
            // A note is scored at most once; later presses leave it alone.
            if(curScript.noteScored)
                return;
			
            // Only a live note of this lane's colour counts.
            if( curScript.isLive && curScript.ledColor == ledColor) {
                isHitNote = true;
                float timingError = Mathf.Abs(1.0f - curScript.getPercent());
				
                // Forgiveness can let percent pass the window's edge. Clamping keeps the error
                // just inside, so idx stays below the band count.
                if( timingError >= 1.0f - requiredAccuracyToScoreNote) {
                    timingError = 1.0f - requiredAccuracyToScoreNote - 0.0001f;
                    Util.Debug_Log("*************FORGIVENESS HACK!");
                }
				
                // The window half-width 1 - r is split into four bands. With r = 0.8 each band is
                // 0.05, so percent 0.93 gives an error of 0.07, idx 1 and a score of 0.93. idx 0
                // is the smallest error.
                float masteryRangeRate = (1.0f - requiredAccuracyToScoreNote) / ((int)ACCURACY_INDICATORS.NUM_INDICATORS);
                int idx = 0;
                if( 0 != masteryRangeRate)
                    idx = ((int)(timingError / masteryRangeRate)) % hitTextures_mixPower.Length;
                float score = 1.0f - timingError;
                int	numChord = curScript.numChord;
                if( 1 == numChord) {
                    scoreSystemScript.HitNote(curScript.index, score, idx, 0, curScript.isMixPowerNote, keyIndex);
                }
                else {
                    // chordStatusArray counts the chord's notes not yet hit, so chordIdx is how
                    // many were hit before this one. A three-note chord whose entry holds 3 gives
                    // 0, then 1, then 2.
                    int chordIdx = numChord - gameManageScript.chordStatusArray[curScript.chordIndex];
                    scoreSystemScript.HitNote(curScript.index, score, idx, chordIdx, curScript.isMixPowerNote, keyIndex);
                    gameManageScript.chordStatusArray[curScript.chordIndex]--;
					
                    // The chord's last hit note adds one to the chords-played stat.
                    if( 0 == gameManageScript.chordStatusArray[curScript.chordIndex] ) {
                        statUpdateScript.UpdateStat(ThirdPartyCommunityDataInterfaceScript.STATS.TOTAL_CHORDS_PLAYED, StatUpdateScript.ACTION.INCREMENT, 1, false);
                    }
                }
				
                // Marks the note's parent HIT; the sustain check in Update reads this in the same
                // frame.
                gameManageScript.spawnedNoteObjectStatus[curScript.parentID] = (int)GameManageScript.NOTE_OBJECT_STATUS.HIT;
                if( (int)GameManageScript.EVENT_SCORE_STATUS.PRE_TRIGGER == gameManageScript.eventScoreStatusArray[curScript.parentID])
                    gameManageScript.eventScoreStatusArray[curScript.parentID] = (int)GameManageScript.EVENT_SCORE_STATUS.TRIGGER_HIT_MAIN;
                // Restarts the press timer at the hit.
                keypressedTime = Time.time;
                // LEDScript then swaps in the explosion mesh and destroys the note 0.5 s later.
                curScript.destroyAtTargetPosition = true;
				
                // Gen Toon Effect
                curScript.noteScored = true;
                if(scoreSystemScript.mixPowerIsOn) {
                    // Under mix power the particle colour follows the level through 3 -
                    // mixPowerLevel, but it still spawns at this lane's emitter.
                    ParticleEmitter particle = (ParticleEmitter)Instantiate (hitParticle[3-mixPowerLevel], hitParticle[ledColor].transform.position, hitParticle[ledColor].transform.rotation);
                    particle.emit = true;
                }
                else {
                    ParticleEmitter particle = (ParticleEmitter)Instantiate (hitParticle[ledColor], hitParticle[ledColor].transform.position, hitParticle[ledColor].transform.rotation);
                    particle.emit = true;
                }
				
            }
        }

		public void GameOver(bool failed) {
			isGameOver = true;
		}

		/// <summary>
		/// Set by GamePauseScript's DidPause broadcast; Update does nothing while this is true.
		/// </summary>
		public void DidPause(bool pause) {
			isPause = pause;
		}


		/// <summary>
		/// Clears both stop flags so Update runs again.
		/// </summary>
		public void ResetKeyPress() {
			isPause = false;
			isGameOver = false;
		}
}

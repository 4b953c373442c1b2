/*
 * Runs the timed visuals for turning mix power on and off: lasers, track morphing, track
 * particles, rail emitter, and note and sustain colors. DoMixPower and StopMixPower only arm a
 * sequence and record its start time. Update then steps through stages counted by laserShootCount
 * and clears startMixPower at the end. While startMixPower is set, further requests are ignored.
 * The level given to DoMixPower indexes the color, material and beam arrays, so each array must
 * cover it.
 */
using UnityEngine;

public class MixPowerControlScript : MonoBehaviour {
	
	public MixPowerScript [] mixPowerScripts;
	/// <summary>
	/// True while a start or stop sequence is running; Update does nothing while it is false.
	/// </summary>
	private bool startMixPower = false;
	/// <summary>
	/// Stage counter within the current sequence, reset to 0 by each request. Each stage runs once,
	/// as the count moves past it.
	/// </summary>
	private int laserShootCount = 0;
	private float startMixPowerTime;
	private bool doMixPower = false; //if doing mix power or retracting
	
	public Camera BlurCamera;
	public MixPowerScript [] mixPowerTrackScripts;
	public TrackMorphScript [] trackPieces;
	private int mixPowerLevel;
	public Color [] mixPowerColor;

	public GameObject railParticle;
	public ParticleRenderer railParticleRenderer;
	public ParticleAnimator railParitcleAnim;
	
	public GameObject trackParticle;
	public MixPowerTrackTileScript trackParticleTile;
	
	public GameObject trackRailGream;
	public MixPowerTrackTileScript trackRailGreamTile;
	

	public GameObject trackRailPit;

	public Material [] beamMaterial;
	
	public Color[] Level1EmitColor;
	public Color[] Level2EmitColor;
	public Color[] Level3EmitColor;
	public Color[] Level4EmitColor;
	
	public Material [] particleMaterials;
	public KeyPressScript [] keyPressScript;
	
	private 	GameManageScript				gameManageScript;
	private 	AudioControl					audioControl;
	private		GameDataScript					gameDataScript;
	private		Color[]							NoteColor;
	private		Color[]							NoteSpecColor;
	private		Color[]							NoteEmisColor;
	
	
	void Start () {
		gameManageScript = (GameManageScript)FindObjectOfType(typeof(GameManageScript));
		audioControl = (AudioControl)FindObjectOfType(typeof(AudioControl));
		gameDataScript = (GameDataScript)FindObjectOfType(typeof(GameDataScript));
		// All three names refer to the same array, so a note's diffuse, specular and emission
		// colors all take mixPowerColor at the level.
		NoteColor = NoteSpecColor = NoteEmisColor = mixPowerColor;
	}
	
	private void SetTrackParticle(bool show)
	{
		trackParticle.SetActiveRecursively(show);
		trackRailGream.SetActiveRecursively(show);
		
		if (show)
		{
			// This guards only against an empty array; mixPowerLevel must still be in range.
			if (mixPowerColor.Length > 0)
				trackParticleTile.SetMainColor(mixPowerColor[mixPowerLevel]);
			if (mixPowerColor.Length > 0)
				trackRailGreamTile.SetMainColor(mixPowerColor[mixPowerLevel]);
		}
	}
	
	private void SetRailEmiter(bool mEmit)
	{
		railParticle.particleEmitter.emit = mEmit;
		railParticleRenderer.material = particleMaterials[mixPowerLevel];
		// Levels 0 to 3 pick a color animation; any other level keeps the one already set.
		switch (mixPowerLevel)
		{
		case 0:
			railParitcleAnim.colorAnimation = Level1EmitColor;
			break;
		case 1:
			railParitcleAnim.colorAnimation = Level2EmitColor;
			break;
		case 2:
			railParitcleAnim.colorAnimation = Level3EmitColor;
			break;
		case 3:
			railParitcleAnim.colorAnimation = Level4EmitColor;
			break;
		}
		
	}
	
	void Update () {
		if (startMixPower == true)
		{
			if (doMixPower)
			{
				// Start stage 0 fires the first laser script at once. After 1 second the track
				// splits and the particles start; after 1.5 seconds the sequence ends.
				if (laserShootCount == 0)
				{
					mixPowerScripts[0].CreateLaser();
					laserShootCount++;
					audioControl.playSound((int)AudioControl.SOUNDS.SOUND_MIX1);
				}
				if (Time.time-startMixPowerTime > 1 && laserShootCount == 1)
				{
					laserShootCount++;
					
					TransformTrack(true);
					
					SetTrackParticle(true);
					SetRailEmiter(true);
				}
				if (Time.time-startMixPowerTime > 1.5 && laserShootCount == 2)
				{
					startMixPower = false;
				}
			}
			else
			{

				
				// Stopping fires the fourth laser script, so mixPowerScripts needs at least four
				// entries. After 1.5 seconds the track rejoins and the effects stop. After 2.5
				// seconds the rail pit is hidden and each key press script is told to stop.
				if (laserShootCount == 0)
				{
					laserShootCount++;
					mixPowerScripts[3].CreateLaser();
					audioControl.playSound((int)AudioControl.SOUNDS.SOUND_MIX2);
				}
				
				if (Time.time-startMixPowerTime > 1.5 && laserShootCount == 1)
				{
					TransformTrack(false);
					SetTrackParticle(false);
					SetRailEmiter(false);
					laserShootCount++;
				}
				else if (Time.time-startMixPowerTime > 2.5 && laserShootCount == 2)
				{
					startMixPower = false;
					trackRailPit.SetActiveRecursively(false);
					for (int i = 0; i < keyPressScript.Length; i++) {
						keyPressScript[i].StopMixPower();
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Morph value 1 splits the track pieces and 0 joins them again.
	/// </summary>
	private void TransformTrack(bool separated)
	{
		if (separated)
		{
			for (int i = 0; i < trackPieces.Length; i++)
			{
				trackPieces[i].SetMorph(1);
			}
		}
		else
		{
			for (int i = 0; i < trackPieces.Length; i++)
			{
				trackPieces[i].SetMorph(0);
			}
		}
	}
	
	private void MixPowerSustainColorChange()
	{
		gameManageScript.reloadActiveSustains();
		SetSustainColor(GameManageScript.activeRED_Sustains, mixPowerLevel);
		SetSustainColor(GameManageScript.activeBLUE_Sustains,mixPowerLevel);
		SetSustainColor(GameManageScript.activeGREEN_Sustains,mixPowerLevel); 	
		SetSustainColor(GameManageScript.activeYELLOW_Sustains,mixPowerLevel);
	}
	
	private void SetSustainColor(GameObject[] Sustains, int level)
	{
		for (int i = 0; i < Sustains.Length; i++)
		{
			SustainScript susScript = (SustainScript)Sustains[i].GetComponent(typeof(SustainScript));
			// Objects without a SustainScript are skipped.
			if (susScript)
				susScript.TurnOnMixPower(level);
		}
	}
	
	private void MixPowerNoteColorChange()
	{
		gameManageScript.reloadActiveLEDs();
		SetNoteColor(GameManageScript.activeRED_LEDs ,mixPowerLevel);
		SetNoteColor(GameManageScript.activeBLUE_LEDs,mixPowerLevel);
		SetNoteColor(GameManageScript.activeGREEN_LEDs,mixPowerLevel);
		SetNoteColor(GameManageScript.activeYELLOW_LEDs,mixPowerLevel);
	}
	
	private void SetNoteColor(GameObject[] LEDs, int level)
	{
		for (int i = 0; i < LEDs.Length; i++)
		{
			// Child 0 holds the note material; child 1 is recolored too, but only at high mash
			// quality.
			Material m = (LEDs[i].transform.GetChild(0)).renderer.material;
			m.SetColor("_Color",NoteColor[level]);
			m.SetColor("_SpecColor",NoteSpecColor[level]);
			m.SetColor("_Emission",NoteEmisColor[level]);
			if (gameDataScript.mashQuality == GameDataScript.POLY.HIGH )
			{
				Material m2 = (LEDs[i].transform.GetChild(1)).renderer.material;
				m2.SetColor("_Color",NoteColor[level]);
				m2.SetColor("_SpecColor",NoteSpecColor[level]);
				m2.SetColor("_Emission",NoteEmisColor[level]);
			}
		}
	}
	
	public void DoMixPower(int level)
	{
		// A request that arrives while any sequence is running is dropped, including during a
		// stop.
		if ( startMixPower == true)
		{
			return;
		}
		doMixPower = true;
		startMixPower = true;
		laserShootCount = 0;
		startMixPowerTime = Time.time;
		mixPowerLevel = level;
		// Note and sustain colors change at once, ahead of the staged effects. Beam materials are
		// set here so the lasers fired later in Update use this level.
		trackRailPit.SetActiveRecursively(true);
		MixPowerNoteColorChange();
		MixPowerSustainColorChange();
		for (int i = 0; i < mixPowerScripts.Length; i++) {
			mixPowerScripts[i].beamMaterial = beamMaterial[level];
		}
	}
	
	public void StopMixPower()
	{
		// A stop that arrives while the start sequence is still running is dropped, not queued.
		if ( startMixPower == true)
		{
			return;
		}
		startMixPower = true;
		doMixPower = false;
		laserShootCount = 0;
		startMixPowerTime = Time.time;
	}
}

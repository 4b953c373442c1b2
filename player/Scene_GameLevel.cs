// Stand-in for the GAME_LEVEL scene asset: the track with four lanes (notes move from z 5 to the
// target zone at z 0), note and held-note prefabs per lane and quality, cameras, HUD, pause and
// mix-power objects with the inspector fields the play scripts read. Art is blank placeholders.
using UnityEngine;

/// <summary>
/// Builds the playing scene. It creates the cameras, the track and the per-lane note paths, and
/// makes note prefabs at three mesh qualities. It then builds the hit buttons, HUD, pause screen,
/// mix-power effects and visualizers, wiring them into the fields of the managing scripts.
/// </summary>
public static class Scene_GameLevel
{
	/// <summary>
	/// Array position is the lane index used everywhere below: RED 0, BLUE 1, GREEN 2, YELLOW 3.
	/// </summary>
	static readonly string[] lanes = { "RED", "BLUE", "GREEN", "YELLOW" };

	/// <summary>
	/// With render set, a MeshRenderer is added so the object's renderer is non-null, which R
	/// relies on.
	/// </summary>
	static GameObject Obj(string name, Vector3 pos, bool render)
	{
		GameObject go = new GameObject(name);
		go.transform.position = pos;
		if (render) go.AddComponent<MeshRenderer>();
		return go;
	}

	/// <summary>
	/// Centres the four lanes on x = 0 one unit apart: lane 0 is at x -1.5, lane 3 at x 1.5.
	/// </summary>
	static Vector3 Lane(int i, float z) { return new Vector3(i - 1.5f, 0, z); }

	static Texture2D Tex(string name, int w, int h) { Texture2D t = new Texture2D(w, h); t.name = name; return t; }

	static Texture2D[] Texs(params string[] names)
	{
		Texture2D[] t = new Texture2D[names.Length];
		for (int i = 0; i < t.Length; i++) t[i] = Tex(names[i], 128, 128);
		return t;
	}

	/// <summary>
	/// Returns the renderer of a new object at the origin. Obj is called with render true, so the
	/// MeshRenderer exists.
	/// </summary>
	static Renderer R(string name) { return Obj(name, Vector3.zero, true).renderer; }

	/// <summary>
	/// Objects are named by suffixing the index, e.g. "MultiplierChip0" to "MultiplierChip9" for n
	/// 10.
	/// </summary>
	static Renderer[] Rs(string name, int n)
	{
		Renderer[] r = new Renderer[n];
		for (int i = 0; i < n; i++) r[i] = R(name + i);
		return r;
	}

	/// <summary>
	/// Markers are laid along the x axis at x 0, 1, …, n-1.
	/// </summary>
	static Transform[] Points(string name, int n)
	{
		Transform[] t = new Transform[n];
		for (int i = 0; i < n; i++) t[i] = Obj(name + i, new Vector3(i, 0, 0), false).transform;
		return t;
	}

	static Material[] Mats(int n)
	{
		Material[] m = new Material[n];
		for (int i = 0; i < n; i++) m[i] = new Material(Shader.Find("Diffuse"));
		return m;
	}

	/// <summary>
	/// Each returned root has two children, name_0 and name_1. Each child carries a mesh filter, a
	/// mesh renderer and one of each given component type.
	/// </summary>
	static GameObject PrefabWithLayers(string name, params System.Type[] layerComponents)
	{
		GameObject root = Host.Prefab(name);
		for (int i = 0; i < 2; i++)
		{
			GameObject layer = Host.Prefab(name + "_" + i);
			layer.AddComponent<MeshFilter>();
			layer.AddComponent<MeshRenderer>();
			foreach (System.Type t in layerComponents) layer.AddComponent(t);
			layer.transform.parent = root.transform;
		}
		return root;
	}

	/// <summary>
	/// Slots 0-3 are the plain notes of lanes 0-3 and slots 4-7 the power notes of the same lanes,
	/// since i % 4 picks the lane. For example, i 5 with "_MedPoly" gives
	/// "Note_BLUE_Power_MedPoly".
	/// </summary>
	static GameObject[] Notes(string quality)
	{
		GameObject[] notes = new GameObject[8];
		for (int i = 0; i < 8; i++) notes[i] = PrefabWithLayers("Note_" + lanes[i % 4] + (i < 4 ? "" : "_Power") + quality);
		return notes;
	}

	public static void Build()
	{
		// Starts at the same place as TrackCameraStart below, (0, 3, -4).
		Camera trackCamera = Obj("TrackCamera", new Vector3(0, 3, -4), false).AddComponent<Camera>();
		Camera[] trackCameras = { trackCamera };
		// The black-and-white camera sits where the track camera is, with noise and grayscale
		// effects. DesaturateScript gets that camera.
		GameObject bw = Obj("BWCamera", trackCamera.transform.position, false);
		bw.AddComponent<Camera>();
		bw.AddComponent<NoiseEffect>();
		bw.AddComponent<GrayscaleEffect>();
		Obj("Desaturate", Vector3.zero, false).AddComponent<DesaturateScript>().BWCamera = bw.camera;
		Obj("QualitySetting", Vector3.zero, false).AddComponent<QualitySettingScript>();
		Obj("AudioControl", Vector3.zero, false).AddComponent<AudioControl>();

		// The track is centred at z 2.5, halfway between the note start (z 5) and the target zone
		// (z 0), and sits just below y 0.
		GameObject track = Obj("Track", new Vector3(0, -0.1f, 2.5f), true);
		track.AddComponent<TrackMoveScript>();
		VisTilingAnimScript tiles = track.AddComponent<VisTilingAnimScript>();
		GUISkin skin = new GUISkin();
		// One countdown array is shared by the game manager and the pause script.
		Texture2D[] countDown = Texs("Count3", "Count2", "Count1");

		GameObject manager = Obj("GameManager", Vector3.zero, false);
		GameManageScript gms = manager.AddComponent<GameManageScript>();
		ScoreSystemScript score = manager.AddComponent<ScoreSystemScript>();
		gms.trackCamera = trackCameras;
		gms.trackCameraStartPosition = Obj("TrackCameraStart", new Vector3(0, 3, -4), false).transform;
		gms.trackCameraEndPosition = Obj("TrackCameraEnd", new Vector3(0, 2, -3), false).transform;
		gms.LEDs = Notes("");
		gms.LEDs_MedPoly = Notes("_MedPoly");
		gms.LEDs_LowPoly = Notes("_LowPoly");
		gms.LEDStartPositions = new GameObject[4];
		gms.LEDEndPositions = new GameObject[4];
		gms.SustainStartPositions = new GameObject[4];
		gms.Sustains = new GameObject[4];
		// Per lane, notes start at z 5 and end at the target zone at z 0. Sustains start half a
		// unit further back at z 5.5.
		for (int i = 0; i < 4; i++)
		{
			gms.LEDStartPositions[i] = Obj("NoteStart_" + lanes[i], Lane(i, 5), false);
			gms.LEDEndPositions[i] = Obj("TargetZone_" + lanes[i], Lane(i, 0), false);
			gms.SustainStartPositions[i] = Obj("SustainStart_" + lanes[i], Lane(i, 5.5f), false);
			gms.Sustains[i] = PrefabWithLayers("Sustain_" + lanes[i], typeof(TextureAnimatorScript));
			gms.Sustains[i].AddComponent<SustainScript>();
		}
		// Equals the z distance from NoteStart (5) to TargetZone (0).
		gms.trackTraversalDistance = 5;
		gms.lineObj = Host.Prefab("ChordLine");
		gms.lineObj.AddComponent<MeshRenderer>();
		gms.maskObject = Obj("TrackMask", new Vector3(0, 1, 2.5f), true);
		gms.tilingAnimationScript = new VisTilingAnimScript[] { tiles };
		gms.explodeMesh = new Mesh[] { new Mesh() };
		gms.mixPowerMesh = new Mesh();
		gms.guiSkin = skin;
		gms.bgImage = Tex("GameWindow", 800, 600);
		gms.buttonImage = Tex("GameButton", 200, 60);
		gms.bigFontStyles = new GUIStyle();
		gms.smallFontStyles = new GUIStyle();
		gms.noteTexture = Texs("NoteRed", "NoteBlue", "NoteGreen", "NoteYellow");
		gms.controlWindow = Tex("ControlWindow", 640, 160);
		gms.songInfoWindow = Tex("SongInfoWindow", 640, 160);
		gms.controlBigStyle = new GUIStyle();
		gms.controlSmallStyle = new GUIStyle();
		gms.CountDownImage = countDown;
		// The motion blur lives on the track camera's object but is handed to the score system.
		score.motionBlur = trackCamera.gameObject.AddComponent<MotionBlur>();

		KeyPressScript[] keys = new KeyPressScript[4];
		ParticleEmitter[] hitParticles = new ParticleEmitter[4];
		// The hit emitters are made first because every key below receives the whole four-emitter
		// array, not just its own.
		for (int i = 0; i < 4; i++)
		{
			hitParticles[i] = Obj("HitParticle_" + lanes[i], Lane(i, 0), false).AddComponent<ParticleEmitter>();
			hitParticles[i].emit = false;
		}
		for (int i = 0; i < 4; i++)
		{
			keys[i] = Obj("HitButton_" + lanes[i], Lane(i, 0), true).AddComponent<KeyPressScript>();
			// Lane index doubles as the note type and the key index.
			keys[i].LEDType = i;
			keys[i].keyIndex = i;
			keys[i].hitParticle = hitParticles;
			keys[i].sustainParticle = Obj("SustainParticle_" + lanes[i], Lane(i, 0), false).AddComponent<ParticleEmitter>();
			keys[i].sustainTopAnimation = Obj("SustainHold_" + lanes[i], Lane(i, 0), true);
			keys[i].sustainTargetAnimationMask = Obj("SustainMask_" + lanes[i], Lane(i, 0), true);
			keys[i].sustainTargetAnimationMask.AddComponent<TargetZoneMaskScript>();
			// The chained assignment makes all three fields share one array of four materials, so
			// replacing an entry in one changes the others.
			keys[i].hitTextures_mixPower = keys[i].hitTextures_colored = keys[i].hitTextures_mixPowerNote = Mats(4);
			keys[i].missTrackMasks = new Renderer[0];
		}
		score.keyPressScript = keys;

		HUDDrawScript hud = Obj("HUD", Vector3.zero, false).AddComponent<HUDDrawScript>();
		// Each meter has ten chip renderers but eleven position markers.
		hud.multiplayerChips = Rs("MultiplierChip", 10);
		hud.multiChipsPos = Points("MultiplierChipPos", 11);
		hud.multiplayerNumber = R("MultiplierNumber");
		hud.mulitBaseGleam = R("MultiplierBaseGleam");
		hud.mulitBaseMeter = R("MultiplierMeter");
		hud.mulitHubGleam = R("MultiplierHubGleam");
		hud.multiChipEmitter = Host.Prefab("MultiplierChipEmitter");
		hud.multiHudEmitter = Host.Prefab("MultiplierHubEmitter");
		hud.HealthChips = Rs("FocusChip", 10);
		hud.HealthChipsPos = Points("FocusChipPos", 11);
		hud.mixPowerChipEmitter = Host.Prefab("FocusChipEmitter");
		hud.mixPowerHubEmitter = Host.Prefab("FocusHubEmitter");
		hud.HealthPieChart = R("FocusPie");
		hud.HealthMeter = R("FocusMeter");
		hud.healthBaseGleam = R("FocusBaseGleam");
		hud.healthHubGleam = R("FocusHubGleam");
		hud.helthPieImages = Texs("FocusPieEmpty", "FocusPieFull");
		hud.userScoreBoxBGImages = new Texture2D[] { Tex("ScoreBox", 1024, 96), Tex("ScoreBoxHigh", 1024, 96) };
		hud.scoreStateImages = Texs("ScoreAhead", "ScoreBehind");
		hud.TrackCamera = trackCamera;
		hud.scoreNumberStyle = new GUIStyle();
		hud.userNameStyle = new GUIStyle();
		hud.messageStyle = new GUIStyle();
		hud.userIcon = Tex("UserIcon", 64, 64);
		// The chained assignment sets all four animation grid sizes to 4.
		hud.pieAnimRowNum = hud.pieAnimColumeNum = hud.timerAnimRowNum = hud.timerAnimColumeNum = 4;

		GamePauseScript pause = Obj("GamePause", Vector3.zero, false).AddComponent<GamePauseScript>();
		pause.startNumImgs = countDown;
		pause.maskObject = Obj("PauseMask", new Vector3(0, 1, 2.5f), true);
		// The pause mask is switched off at build time.
		pause.maskObject.SetActiveRecursively(false);
		pause.guiSkin = skin;
		pause.bgImage = Tex("PauseWindow", 500, 300);
		pause.buttonImage = Tex("PauseButton", 200, 60);
		pause.headerImage = Tex("PauseHeader", 800, 100);

		MixPowerControlScript mix = Obj("MixPower", Vector3.zero, false).AddComponent<MixPowerControlScript>();
		mix.mixPowerScripts = new MixPowerScript[4];
		for (int i = 0; i < 4; i++)
		{
			mix.mixPowerScripts[i] = Obj("MixPowerBeam" + i, Vector3.zero, false).AddComponent<MixPowerScript>();
			mix.mixPowerScripts[i].Beam = Host.Prefab("Beam");
			mix.mixPowerScripts[i].Beam.AddComponent<MeshRenderer>();
			mix.mixPowerScripts[i].paths = Points("BeamPath" + i + "_", 2);
			mix.mixPowerScripts[i].speed = 1;
		}
		// Mix power blurs the same track camera that carries the motion blur.
		mix.BlurCamera = trackCamera;
		mix.mixPowerTrackScripts = new MixPowerScript[0];
		mix.trackPieces = new TrackMorphScript[0];
		// Colour order is yellow, green, blue, red, unlike the lane order in lanes.
		mix.mixPowerColor = new Color[] { Color.yellow, Color.green, Color.blue, Color.red };
		mix.railParticle = Obj("RailParticle", Vector3.zero, false);
		mix.railParticle.AddComponent<ParticleEmitter>().emit = false;
		mix.railParticleRenderer = mix.railParticle.AddComponent<ParticleRenderer>();
		mix.railParitcleAnim = mix.railParticle.AddComponent<ParticleAnimator>();
		mix.trackParticle = Obj("TrackParticle", track.transform.position, true);
		mix.trackParticleTile = mix.trackParticle.AddComponent<MixPowerTrackTileScript>();
		mix.trackRailGream = Obj("TrackRailGleam", track.transform.position, true);
		mix.trackRailGreamTile = mix.trackRailGream.AddComponent<MixPowerTrackTileScript>();
		mix.trackRailPit = Obj("TrackRailPit", track.transform.position, true);
		// The three track effect objects start inactive.
		mix.trackParticle.SetActiveRecursively(false);
		mix.trackRailGream.SetActiveRecursively(false);
		mix.trackRailPit.SetActiveRecursively(false);
		mix.beamMaterial = Mats(4);
		mix.particleMaterials = Mats(4);
		// All four levels share one five-element Color array, so filling one level's colours fills
		// all of them.
		mix.Level1EmitColor = mix.Level2EmitColor = mix.Level3EmitColor = mix.Level4EmitColor = new Color[5];
		mix.keyPressScript = keys;

		VisualizerMasterScript visualizerMasterScript = Obj("VisualizerMaster", Vector3.zero, false).AddComponent<VisualizerMasterScript>();
		// The visualizer master gets the same camera array object as the game manager.
		visualizerMasterScript.trackCamera = trackCameras;
		Scene_Visualizers.Build(visualizerMasterScript);
	}
}

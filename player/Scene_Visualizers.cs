// Stand-in for the visualizer prefabs of the GAME_LEVEL scene: one prefab per visualizer (tunnels 0-1 and
// spinners 2-3 as VisualizerMasterScript's A/B indexes, then the rest), each with its controller, camera
// and the objects and fields its scripts read; the transition prefab, the fade mask and the cross-fader.
using UnityEngine;

/// <summary>
/// Each visualizer is built as a prefab root with its controller and a glow camera, plus child
/// parts and marker transforms placed in the root's local space. The prefabs are then handed to
/// VisualizerMasterScript together with the transition prefab and mask.
/// </summary>
public static class Scene_Visualizers
{
	/// <summary>
	/// With render set, the child gets a unit ring mesh (radius 1, no star) and a material with a
	/// null shader. The position is local to the parent.
	/// </summary>
	static GameObject Part(GameObject parent, string name, Vector3 pos, bool render)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = pos;
		if (render)
		{
			go.AddComponent<MeshFilter>().sharedMesh = Ring(name, 1, 0);
			go.AddComponent<MeshRenderer>().material = new Material((Shader)null);
		}
		return go;
	}

	/// <summary>
	/// Returns the transform of an empty child used only as a position marker.
	/// </summary>
	static Transform P(GameObject parent, string name, Vector3 pos) { return Part(parent, name, pos, false).transform; }

	/// <summary>
	/// Textures are 256 × 256 and named by index, e.g. "TunnelSkin0" to "TunnelSkin2".
	/// </summary>
	static Texture2D[] Texs(string name, int n)
	{
		Texture2D[] t = new Texture2D[n];
		for (int i = 0; i < n; i++) { t[i] = new Texture2D(256, 256); t[i].name = name + i; }
		return t;
	}

	// A tube of 8 sides, every other one pushed out by star, 20 units long.
	static Mesh Ring(string name, float r, float star)
	{
		Mesh m = new Mesh();
		m.name = name;
		Vector3[] v = new Vector3[16];
		int[] t = new int[48];
		for (int i = 0; i < 8; i++)
		{
			// Side i is at angle i × 45°. Even vertices lie at radius r and odd ones at r × (1 +
			// star). For r 3 and star 0.5 they alternate 3 and 4.5.
			float a = i * Mathf.PI / 4, k = r * (1 + (i % 2) * star);
			v[i] = new Vector3(Mathf.Cos(a) * k, Mathf.Sin(a) * k, 0);
			// The far ring copies the near one 20 units along +z.
			v[i + 8] = v[i] + Vector3.forward * 20;
			int j = (i + 1) % 8;
			// Each side is a quad of two triangles over vertices i, j, i+8 and j+8. Eight sides
			// times six indices fill the 48-entry array.
			new[] { i, j, i + 8, j, j + 8, i + 8 }.CopyTo(t, i * 6);
		}
		m.vertices = v;
		m.triangles = t;
		return m;
	}

	// The prefab root with its controller, a camera with glow, and ScaleObjectScript pulsing it with param1.
	static T Vis<T>(string name, bool scale, out GameObject root) where T : BaseVisualizer
	{
		root = Host.Prefab(name);
		T bv = root.AddComponent<T>();
		// The camera child sits at local (0, 1, -6) with a glow effect. As the only camera under
		// each root, later GetComponentInChildren<Camera> calls find it.
		Part(root, name + "Camera", new Vector3(0, 1, -6), false).AddComponent<Camera>().gameObject.AddComponent<GlowEffect>();
		if (scale) root.AddComponent<ScaleObjectScript>();
		return bv;
	}

	static GameObject Spinner(GameObject root, string name, Vector3 pos, float speed)
	{
		GameObject s = Part(root, name, pos, false);
		s.AddComponent<HoverRotateScript>().speed = speed;
		// Four blades sit at radius 2, 90° apart: roughly (2,0,0), (0,2,0), (-2,0,0) and (0,-2,0)
		// relative to the spinner.
		for (int i = 0; i < 4; i++) Part(s, name + "Blade" + i, Quaternion.Euler(0, 0, 90 * i) * new Vector3(2, 0, 0), true);
		return s;
	}

	static GameObject Tunnel()
	{
		GameObject root;
		// The tunnel is the only visualizer built without ScaleObjectScript.
		Vs3ControllerScript vs3 = Vis<Vs3ControllerScript>("Vs3_Tunnel", false, out root);
		vs3.transition = BaseVisualizer.TRANSITION.GOINGTHROUGH;
		vs3.mainCamera = root.GetComponentInChildren<Camera>();
		vs3.startPos = P(root, "TunnelStart", new Vector3(0, 0, -2));
		vs3.endPos = P(root, "TunnelEnd", new Vector3(0, 0, 20));
		vs3.canTriggerMorph = vs3.startWithRandomMorph = true;
		vs3.parentObject = Part(root, "Tube", new Vector3(0, 0, 0), true);
		vs3.objects = new GameObject[] { vs3.parentObject };
		TubeMashMorpher tube = vs3.parentObject.AddComponent<TubeMashMorpher>();
		// The morph shapes are radius 3 round; a star alternating 3 and 4.5; and a narrow star
		// alternating 2 and 4.
		tube.m_Meshes = new Mesh[] { Ring("TubeRound", 3, 0), Ring("TubeStar", 3, 0.5f), Ring("TubeNarrow", 2, 1) };
		tube.m_CurveMesh = new Mesh[] { Ring("CurveStraight", 3, 0), Ring("CurveBend", 3, 0.2f) };
		tube.m_OrgObjects = new GameObject[] { vs3.parentObject };
		vs3.parentObject.AddComponent<TileAnimCrossFadeScript>().textures = Texs("TunnelSkin", 3);
		ProTileAnimCrossFadeScript pro = vs3.parentObject.AddComponent<ProTileAnimCrossFadeScript>();
		pro.textures = Texs("TunnelGlow", 2);
		pro.maskTexture = Texs("TunnelMask", 2);
		for (int i = 0; i < 4; i++)
		{
			// The four pieces sit 4 units apart along z at x 2.5, and each pivot lies on the axis
			// at the same z.
			GameObject piece = Part(root, "TunnelPiece" + i, new Vector3(2.5f, 0, 4 * i), true);
			piece.AddComponent<TunnelPieceScript>().pivotPositon = P(root, "TunnelPivot" + i, new Vector3(0, 0, 4 * i));
		}
		return root;
	}

	static GameObject Circuit()
	{
		GameObject root;
		// The controller returned by Vis is not kept; the component stays on the root.
		Vis<Vs3_CircuitControllerScript>("Vs3_Circuit", true, out root);
		TunnelRotateScript rotate = Part(root, "CircuitRotate", Vector3.zero, false).AddComponent<TunnelRotateScript>();
		rotate.PivotPoint = P(root, "CircuitPivot", Vector3.zero);
		rotate.tunnels = new Transform[3];
		// Rings sit at z 0, 6 and 12, offset 2 units on x.
		for (int i = 0; i < 3; i++) rotate.tunnels[i] = Part(root, "CircuitRing" + i, new Vector3(2, 0, 6 * i), true).transform;
		Part(root, "CircuitScreen", new Vector3(0, 0, 20), true).AddComponent<TunnelMovieScript>().movieTextures = new MovieTexture[] { new MovieTexture() };
		return root;
	}

	static GameObject Comets()
	{
		GameObject root;
		Vis<Vs4ControllerScript>("Vs4_Spinner", true, out root);
		Spinner(root, "Spinner", new Vector3(0, 0, 10), 45);
		// The comet is its own prefab, not under the root, so its start and end markers are
		// relative to the comet and it travels 30 units toward -z.
		GameObject comet = Host.Prefab("Comet");
		MoveObjectScript move = comet.AddComponent<MoveObjectScript>();
		move.startPos = P(comet, "CometStart", Vector3.zero);
		move.endPos = P(comet, "CometEnd", new Vector3(0, 0, -30));
		move.movingObject = Part(comet, "CometBody", Vector3.zero, true).transform;
		move.speed = 0.5f;
		move.doAnimation = true;
		CometControlScript comets = Part(root, "CometControl", Vector3.zero, false).AddComponent<CometControlScript>();
		comets.cometObject = comet;
		// There are two spawn markers, left and right of centre, at z 30.
		comets.cometPostion = new Transform[] { P(root, "CometPos0", new Vector3(-4, 2, 30)), P(root, "CometPos1", new Vector3(4, 2, 30)) };
		return root;
	}

	static GameObject Lasers()
	{
		GameObject root;
		Vis<Vs4_Pre4ControllerScript>("Vs4_Pre4_Lasers", true, out root);
		// Speed is -30 where the comet spinner uses 45.
		Spinner(root, "LaserSpinner", new Vector3(0, 0, 12), -30);
		LaserControlScript control = Part(root, "LaserControl", Vector3.zero, false).AddComponent<LaserControlScript>();
		control.rainbow = Host.Prefab("Rainbow");
		control.rainbow.AddComponent<MeshRenderer>();
		control.rainbow.AddComponent<LaserMoveScript>();
		control.leftStart = P(root, "RainbowLeftStart", new Vector3(-6, 4, 20));
		control.leftEnd = P(root, "RainbowLeftEnd", new Vector3(-1, 6, 20));
		control.rightStart = P(root, "RainbowRightStart", new Vector3(6, 4, 20));
		control.rightEnd = P(root, "RainbowRightEnd", new Vector3(1, 6, 20));
		for (int i = 0; i < 2; i++)
		{
			// i 0 builds the left laser at x -6 and i 1 the right one at x 6.
			LaserMoveScript laser = Part(root, i == 0 ? "LaserLeft" : "LaserRight", Vector3.zero, true).AddComponent<LaserMoveScript>();
			laser.isRight = i == 1;
			// laser.name is the object name, so markers become "LaserLeftStart", "LaserRightEnd"
			// and so on.
			laser.startPos = P(root, laser.name + "Start", new Vector3(i == 0 ? -6 : 6, -2, 0));
			laser.endPos = P(root, laser.name + "End", new Vector3(i == 0 ? -6 : 6, 4, 20));
			laser.speed = 0.5f;
		}
		return root;
	}

	static GameObject Splines()
	{
		GameObject root;
		Vs1ControllerScript vs1 = Vis<Vs1ControllerScript>("Vs1_Splines", true, out root);
		root.GetComponentInChildren<Camera>().gameObject.AddComponent<SplineInterpolator>();
		vs1.visualizer = Part(root, "Vs1Plane", new Vector3(0, 0, 15), true);
		vs1.visualizer.AddComponent<VisTilingAnimScript>();
		vs1.targetPosition = P(root, "Vs1Target", new Vector3(0, 0, 15));
		vs1.cameraPositions = new Transform[] { P(root, "Vs1CameraPos0", new Vector3(0, 1, -6)), P(root, "Vs1CameraPos1", new Vector3(0, 3, -8)) };
		Spinner(root, "Vs1Orbit", new Vector3(0, 0, 12), 20);
		return root;
	}

	static GameObject Layers()
	{
		GameObject root;
		Vs2ControllerScript vs2 = Vis<Vs2ControllerScript>("Vs2_Layers", true, out root);
		vs2.layers = new GameObject[4];
		Renderer[] planes = new Renderer[4];
		// Layers stand at z 0, 5, 10 and 15. Their renderers are collected in the same order for
		// the texture swapper.
		for (int i = 0; i < 4; i++) planes[i] = (vs2.layers[i] = Part(root, "Vs2Layer" + i, new Vector3(0, 0, 5 * i), true)).renderer;
		Vs2ObjectScript objects = Part(root, "Vs2Objects", Vector3.zero, false).AddComponent<Vs2ObjectScript>();
		// The object mover gets the very same layer array as the controller.
		objects.objects = vs2.layers;
		objects.startPosition = P(root, "Vs2ObjectStart", new Vector3(0, 0, 25));
		objects.endPosition = P(root, "Vs2ObjectEnd", new Vector3(0, 0, 0));
		objects.startAnimation = true;
		Vs2CameraScript cams = Part(root, "Vs2Cameras", Vector3.zero, false).AddComponent<Vs2CameraScript>();
		cams.cameras = new Camera[] { root.GetComponentInChildren<Camera>() };
		cams.startPosition = P(root, "Vs2CameraStart", new Vector3(0, 1, -6));
		// The camera markers differ only in height, from y 1 down to y -9.
		cams.endPosition = P(root, "Vs2CameraEnd", new Vector3(0, -9, -6));
		cams.startAnimation = true;
		Vs2SwapTextureScript swap = Part(root, "Vs2Swap", Vector3.zero, false).AddComponent<Vs2SwapTextureScript>();
		swap.textures = Texs("Vs2Layer", 2);
		swap.planes = planes;
		return root;
	}

	static GameObject Particles()
	{
		GameObject root;
		Vis<Vs5ControllerScript>("Vs5_Particles", true, out root);
		for (int i = 0; i < 3; i++)
		{
			// Particles sit at x -2, 0 and 2, two units in front of the root.
			ParticleMoveScript particle = Part(root, "Vs5Particle" + i, new Vector3(2 * i - 2, 0, 2), true).AddComponent<ParticleMoveScript>();
			particle.startAnim = true;
			particle.speed = 0.02f;
		}
		Spinner(root, "Vs5Spinner", new Vector3(0, 0, 15), 60);
		return root;
	}

	static GameObject Rings()
	{
		GameObject root;
		Vis<Vs6ControllerScript>("Vs6_Rings", true, out root);
		Vs6CreateParticles create = Part(root, "Vs6Emitter", new Vector3(0, 0, 10), false).AddComponent<Vs6CreateParticles>();
		create.particle = Host.Prefab("Vs6Particle");
		create.particle.AddComponent<MeshRenderer>();
		create.particle.AddComponent<Vs6ParticleMoveScript>();
		Spinner(root, "Vs6Ring", new Vector3(0, 0, 10), -90);
		return root;
	}

	static GameObject Cubes()
	{
		GameObject root;
		Vis<Vs7ControllerScript>("Vs7_Cubes", true, out root);
		root.GetComponentInChildren<Camera>().gameObject.AddComponent<Vs7CameraMoveScript>();
		CubeControlScript cubes = Part(root, "Vs7CubeControl", Vector3.zero, false).AddComponent<CubeControlScript>();
		cubes.cubes = new GameObject[3];
		// The cubes sit at x -4, 0 and 4, far out at z 700.
		for (int i = 0; i < 3; i++) cubes.cubes[i] = Part(root, "Vs7Cube" + i, new Vector3(4 * i - 4, 2, 700), true);
		Spinner(root, "Vs7Spinner", new Vector3(0, 0, 8), 30);
		return root;
	}

	public static void Build(VisualizerMasterScript vms)
	{
		// Array order is the visualizer index: after the four named in the header, Splines is 4
		// and Cubes is 8.
		vms.visualizerPrefabs = new GameObject[] { Tunnel(), Circuit(), Comets(), Lasers(), Splines(), Layers(), Particles(), Rings(), Cubes() };
		vms.transitionPrefabs = Host.Prefab("Transition");
		Part(vms.transitionPrefabs, "TransitionCamera", new Vector3(0, 1, -6), false).AddComponent<Camera>();
		Part(vms.transitionPrefabs, "TransitionFlash", new Vector3(0, 0, 5), true).AddComponent<TransitionObjectScript>();
		vms.visualizerMask = new GameObject("VisualizerMask");
		vms.visualizerMask.transform.position = new Vector3(0, 1, -5);
		vms.maskRenderer = vms.visualizerMask.AddComponent<MeshRenderer>();
		// The mask is switched off after its renderer has been stored.
		vms.visualizerMask.SetActiveRecursively(false);
		// The cross-fader is a standalone scene object with a 4 × 4 texture named "FadeBlack".
		CrossFadeScript fader = new GameObject("CrossFade").AddComponent<CrossFadeScript>();
		fader.fadeTexture = new Texture2D(4, 4);
		fader.fadeTexture.name = "FadeBlack";
	}
}

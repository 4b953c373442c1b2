/*
 * Plays a per-song sequence of visualizer scenes built from prefabs, swapping to the next one on a
 * timer. SetVisualizer draws a seeded play list of prefab indices, StartVisualizerChange shows its
 * first entry, and Update then calls TransitionVisualizer every visualizerChangeInterval seconds.
 * Transitions wait while the track is moving or the screen is desaturating, and use the outgoing
 * scene's BaseVisualizer transition mode to choose a crossfade or a go-through swap. Live
 * instances sit in activeObjects, indexed by prefab index, with curVisualizer marking the one on
 * screen and isFading blocking overlapping fades. Each new scene gets RandConfig with a seed
 * derived from the song seed and its prefab index.
 */
using UnityEngine;
using System.Collections;
using System;

public class VisualizerMasterScript : MonoBehaviour
{
    public float param0;
    public float param1;
    public float param2;
    public float param3;
    public GameObject[] visualizerPrefabs;
	/// <summary>
	/// Two pairs of prefab indices: SetVisualizer keeps only one member of each pair in a given
	/// song's play list.
	/// </summary>
	public int tunnelAIdx;
	public int tunnelBIdx = 1;
	public int spinnerAIdx = 2;
	public int spinnerBIdx = 3;
    public GameObject transitionPrefabs;
    /// <summary>
    /// One slot per prefab, indexed by prefab index rather than by play-list position, so each
    /// prefab has at most one live instance.
    /// </summary>
    public GameObject[] activeObjects;
    public GameObject transitionObject;
    /// <summary>
    /// Prefab index (and activeObjects slot) of the scene currently on screen, not a position in
    /// visualizerPlayIndex.
    /// </summary>
    private int curVisualizer;
    /// <summary>
    /// Position in visualizerPlayIndex; Update wraps it with a modulo so the list repeats if the
    /// song outlasts it.
    /// </summary>
    private int visualIndex;
    private int[] visualizerPlayIndex;
    /// <summary>
    /// Seconds between changes; also sets how many play-list entries SetVisualizer draws from the
    /// song length.
    /// </summary>
    private float visualizerChangeInterval = 50f;
    private float maxVisualizerInSong = 5f;

    private System.Random random;
    private GameManageScript gameManageScript;

    private float startVisualizerChangeTime;
    private bool startVisualizerChange;
    private int Seed;

    public Camera[] trackCamera;
    public bool isFading = false;
    public float fadeTime = 1f;
    private TrackMoveScript trackMoveScript;
    private ScoreSystemScript scoreSystemScript;
    /// <summary>
    /// The two layers alternate in prepVisualizer so that an incoming scene can be drawn on a
    /// different layer from the previous one.
    /// </summary>
    private int cullingLayerA = 30;
    private int cullingLayerB = 31;
    private int currentCullingLayer = 30;
    private DesaturateScript desaturateScript;
    /// <summary>
    /// Current mask opacity, shared across Fade calls.
    /// </summary>
    private float alpha = 1f;
    private GameDataScript gameDataScript;
    public GameObject visualizerMask;
    public Renderer maskRenderer;

    void Start()
    {
        // Must run before any other method touches activeObjects; the array length matches
        // visualizerPrefabs so every prefab index is a valid slot.
        this.activeObjects = new GameObject[this.visualizerPrefabs.Length];

        this.gameManageScript = (GameManageScript)GameObject.FindObjectOfType(typeof(GameManageScript));
        this.trackMoveScript = (TrackMoveScript)GameObject.FindObjectOfType(typeof(TrackMoveScript));
        this.scoreSystemScript = (ScoreSystemScript)GameObject.FindObjectOfType(typeof(ScoreSystemScript));
        this.desaturateScript = (DesaturateScript)GameObject.FindObjectOfType(typeof(DesaturateScript));
        this.gameDataScript = (GameDataScript)GameObject.FindObjectOfType(typeof(GameDataScript));

    }
    /// <summary>
    /// Flips currentCullingLayer between 30 and 31 and moves every transform of the given scene
    /// onto the new layer. Its cameras are set to draw only that layer, so while two scenes exist
    /// during DoCrossFade each scene's cameras draw only the objects on that scene's layer.
    /// </summary>
    void prepVisualizer(GameObject visualizer)
    {
        if (currentCullingLayer == cullingLayerA)
        {
            currentCullingLayer = cullingLayerB;
        }
        else
        {
            currentCullingLayer = cullingLayerA;
        }
        Component[] childObjs = visualizer.GetComponentsInChildren<Transform>();
        foreach (Transform t in childObjs)
        {
            t.gameObject.layer = currentCullingLayer;
        }
        Camera[] childCameras = visualizer.GetComponentsInChildren<Camera>();
        foreach (Camera c in childCameras)
        {
            // A mask with a single bit set means the camera culls every layer except this one,
            // e.g. layer 31 gives only bit 31.
            c.cullingMask = 1 << currentCullingLayer;

        }

    }
    /// <summary>
    /// Must run before PreLoadVisualizers or StartVisualizerChange, which read the list it builds;
    /// the same seed always gives the same list and the same tunnel and spinner choice.
    /// </summary>
    public void SetVisualizer(float songLength, int seed)
    {
        // One entry per full interval plus one, e.g. a 180 second song with a 50 second interval
        // gives 180/50 = 3, plus 1, so 4 entries.
        int maxVis = (int)(songLength / visualizerChangeInterval) +1;
        this.visualizerPlayIndex = new int[maxVis];

        this.Seed = seed;

        this.random = new System.Random(this.Seed);
        // Next(2) returns 0 or 1, so each B variant is chosen with even odds.
        bool useTunnelB = random.Next(2) >= 1;
        bool useSpinnerB = random.Next(2) >= 1;
        Util.Debug_Log("useTunnelB " + useTunnelB + " useSpinnerB " + useSpinnerB);
        int lastVis = -1;
        for (int i = 0; i < maxVis; i++)
        {
            
            // Starting at lastVis forces the while loop to draw at least once.
            int result = lastVis;
			// Draws are rejected until the index differs from the previous entry and is not the
			// excluded member of either pair, so adjacent entries always differ; the loop needs at
			// least one index that passes, or it keeps drawing. With one prefab a single draw is
			// taken, which can only be 0.
			if (this.visualizerPrefabs.Length > 1)
			{
	            while (result == lastVis ||
	               (useTunnelB && result == tunnelAIdx) ||
	               (!useTunnelB && result == tunnelBIdx) ||
	               (useSpinnerB && result == spinnerAIdx) ||
	               (!useSpinnerB && result == spinnerBIdx))
					result = random.Next(this.visualizerPrefabs.Length);
				}
			else
				result = random.Next(this.visualizerPrefabs.Length);
            
            visualizerPlayIndex[i] = result;
            lastVis = result;
            Util.Debug_Log("visualizerPlayIndex " + i + "= " + visualizerPlayIndex[i]);
        }
    }
    public void PreLoadVisualizers()
    {
        for (int i = 0; i < visualizerPlayIndex.Length; i++)
        {
            
            // Slots are keyed by prefab index, so a scene that appears twice in the play list
            // replaces its earlier instance, which is destroyed first.
            if (this.activeObjects[visualizerPlayIndex[i]])
                Destroy(this.activeObjects[visualizerPlayIndex[i]]);
            this.activeObjects[visualizerPlayIndex[i]] = (GameObject)GameObject.Instantiate(this.visualizerPrefabs[visualizerPlayIndex[i]], this.transform.position, this.transform.rotation);
            // Preloaded instances start deactivated; ActiveVisualizer or DoFade3 switch them on
            // when needed.
            this.activeObjects[visualizerPlayIndex[i]].SetActiveRecursively(false);

        }

    }
    /// <summary>
    /// Resets the timer and play position, then builds the first entry's scene at once with no
    /// transition.
    /// </summary>
    public void StartVisualizerChange()
    {
        Util.Debug_Log("*******StartVisualizerChange******");
        this.startVisualizerChangeTime = Time.time;
        this.startVisualizerChange = true;
        visualIndex = 0;
        this.InitVisalizer(visualizerPlayIndex[visualIndex]);

    }


    void Update()
    {
        // Once the interval has elapsed this runs every frame until a transition is accepted,
        // because the timer is only reset on success.
        if (this.startVisualizerChange && Time.time - this.startVisualizerChangeTime > this.visualizerChangeInterval)
        {
            {
                Util.Debug_Log("***** VisualizerCHANGE*** " + visualizerPlayIndex[((visualIndex + 1) % visualizerPlayIndex.Length)]);
                // The target is the next entry, wrapping to entry 0 after the last, e.g. with 4
                // entries index 3 goes to 0.
                if (TransitionVisualizer(visualizerPlayIndex[((visualIndex + 1) % visualizerPlayIndex.Length)]))
                {
                    // The timer restarts when the transition begins, so the next interval includes
                    // the time the fade takes.
                    visualIndex = (visualIndex + 1) % visualizerPlayIndex.Length;

                    this.startVisualizerChangeTime = Time.time;


                }
            }
           
        }
    }
    /// <summary>
    /// Returns false, leaving Update to retry next frame, while the track is moving or the screen
    /// is desaturating. Otherwise it starts the transition named by the outgoing scene's
    /// BaseVisualizer and returns true, even when the chosen path then does nothing because the
    /// target is already showing or a fade is running.
    /// </summary>
    private bool TransitionVisualizer(int index)
    {
		if(this.trackMoveScript.isMovingTrack())
			return false;
		
		if(this.desaturateScript.isDesaturating)
			return false;
		
        

        BaseVisualizer bv = GetCurrentBaseVisualizer();
        switch (bv.transition)
        {
            case BaseVisualizer.TRANSITION.CROSSFADE:
                this.CrossFadeVisualizer(index);
                break;
            case BaseVisualizer.TRANSITION.GOINGTHROUGH:
                StartCoroutine(this.GoThoughVisualizer(index));
                break;
        }
        return true;
    }

    public void StartAnimation()
    {
    }
    public void StopAnimation()
    {
    }
    /// <summary>
    /// Stores param3 and forwards it to the current scene's BaseVisualizer; if that scene has none,
    /// only the field changes.
    /// </summary>
    public void SetParam3(float value)
    {
        value = UnityEngine.Random.value;
        this.param3 = value;
        BaseVisualizer bv = (BaseVisualizer)this.activeObjects[this.curVisualizer].GetComponentInChildren(typeof(BaseVisualizer));
        if (!bv)
            return;
        bv.param3 = param3;
    }
    /// <summary>
    /// Derives a per-scene seed: the song seed is divided by 37, truncated toward zero, then
    /// multiplied by index plus 3. For example, seed 740 and index 2 give 740/37 = 20, then 20 * 5
    /// = 100.
    /// </summary>
    private int makePerVisualizerSeed(int visIdx)
    {
        int visSeed = this.Seed;
        // Any seed from -36 to 36 becomes 0, which makes every index's seed 0. Seeds above 2^24
        // lose precision in the float cast, and C# int multiplication wraps silently by default.
        visSeed = (int)((float)(visSeed) / (37.0f));
        visSeed = visSeed * (visIdx + 3);
        return (visSeed);
    }
    /// <summary>
    /// Switches between preloaded instances without destroying either one: the current scene is
    /// deactivated, the target is activated and reconfigured. The target slot must already hold an
    /// instance, as PreLoadVisualizers provides.
    /// </summary>
    public void ActiveVisualizer(int curVis)
    {
        if (activeObjects[this.curVisualizer].active == true)
            activeObjects[this.curVisualizer].SetActiveRecursively(false);


        // curVisualizer must change between the two steps, since the deactivation above and the
        // activation below read it.
        this.curVisualizer = curVis;
        if (activeObjects[this.curVisualizer].active == false)
            activeObjects[this.curVisualizer].SetActiveRecursively(true);



        this.StopAnimation();
        int visSeed = makePerVisualizerSeed(curVisualizer);
        {
            BaseVisualizer bv = this.GetCurrentBaseVisualizer();

            if (bv)
            {
                Util.Debug_Log("ActiveVisualizer calling RandConfig");
                bv.RandConfig(visSeed);
            }
            else
            {
                Util.Always_Log("missing curBasVis" + curVis);
            }
        }

    }
    /// <summary>
    /// Swaps scenes with no fade. The current instance is destroyed, the target slot is filled with
    /// a fresh instance, glow is set from the game settings, and the scene is seeded.
    /// </summary>
    public void InitVisalizer(int curVis)
    {
        if (this.activeObjects[this.curVisualizer])
            Destroy(this.activeObjects[this.curVisualizer]);

        this.curVisualizer = curVis;

        // Clears any instance already in the target slot, such as a preloaded one; when the target
        // equals the old index this slot was already emptied above.
        if (this.activeObjects[this.curVisualizer])
            Destroy(this.activeObjects[this.curVisualizer]);

        this.activeObjects[this.curVisualizer] = (GameObject)GameObject.Instantiate(this.visualizerPrefabs[this.curVisualizer], this.transform.position, this.transform.rotation);


        this.StopAnimation();

        Camera[] childCameras = activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
        foreach (Camera c in childCameras)
        {

            GlowEffect glowEffects = (GlowEffect)c.gameObject.GetComponent(typeof(GlowEffect));
            if (glowEffects)
            {
                // Glow is turned on or off on every camera of the new scene according to the
                // disableGlowEffect setting.
                glowEffects.enabled = !gameDataScript.disableGlowEffect;
            }

        }

        {

            int visSeed = makePerVisualizerSeed(curVisualizer);
            {
                BaseVisualizer bv = this.GetCurrentBaseVisualizer();

                if (bv)
                {
                    Util.Debug_Log("InitVisalizer calling RandConfig");
                    bv.RandConfig(visSeed);
                }
                else
                {
                    Util.Always_Log("missing curBasVis" + curVis);
                }
            }
        }
    }
    public BaseVisualizer GetCurrentBaseVisualizer()
    {
        // Returns null when the slot is empty; Unity's object truth test also treats a destroyed
        // instance as empty.
        return this.activeObjects[this.curVisualizer] ?
            (BaseVisualizer)this.activeObjects[this.curVisualizer].GetComponentInChildren(typeof(BaseVisualizer)) : null;
    }
    /// <summary>
    /// Ignored when the target is already on screen or another fade holds isFading. Otherwise it
    /// runs the mask fade through black when cross-fading is disabled, or the overlapping crossfade
    /// when it is not.
    /// </summary>
    public void CrossFadeVisualizer(int index)
    {
        if (this.curVisualizer == index || this.isFading)
            return;

		if(gameDataScript.disableCrossFade)
		{
			 StartCoroutine(this.SimpleDoFade(index));
		}
		else
		{
       		 StartCoroutine(this.DoCrossFade(index));
		}
    }
    /// <summary>
    /// Starts DesaturatePro below as a coroutine on the current scene.
    /// </summary>
    public void StartDesaturateVisualizer(float alpha)
    {
        StartCoroutine(this.DesaturatePro(alpha));
    }
    /// <summary>
    /// Clears the desaturation flag on CrossFadeScript.use, which TransitionVisualizer also checks
    /// before allowing a change.
    /// </summary>
    public void StopStartDesaturateVisualizer()
    {
        if (CrossFadeScript.use.isDesaturating == true)
        {

            CrossFadeScript.use.isDesaturating = false;
        }
    }
    /// <summary>
    /// Waits for the outgoing scene's own ReadyToTransition coroutine to finish, then replaces it
    /// through InitVisalizer; isFading is not set on this path.
    /// </summary>
    private IEnumerator GoThoughVisualizer(int index)
    {
        if (this.curVisualizer == index)
            yield break;

        yield return this.StartCoroutine(this.GetCurrentBaseVisualizer().ReadyToTransition());
        this.InitVisalizer(index);
        yield return 0;
    }

    /// <summary>
    /// Fades through an intermediate scene built from transitionPrefabs: from the current scene to
    /// the intermediate one, then from the intermediate one to a freshly built target.
    /// </summary>
    private IEnumerator DoFade2(int fadeinVis)
    {
        if (this.transitionObject)
            Destroy(this.transitionObject);
        this.transitionObject = (GameObject)GameObject.Instantiate(this.transitionPrefabs, this.transform.position, this.transform.rotation);


        Camera[] cams = transitionObject.GetComponentsInChildren<Camera>();
		
		for (int i = 0; i < cams.Length; i++)
		{
			cams[i].gameObject.active = false;
		}
		
		Camera[] camsFadeOut = activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
		
        // The outgoing scene is destroyed only after this fade completes, so both scenes exist
        // while CrossFadePro runs.
        yield return this.StartCoroutine(CrossFadeScript.use.CrossFadePro(camsFadeOut, cams, 4.0f,0,this.trackCamera));

        if (this.activeObjects[this.curVisualizer])
            Destroy(this.activeObjects[this.curVisualizer]);
		
		if (this.activeObjects[fadeinVis])
            Destroy(this.activeObjects[fadeinVis]);
		
		
		this.activeObjects[fadeinVis] = (GameObject)GameObject.Instantiate(this.visualizerPrefabs[fadeinVis], this.transform.position, this.transform.rotation);

		{
			cams = this.activeObjects[fadeinVis].GetComponentsInChildren<Camera>();
			
			for (int i = 0; i < cams.Length; i++)
			{
				cams[i].gameObject.active = false;
			}

		}
		
		// The second fade goes from the intermediate scene to the new target, whose cameras were
		// collected just above.
		camsFadeOut = transitionObject.GetComponentsInChildren<Camera>();
		yield return this.StartCoroutine(CrossFadeScript.use.CrossFadePro(camsFadeOut, cams, 4.0f,0,this.trackCamera));
		
   		if (this.transitionObject)
            Destroy(this.transitionObject);
		
		this.curVisualizer = fadeinVis;
		
		//init visualizer
		{

			
			int visSeed = makePerVisualizerSeed(curVisualizer);
			{
		            BaseVisualizer bv = this.GetCurrentBaseVisualizer();

					if(bv)
					{
						Util.Debug_Log("DoFade2 calling RandConfig");
						bv.RandConfig(visSeed);
					}
					else
					{
						Util.Debug_Log("missing curBasVis");
					}

			}
		}
    }

    /// <summary>
    /// Uses the preloaded instance in the target slot, which must exist, and deactivates rather
    /// than destroys the outgoing scene so it can be reused.
    /// </summary>
    private IEnumerator DoFade3(int fadeinVis)
    {
		this.activeObjects[fadeinVis].SetActiveRecursively(true);
		
       Camera[] cams = activeObjects[fadeinVis].GetComponentsInChildren<Camera>();
		for (int i = 0; i < cams.Length; i++)
		{
			cams[i].gameObject.active = false;
		}
		
		Camera[] camsFadeOut = activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
		
        yield return this.StartCoroutine(CrossFadeScript.use.CrossFadePro(camsFadeOut, cams, 4.0f,0,this.trackCamera));

        // curVisualizer still names the outgoing scene here; it is only moved to the target after
        // the fade.
        if (this.activeObjects[this.curVisualizer].active == true)
            activeObjects[this.curVisualizer].SetActiveRecursively(false);
		
	
		
		this.curVisualizer = fadeinVis;
		
		//init visualizer
		{
			int visSeed = makePerVisualizerSeed(curVisualizer);
		            BaseVisualizer bv = this.GetCurrentBaseVisualizer();

					if(bv)
					{
						Util.Debug_Log("\t\t\t\t\t\t\tDoFade3 calling RandConfig");
						bv.RandConfig(visSeed);
					}
					else
					{
						Util.Debug_Log("\t\t\t\t\t\t\tmissing curBasVis");
					}
		}
    }
	
	

	/// <summary>
	/// Builds a fresh target instance on the other culling layer, overlaps it with the current
	/// scene through CrossFadePro, then destroys the old scene. isFading stays true for the whole
	/// run, which makes CrossFadeVisualizer refuse a second fade. That guard also keeps fadeinVis
	/// different from curVisualizer, which matters because the old scene is destroyed by slot.
	/// </summary>
	private IEnumerator DoCrossFade(int fadeinVis)
	{
	this.isFading = true;
		
		if (this.activeObjects[fadeinVis])
            Destroy(this.activeObjects[fadeinVis]);
		
		
		
		this.activeObjects[fadeinVis] = (GameObject)GameObject.Instantiate(this.visualizerPrefabs[fadeinVis], this.transform.position, this.transform.rotation);


		// Moves the new scene onto the other culling layer before its cameras start drawing.
		prepVisualizer(this.activeObjects[fadeinVis]);
		
		
		{
			int visSeed = makePerVisualizerSeed(fadeinVis);
			{
		            BaseVisualizer bv = (BaseVisualizer)this.activeObjects[fadeinVis].GetComponentInChildren(typeof(BaseVisualizer));
					// The incoming scene is marked as not in transition and the outgoing one as in
					// transition, before the new scene is seeded.
					bv.beingTranstioning = false;
					BaseVisualizer curBv = this.GetCurrentBaseVisualizer();
					curBv.beingTranstioning = true;

					if(bv)
					{
						Util.Debug_Log("\t\t\t\t\t\t\tDoFade calling RandConfig");
						bv.RandConfig(visSeed);
					}
					else
					{
						Util.Debug_Log("\t\t\t\t\t\t\tmissing curBasVis");
					}

			}
		}
		
		
	
		 // Incoming cameras are deactivated before CrossFadePro takes them; with glow disabled,
		 // glow is also turned off on both scenes' cameras.
		 Camera[] cams = this.activeObjects[fadeinVis].GetComponentsInChildren<Camera>();
		for (int i = 0; i < cams.Length; i++)
		{
			cams[i].gameObject.active = false;
		    
			 if(gameDataScript.disableGlowEffect)
			 {
		        GlowEffect glowEffects = (GlowEffect)cams[i].gameObject.GetComponent(typeof(GlowEffect));
	            if (glowEffects)
	            {
	                glowEffects.enabled = false;
				}
	            }
		}
	
		Camera[] camsFadeOut = activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
		for (int i = 0; i < camsFadeOut.Length; i++)
		{
		
			 if(gameDataScript.disableGlowEffect)
			 {
		        GlowEffect glowEffects = (GlowEffect)camsFadeOut[i].gameObject.GetComponent(typeof(GlowEffect));
	            if (glowEffects)
	            {
	                glowEffects.enabled = false;
				}
	        }
		    
		}
		
			yield return  this.StartCoroutine( CrossFadeScript.use.CrossFadePro(camsFadeOut,cams,4.0f,0,this.trackCamera));
		
		// When glow is allowed, the new scene's glow is turned back on only after the fade
		// completes.
		if(!gameDataScript.disableGlowEffect)
		{
			for (int i = 0; i < cams.Length; i++)
			{
				GlowEffect glowEffects = (GlowEffect)cams[i].gameObject.GetComponent(typeof(GlowEffect));
	            if (glowEffects)
	            {
	                glowEffects.enabled = true;
	            }
			}
		}
		   		// The old slot must be destroyed before curVisualizer moves to the new index,
		   		// because it is found through curVisualizer.
		   		if (this.activeObjects[this.curVisualizer])
            Destroy(this.activeObjects[this.curVisualizer]);
        
		// Releasing isFading and calling SetMoveTrack(false) come last, after the new scene is the
		// current one.
		this.curVisualizer = fadeinVis;
		this.isFading = false;
		this.trackMoveScript.SetMoveTrack(false);
	}


	   /// <summary>
	   /// Fades the current scene out, replaces it with a fresh target instance, then fades that
	   /// in; the two scenes never show together.
	   /// </summary>
	   private IEnumerator DoFade(int fadeinVis)
    {
	this.isFading = true;
	
		 Camera[]  cams = this.activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
		for (int i = 0; i < cams.Length; i++)
		{
			if(gameDataScript.disableGlowEffect)
			{
	            GlowEffect glowEffects = (GlowEffect)cams[i].gameObject.GetComponent(typeof(GlowEffect));
	            if (glowEffects)
	            {
	                glowEffects.enabled = false;
	            }
			}
		}
		
		// FadePro with false is used for the outgoing cameras here and with true for the incoming
		// cameras below.
		yield return this.StartCoroutine(CrossFadeScript.use.FadePro( cams,this.trackCamera,false));
		
		
		if (this.activeObjects[this.curVisualizer])
            Destroy(this.activeObjects[this.curVisualizer]);
		
		if (this.activeObjects[fadeinVis])
            Destroy(this.activeObjects[fadeinVis]);
		
		
		this.activeObjects[fadeinVis] = (GameObject)GameObject.Instantiate(this.visualizerPrefabs[fadeinVis], this.transform.position, this.transform.rotation);
		
		
		
		
		// Unity runs Destroy at the end of the frame, so GetCurrentBaseVisualizer below can still
		// reach the outgoing scene.
		BaseVisualizer newBv = (BaseVisualizer)this.activeObjects[fadeinVis].GetComponentInChildren(typeof(BaseVisualizer));
        newBv.beingTranstioning = false;
		
		
		int visSeed = makePerVisualizerSeed(fadeinVis);
		{
		            BaseVisualizer curBv = this.GetCurrentBaseVisualizer();
					curBv.beingTranstioning = true;
					
					if(newBv)
					{
						Util.Debug_Log("FadePro calling RandConfig");
						newBv.RandConfig(visSeed);
					}
					else
					{
						Util.Debug_Log("missing curBasVis");
					}

	  }
		
		
		
		
		 Camera[]  camsFadeIn = this.activeObjects[fadeinVis].GetComponentsInChildren<Camera>();
		for (int i = 0; i < camsFadeIn.Length; i++)
		{
			if(gameDataScript.disableGlowEffect)
			{
				
            GlowEffect glowEffects = (GlowEffect)camsFadeIn[i].gameObject.GetComponent(typeof(GlowEffect));
            if (glowEffects)
            {
                glowEffects.enabled = false;
            }
			
			}
			
		}
		
		
		yield return this.StartCoroutine(CrossFadeScript.use.FadePro(camsFadeIn,this.trackCamera,true));
		
		
		
		
		
		this.curVisualizer = fadeinVis;
		this.isFading = false;
		this.trackMoveScript.SetMoveTrack(false);
		yield return 0;
    }
	
    /// <summary>
    /// Hides the swap behind a black mask: the mask fades in, scenes are swapped while the screen
    /// is covered, then the mask fades away. This is the path CrossFadeVisualizer uses when
    /// cross-fading is disabled.
    /// </summary>
    private IEnumerator SimpleDoFade(int fadeinVis)
    {
	this.isFading = true;
	
		 Camera[]  cams = this.activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
		for (int i = 0; i < cams.Length; i++)
		{
			if(gameDataScript.disableGlowEffect)
			{
	            GlowEffect glowEffects = (GlowEffect)cams[i].gameObject.GetComponent(typeof(GlowEffect));
	            if (glowEffects)
	            {
	                glowEffects.enabled = false;
	            }
			}
		}
		// The mask must be active before Fade starts writing its colour.
		this.visualizerMask.SetActiveRecursively(true);
			yield return this.StartCoroutine( Fade(false));

		
		// Both slots are cleared and the target rebuilt while the mask fully covers the view.
		if (this.activeObjects[this.curVisualizer])
            Destroy(this.activeObjects[this.curVisualizer]);
		
		if (this.activeObjects[fadeinVis])
            Destroy(this.activeObjects[fadeinVis]);
		
		
		this.activeObjects[fadeinVis] = (GameObject)GameObject.Instantiate(this.visualizerPrefabs[fadeinVis], this.transform.position, this.transform.rotation);
		
		
		
		
		BaseVisualizer newBv = (BaseVisualizer)this.activeObjects[fadeinVis].GetComponentInChildren(typeof(BaseVisualizer));
        newBv.beingTranstioning = false;
		
		
		int visSeed = makePerVisualizerSeed(fadeinVis);
		{
		            BaseVisualizer curBv = this.GetCurrentBaseVisualizer();
					curBv.beingTranstioning = true;
					
					if(newBv)
					{
						Util.Debug_Log("SimpleDoFade calling RandConfig");
						newBv.RandConfig(visSeed);
					}
					else
					{
						Util.Always_Log("SimpleDoFade missing curBasVis" + fadeinVis);
					}

	  }
		
		
		
		
		 Camera[]  camsFadeIn = this.activeObjects[fadeinVis].GetComponentsInChildren<Camera>();
		for (int i = 0; i < camsFadeIn.Length; i++)
		{
			if(gameDataScript.disableGlowEffect)
			{
				
            GlowEffect glowEffects = (GlowEffect)camsFadeIn[i].gameObject.GetComponent(typeof(GlowEffect));
            if (glowEffects)
            {
                glowEffects.enabled = false;
            }
			
			}
			
		}
		
		// Fade(true) lowers the mask from opaque to clear, revealing the new scene.
		yield return this.StartCoroutine( Fade(true));
		
		this.curVisualizer = fadeinVis; 
		// The mask is hidden after the fade, which also hides any small opacity left from the last
		// step.
		this.visualizerMask.SetActiveRecursively(false);
		this.isFading = false;
		this.trackMoveScript.SetMoveTrack(false); 
	

		yield return 0;
    }
	
	  /// <summary>
	  /// Desaturates the current scene's cameras through CrossFadeScript.use.
	  /// </summary>
	  private IEnumerator DesaturatePro(float alpha)
    {

		if( CrossFadeScript.use.isDesaturating)
		{
		        // If a desaturation is already running, this only waits one frame and then
		        // continues.
		        yield return 0;
		}	
		 Camera[]  cams = this.activeObjects[this.curVisualizer].GetComponentsInChildren<Camera>();
		 yield return this.StartCoroutine(CrossFadeScript.use.DesaturatePro( cams,this.trackCamera,2));
		
		yield return 0;
    }
    /// <summary>
    /// Animates the mask's black colour over about one second at alphaSpeed 1. Fade(true) runs
    /// opacity from 1 down to 0, and Fade(false) runs it from 0 up to 1.
    /// </summary>
    IEnumerator Fade(bool fadein)
    {
		
		
        float alphaSpeed;
        bool fadeOut;
        // The local fadeOut flag names the direction of the opacity change, so it is true exactly
        // when fadein is true.
        if (fadein)
        {
            alpha = 1.0f;
            fadeOut = true;
        }
        else
        {
            alpha = 0.0f;
            fadeOut = false;
        }
		alphaSpeed = 1.0f;
        if (fadeOut)
        {
            while (alpha > 0f)
            {
				// The colour is written before each frame's step, so the last value written stays
				// just above 0. At 60 frames per second alpha drops about 0.0167 per frame, so the
				// final value is around 0.01.
				maskRenderer.material.SetColor("_Color", new Color(0f,0f,0f,alpha));

			    yield return 0;

                alpha -= Time.deltaTime*alphaSpeed;
            }
        }
        else
        {
            // Likewise the rising loop's last written value is at most 1 and may stop a fraction
            // short of full opacity.
            while (alpha <= 1f)
            {
				maskRenderer.material.SetColor("_Color", new Color(0f,0f,0f,alpha));

			    yield return 0;

                alpha += Time.deltaTime*alphaSpeed;
            }
        }
			
		
    }
	
	}

/*
 * Morphs the meshes of every object in m_OrgObjects by blending vertex positions between two
 * neighbouring entries of m_Meshes, and optionally adds an offset blended from m_CurveMesh. Awake
 * checks the source meshes and gives each object its own mesh instance, which SetComplexMorph then
 * overwrites. Start finds the TrackMoveScript and Vs3ControllerScript that Update and
 * triggerCurveChange use. Update does work only while a shape change or a curve blend is active.
 * It turns the accumulated time into a fractional mesh index through the wrap mode and passes it
 * to SetMorph.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]

public class TubeMashMorpher : MonoBehaviour
{
	/// <summary>
	/// Key shapes for the morph. Awake requires at least two of them, none null, and every one with
	/// the same vertex count as m_Meshes[0].
	/// </summary>
	public Mesh[] m_Meshes;
	
	public bool m_AnimateAutomatically=true;
	public float m_OneLoopLength=1;
	public WrapMode m_WrapMode=WrapMode.Loop;
	/// <summary>
	/// Divides the time step, so with m_OneLoopLength 1 and 0.5 here, m_AutomaticTime advances 2
	/// per second and one mesh-to-mesh morph takes half a second.
	/// </summary>
	public float fractionOfTImeInMorph=0.5f;
	
	private float m_AutomaticTime=0;
	private int m_SrcMesh=0;
	public int m_SrcCurveMesh=0;
	public int m_DstCurveMesh=1;

	public Mesh[] m_OrgMesh;
	public GameObject[] m_OrgObjects;
	public float speed=1.0f;
	public bool m_blendCurveMesh=false;
	public Mesh[]  m_CurveMesh;
	
	bool canDoChangeShape = false;
	float curCurveTime = 0.0f;
	public int curCurveIndex=0;
	public float trackswingDir=0.0f;
	
	System.Random random;
	TrackMoveScript trackMoveScript;
	bool isPause=false;
	Vs3ControllerScript vs3ControllerScript;
	
	/// <summary>
	/// Snaps every morphed mesh to one key shape and sets m_AutomaticTime to that index, so later
	/// automatic morphing continues from this mesh.
	/// </summary>
	public void setMeshIndex(int index){
		for (int i=0;i<m_OrgMesh.Length;i++){
            m_OrgMesh[i].vertices = m_Meshes[index].vertices;
			m_OrgMesh[i].RecalculateBounds();
		}
		m_AutomaticTime = index;
	}

    /// <summary>
    /// The meshes in m_OrgMesh are per-object copies made by filter.mesh in Awake, and Unity does
    /// not free such copies, so they are destroyed here.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < m_OrgMesh.Length; i++)
        {
            if (m_OrgMesh[i])
			{
				Destroy(m_OrgMesh[i]);
            }
        }
    }
	
	/// <summary>
	/// Curve vertices are read by the same index i as the form vertices, so every curve mesh needs
	/// at least as many vertices as the form meshes.
	/// </summary>
	public void SetComplexMorph(int srcIndex,int dstIndex,int srcCurveIndex,int dstCurveIndex,float t,float c)
	{
		Vector3[] vertices=new Vector3[m_Meshes[srcIndex].vertexCount];

		if (m_blendCurveMesh == true) {
			Vector3[] verticesSrc = m_Meshes [srcIndex].vertices;
			Vector3[] verticesDst = m_Meshes [dstIndex].vertices;
			Vector3[] verticesCurveSrc = m_CurveMesh [srcCurveIndex].vertices;
			Vector3[] verticesCurveDst = m_CurveMesh [dstCurveIndex].vertices;

			// Once the source index moves on, for example when t passes from 0.98 to 1.02, the
			// pending shape change is cleared, so one triggerShapeChange morphs only to the next
			// mesh.
			if (m_SrcMesh != srcIndex) {
				Util.Debug_Log ("m_SrcMesh " + m_SrcMesh + "srcIndex " + srcIndex);
				canDoChangeShape = false;
				m_SrcMesh = srcIndex;
			}
			
			//
			// Start all of the vertices on the start mesh
			//
			for (int i = 0; i < vertices.Length; i++) {
				// now blend between srcMesh and dstMesh by holding curve and base same shape
				Vector3 curveValue = Vector3.Lerp (verticesCurveSrc [i], verticesCurveDst [i], c) - verticesCurveSrc [i];
				// The curve term is relative to the source curve. If the source x is 0, the
				// destination x is 2 and c is 0.5, then 1 is added, and c 0 adds nothing.
				vertices [i] = Vector3.Lerp (verticesSrc [i], verticesDst [i], t) + curveValue;
			}
		} else {
			Vector3[] verticesSrc = m_Meshes [srcIndex].vertices;
			Vector3[] verticesDst = m_Meshes [dstIndex].vertices;

			if (m_SrcMesh != srcIndex) {
				Util.Debug_Log ("m_SrcMesh " + m_SrcMesh + "srcIndex " + srcIndex);
				canDoChangeShape = false;
				m_SrcMesh = srcIndex;
			}
			
			//
			// Start all of the vertices on the start mesh
			//
			for (int i = 0; i < vertices.Length; i++) {
				vertices [i] = Vector3.Lerp (verticesSrc [i], verticesDst [i], t);

			}
		}
		
		//
		// Push the new vertex locations into the mesh
		//
		for (int i=0;i<m_OrgMesh.Length;i++){
			m_OrgMesh[i].vertices=vertices;
			m_OrgMesh[i].RecalculateBounds();
		}
	}
	
	/// <summary>
	/// The c argument is not used. The curve blend always runs from curve mesh 0 to curCurveIndex
	/// at curCurveTime.
	/// </summary>
	public void SetMorph(float t,float c)
	{
		int srcIndex=(int) t;
		// Clamping to Length-2 keeps srcIndex+1 valid. With 5 meshes, t 2.4 gives meshes 2 and 3
		// at blend 0.4, and t 4.0 gives meshes 3 and 4 at blend 1.
		srcIndex=Mathf.Clamp(srcIndex,0,m_Meshes.Length-2);

		float blend = Mathf.Clamp (t-srcIndex, 0, 1);	// should be between 0 and 1 because the curves will not have the same number of meshes as the form

		SetComplexMorph(srcIndex,srcIndex+1,0,curCurveIndex,blend,curCurveTime);
	}
	
	void Awake()
	{
		
		//
		// Check to make sure that the meshes are all there and have the same amout of vertices
		//
		for (int i=0;i<m_Meshes.Length;i++){
			if (m_Meshes[i]==null){
				Util.Always_Log("MeshMorpher mesh  "+i+" has not been setup correctly");
				m_AnimateAutomatically=false;
				return;
			}
		}
		
		// Every early return in Awake turns off m_AnimateAutomatically, so Update does nothing
		// afterwards.
		if (m_Meshes.Length < 2)
		{
			Util.Always_Log("The mesh morpher needs at least 2 source meshes");
			m_AnimateAutomatically = false;
			return;
		}
		
		m_OrgMesh=new Mesh[m_OrgObjects.Length];

		//
		// Add a mesh to morph. Start by assigning the first mesh and cloning the result.
		for (int i=0;i<m_OrgObjects.Length;i++){
			MeshFilter filter=m_OrgObjects[i].GetComponent(typeof(MeshFilter)) as MeshFilter;
			// Sets the shared source first, so that reading filter.mesh makes a private copy of
			// m_Meshes[0] for this object.
			filter.sharedMesh=m_Meshes[0];
			m_OrgMesh[i]=filter.mesh;
		}

		
		int numVertices=m_OrgMesh[0].vertexCount;

		for (int i=0;i<m_Meshes.Length;i++){
			if (m_Meshes[i].vertexCount!=numVertices){
				Util.Always_Log("Mesh "+i+" doesn't have the same number of vertices as the first mesh");
				m_AnimateAutomatically=false;
				return;
			}
			
		}
		
		// start curve shape time
		curCurveTime = Time.time;
		
		isPause=false;
    }

	
	public void triggerShapeChange()
	{
		Util.Debug_Log ("triggerShapeChange");
		if (canDoChangeShape == true)
			return;

		canDoChangeShape = true;
	}

	/// <summary>
	/// Ignored while a curve blend is running or while the controller is transitioning.
	/// </summary>
	public void triggerCurveChange()
	{
		if (m_blendCurveMesh == true) {
			return;
		}
		
		if(vs3ControllerScript.beingTranstioning == true) {
			return;
		}
		
		Util.Debug_Log ("triggerCurveChange");
		m_blendCurveMesh = true;
		curCurveTime = 0.0f;
		trackMoveScript.SetMoveTrack(true);
		
		// Picks a value from 1 to Length-1, so curve mesh 0, the fixed base in SetMorph, is never
		// chosen. With 9 curve meshes the range is 1 to 8.
		curCurveIndex=random.Next(m_CurveMesh.Length-1)+1;
		trackMoveScript.curveType=curCurveIndex;
		
		// Sets the swing angle for each curve type. An index with no case keeps the previous
		// trackswingDir.
		switch (curCurveIndex)
		{
		case 1:
			trackswingDir=15.5f;
			break;
			
		case 2:
			trackswingDir=-10.0f;
			break;
			
		case 3:
		case 5:
		case 6:
			trackswingDir=-25.0f;
			break;
			
		case 4:
		case 7:
		case 8:
			trackswingDir=25.0f;
			break;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (isPause)
			return;
		if (m_AnimateAutomatically)
		{ 
			if (!canDoChangeShape && !m_blendCurveMesh)
				return;				// dont bother burning cpu if it's not needed.
			float deltaTime = Time.deltaTime / m_OneLoopLength / fractionOfTImeInMorph;
			if (canDoChangeShape == true)
				m_AutomaticTime += deltaTime;
			
			if (m_blendCurveMesh == true) {
				// curCurveTime rises to 1 and then, with speed negated, falls back to 0. At speed
				// 1 that takes one second each way. At 0 the blend ends and the sign of speed is
				// restored.
				curCurveTime += speed * Time.deltaTime; 
				trackMoveScript.curveElapseTime = curCurveTime;
				// With trackswingDir 25, the track angle peaks at 25 when curCurveTime reaches 1.
				trackMoveScript.angleValue = curCurveTime * trackswingDir;
				
				if (curCurveTime > 1.0f) {
					curCurveTime = 1.0f;
					speed *= -1.0f;
				}
				if (curCurveTime < 0.0f) {
					curCurveTime = 0.0f;
					speed *= -1.0f;
					m_blendCurveMesh = false;
					trackMoveScript.SetMoveTrack(false);
				}
			}
				
			float morphIndex;
			
			// With 4 meshes, Loop gives the range 0 to just below 3 and PingPong gives 0 to 3 and
			// back. Any other mode stops at 3.
			if (m_WrapMode == WrapMode.Loop)
				morphIndex = Mathf.Repeat (m_AutomaticTime, m_Meshes.Length-1);
			else if (m_WrapMode == WrapMode.PingPong)
				morphIndex = Mathf.PingPong(m_AutomaticTime, m_Meshes.Length-1);
			else
				morphIndex = Mathf.Clamp(m_AutomaticTime, 0, m_Meshes.Length-1);
			
			SetMorph(morphIndex,0);
			if (vs3ControllerScript)
				vs3ControllerScript.canTransition = !m_blendCurveMesh;
		
		}
	}
	
	void Start () 
	{
		m_blendCurveMesh = false;
		canDoChangeShape = false;
		trackMoveScript = (TrackMoveScript)FindObjectOfType(typeof(TrackMoveScript));
		vs3ControllerScript = (Vs3ControllerScript)FindObjectOfType(typeof(Vs3ControllerScript));

		// Seeded from whole seconds of Time.time, so the curve sequence depends on when Start
		// runs.
		random=new System.Random((int)Time.time);
	}

	// blendCurveMesh must be false when starting vs3
	void OnEnable()
	{
		m_blendCurveMesh = false;
		canDoChangeShape = false;
	}
	
	public void DidPause(bool pause)
	{
		isPause=pause;
	}
	
}

/*
 * While startAnimation is on, spreads the objects evenly along the line from startPosition to
 * endPosition and loops them with a 10 second period. Each object grows from scale 0 to 1 over the
 * first 80% of its own cycle. On quit, the materials on the objects' child renderers are
 * destroyed.
 */
using UnityEngine;

public class Vs2ObjectScript : MonoBehaviour {

	public GameObject[] objects;
	private Vector3 orgStartPostion;
	public float speed = 0.2f;
	
	public WrapMode m_WrapMode = WrapMode.Loop;
	
	public bool startAnimation = false;
	
	public Transform startPosition;
	public Transform endPosition;
	
	public int startDepthValue = 20;
	
	public bool setClearFlag;
	
	Vector3 vZero;
	Vector3 vOne;
	
	bool fadeInScale = true;
	float fadeInDuration = 0.8f;
	
	
	// Use this for initialization
	void Start () {
		
		orgStartPostion = startPosition.position;
		
		// These are set one field at a time, giving the same values as Vector3.zero and
		// Vector3.one.
		vZero.z = 0;
		vZero.y = 0;
		vZero.x = 0;
		
		vOne.z = 1;
		vOne.y = 1;
		vOne.x = 1;
	}

	
	// Clean up freshly instantiated materials.
	void OnApplicationQuit () {
		foreach(GameObject obj in objects) {
			Renderer[] renderers = obj.GetComponentsInChildren<Renderer>();
			for(int i=0; i < renderers.Length; i++) {
				if(renderers[i].material) {
					Destroy(renderers[i].material);
				}
			}
		}
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		if (startAnimation)
		{
			for(int i = 0; i < objects.Length; i++) {
				// Example with 3 objects at Time.time 12: t = 0.2. Object 1 has p = 1/3, so v is
				// about 0.533, its scale is about 0.667, and it sits about 53% of the way along
				// the line.
				float t = ( (Time.time/10) % 1);
			    float p = (1.0f*i)/objects.Length;
	 			float v = ((t+p) % 1);
                if (v < fadeInDuration)
                {
                    float value = v / fadeInDuration;
					
                    if(fadeInScale)
                    {
                        objects[i].transform.localScale = Vector3.Lerp(vZero, vOne, value);
                    }
                }
			 
                objects[i].transform.position = Vector3.Lerp(orgStartPostion, endPosition.position, v);
				
			}
		}
	}
}

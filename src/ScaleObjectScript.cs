using UnityEngine;

public class ScaleObjectScript : MonoBehaviour {

    BaseVisualizer baseVisualizer;
    Vector3 orgScale;
    float startTime;

    float preParamValue;

	// Use this for initialization
	void Start () {
        baseVisualizer = (BaseVisualizer)GetComponent(typeof(BaseVisualizer));

        orgScale = transform.localScale;
	}

    // Update is called once per frame
    void Update()
    {
       
        // preParamValue is stored halved, so it is compared with the halved param1.
        if (preParamValue != baseVisualizer.param1 * 0.5f)
        {
            preParamValue = baseVisualizer.param1 * 0.5f;
            startTime = Time.time;
        }

        if (preParamValue != 0) {

            // t reaches 1 after 0.2 seconds; until then the scale is orgScale multiplied by
            // (orgScale plus the offset).
            float t = (Time.time - startTime)*5;

            if (t <= 1)
            {
                transform.localScale = Vector3.Scale(orgScale, new Vector3(orgScale.x + preParamValue, orgScale.y + preParamValue, orgScale.z + preParamValue));
            } else {
                transform.localScale = orgScale;
            }

            
        } else {
            transform.localScale = orgScale;
        }
    }
}

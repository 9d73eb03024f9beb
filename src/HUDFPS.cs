using UnityEngine;

public class HUDFPS : MonoBehaviour {
	public float updateInterval = 0.5f;
	float accum = 0; // FPS accumulated over the interval
	int frames = 0; // Frames drawn over the interval
	float timeleft; // Left time for current interval
	TextMesh text;

	void Start()
	{
		text = GetComponent<TextMesh>();
		if(!text)
		{
			if(Debug.isDebugBuild) Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}
	
	void Update()
	{
		timeleft -= Time.deltaTime;
		// Adds timeScale/deltaTime each frame, so the shown rate is scaled by game speed, and a
		// frozen game reads 0.
		accum += Time.timeScale/Time.deltaTime;
		++frames;
		
		// Interval ended - update GUI text and start new interval
		if( timeleft <= 0.0 )
		{
			// display two fractional digits (f2 format)
			float fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			text.text = format;
			
			// Below 10 shows red, 10 to 29.99 shows yellow, and 30 or more shows green.
			if(fps < 10)
				text.color = Color.red;
			else 
				if(fps < 30)
					text.color = Color.yellow;
				else
					text.color = Color.green;
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}

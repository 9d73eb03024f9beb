/*
 * Each frame, projects the ping's world position into viewport space and, while it is off-screen,
 * shows an arrow at the nearest screen edge pointing toward it, hiding the arrow when the ping is
 * visible again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPingTracker : MonoBehaviour {
	
	public Transform ping;
	
	public RectTransform arrow;
	public GameObject text;
	
	public Camera cam;
	
	public Canvas canvas;

	private bool showing = false;
	
	private RectTransform parentTrans;
	private Vector2 parentSizeDelta;
	
	private Image arrowImage;
	
	// Use this for initialization
	void Start () 
	{
		arrowImage = arrow.GetComponent<Image>();
		parentTrans = transform.parent.GetComponent<RectTransform>();
		// Captured once in Start, so later resizes of the parent do not move the arrow.
		parentSizeDelta = parentTrans.sizeDelta;

		if(text != null)
		{
			text.SetActive(false);
		}
		
		arrowImage.enabled = false;
	}
	
	// Update is called once per frame
	void Update () 
	{		
		Vector2 viewPos = cam.WorldToViewportPoint(ping.position);
		
		// The axis with the larger offset from screen centre picks the edge. For (1.4, 0.8) the x
		// offset 0.9 beats 0.3, so the arrow goes on the right edge at 0.47 of the width and (0.8
		// − 0.5) of the height.
		if (Mathf.Abs(viewPos.y - 0.5f) < Mathf.Abs(viewPos.x - 0.5f))
		{
			if (viewPos.x > 1.0f)
			{
				arrow.eulerAngles = new Vector3(0, 0, 180);
				// Clamping to 0.03–0.97 keeps the arrow along the edge and out of the corners.
				Vector2 arrowPosition = new Vector2(0.47f * parentSizeDelta.x, (Mathf.Clamp(viewPos.y, 0.03f, 0.97f) - 0.5f) * parentSizeDelta.y);	
				arrow.anchoredPosition = arrowPosition;
				
				if (!showing)
				{
					Show();
				}
			}
			else if (viewPos.x < 0.0f)
			{
				arrow.eulerAngles = new Vector3(0, 0, 0);
				Vector2 arrowPosition = new Vector2(-0.47f * parentSizeDelta.x, (Mathf.Clamp(viewPos.y, 0.03f, 0.97f) - 0.5f) * parentSizeDelta.y);	
				arrow.anchoredPosition = arrowPosition;
				
				if (!showing)
				{
					Show();
				}
			}
			else
			{	
				// The showing flag means Show and Hide run only when the state actually changes.
				if (showing)
				{
					Hide();
				}
			}
		}
		else
		{
			if (viewPos.y > 1.0f)
			{
				arrow.eulerAngles = new Vector3(0, 0, 90);
				Vector2 arrowPosition = new Vector2((Mathf.Clamp(viewPos.x, 0.03f, 0.97f) - 0.5f) * parentSizeDelta.x, 0.47f * parentSizeDelta.y);	
				arrow.anchoredPosition = arrowPosition;
				
				if (!showing)
				{
					Show();
				}
			}
			else if (viewPos.y < 0.0f)
			{
				arrow.eulerAngles = new Vector3(0, 0, -90);
				Vector2 arrowPosition = new Vector2((Mathf.Clamp(viewPos.x, 0.03f, 0.97f) - 0.5f) * parentSizeDelta.x, -0.47f * parentSizeDelta.y);	
				arrow.anchoredPosition = arrowPosition;
				
				if (!showing)
				{
					Show();
				}
			}
			else
			{	
				if (showing)
				{
					Hide();
				}
			}
		}
	}
	
	private void Show()
	{
		arrowImage.enabled = true;
		
		if(text != null)
		{
			text.SetActive(true);
		}
		
		showing = true;
	}
	
	private void Hide()
	{
		arrowImage.enabled = false;		

		if (text != null)
		{
			text.SetActive(false);
		}
		
		showing = false;
	}
}

/*
 * Base class for popup windows. It holds the title and description text, the open scale and an int
 * PopupData, and forwards background and Facebook button clicks to their handlers unless
 * inDelayTime is set. Subclasses extend Awake, Initiate, ClearAllEvents and OnScaleChangeFinished
 * and call the base versions.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// PopUp windows should extend this class
/// </summary>
public class PopUpWindow : MonoBehaviour
{
	public delegate void PostMessage2Facebook(int data);
	
	public TextMesh title;
	public TextMesh description;

	public Button backgroundButton;
	public Button buttonPost2Facebook;

	/// <summary>
	/// Must be assigned before Awake runs. Awake destroys the Facebook button when this is null or
	/// the integration is off.
	/// </summary>
	public PostMessage2Facebook onPost2FacebookAction;

	/// <summary>
	/// Captured in Awake from the prefab's scale; PopUpSystem scales windows in from zero back to
	/// this value.
	/// </summary>
	private Vector3 initscale;
	private System.EventHandler backGroundButtonAction;
	
	protected bool inDelayTime = false;
	public bool InDelayTime
	{
		get
		{
			return inDelayTime;
		}
	}
	
	public int PopupData { get; set; }

	public Vector3 InitScale
	{
		get
		{
			return initscale;
		}
	}
	
	public virtual void Awake()
	{
		initscale = transform.localScale;
		if(backgroundButton)
		{
			// Subscribed only once, here; SetBackGroundButtonAction swaps the action it calls
			// later.
			backgroundButton.clicked += new System.EventHandler(OnBackGroundButtonPressed);
		}

		if(GConst.UseFacebookIntegration)
		{
			if(null != buttonPost2Facebook)
			{
				if(null != onPost2FacebookAction)
				{
					buttonPost2Facebook.clicked += new System.EventHandler(onPost2FacebookPressed);
				}
				else
				{
					Destroy(buttonPost2Facebook.gameObject);
				}
			}
		}
		else if(null != buttonPost2Facebook)
		{
			Destroy(buttonPost2Facebook.gameObject);		
		}
	}
	
	public virtual void Initiate()
	{
			}
	
	public void onPost2FacebookPressed(object semder, System.EventArgs args)
	{
		if(!inDelayTime && null != onPost2FacebookAction)
		{
			onPost2FacebookAction(PopupData);
		}
	}

	/// <summary>
	/// Has no effect when the window has no backgroundButton.
	/// </summary>
	public void SetBackGroundButtonAction(System.EventHandler action)
	{
		if(backgroundButton)
		{
			backGroundButtonAction = action;
		}
	}
	
	public void SetHideDelay(float delay)
	{
	
	}
	
	public void SetTitle(string title)
	{
		if(this.title)
		{
			this.title.SetText(title);
		}
	}
	
	public void SetMessage(string message)
	{
		
		if(description)
		{
			this.description.SetText(message);
		}
	}
	
	private void OnBackGroundButtonPressed(object sender, System.EventArgs args)
	{
		if(!inDelayTime && backGroundButtonAction != null)
		{
			backGroundButtonAction(sender, args);
		}	
	}

	public virtual void ClearAllEvents()
	{
		backGroundButtonAction = null;
		inDelayTime = false;
	}
	
	/// <summary>
	/// Called once the scale tween ends, so the click rectangles are computed at the final scale.
	/// </summary>
	public virtual void OnScaleChangeFinished(object sender, System.EventArgs args)
	{
		backgroundButton.ComputeRectangleBoundaries();
		if(null != buttonPost2Facebook)
		{
			buttonPost2Facebook.ComputeRectangleBoundaries();
		}
	}
	
	
	/// <summary>
	/// Sets inDelayTime for delay seconds of real time, which Time.timeScale does not affect, so
	/// the click handlers ignore input during that time.
	/// </summary>
	private IEnumerator DelayTimer(float delay)
	{
		inDelayTime = true;
		
		float lastTime = Time.realtimeSinceStartup;
		while (delay > Time.realtimeSinceStartup - lastTime)
			{
				yield return null;
			}
		inDelayTime = false;
	}
}

/*
 * Owns a portrait and a landscape chase camera and keeps exactly one of them active to match the
 * screen's current shape. It forwards targeting, screen-position and shake requests to whichever
 * camera is active. StartUp must run first: it creates both cameras as children, subscribes to the
 * "kShakeCamera" signal and picks the starting orientation. Update then re-checks the orientation
 * every frame. Shake requests arrive either as a direct StartShake call or as a comma-separated
 * signal string that OnShakeCamera parses.
 */
using UnityEngine;

public class CarCameraMgr : MonoBehaviour 
{	
	// Car Cameras
	public GameObject portraitChaseCameraPrefab;
	public GameObject landscapeChaseCameraPrefab;
	
	GameObject m_portraitChaseCamera;
	GameObject m_landscapeChaseCamera;

	/// <summary>
	/// Records which camera is active; GetCurrentChaseCamera and Update rely on it instead of
	/// querying the cameras themselves.
	/// </summary>
	bool m_isPortrait;
	
	#region LIFECYCLE
	void Awake()
	{
		
	}
	
	public void StartUp() 
	{
		m_portraitChaseCamera = Instantiate(portraitChaseCameraPrefab);
		m_landscapeChaseCamera = Instantiate(landscapeChaseCameraPrefab);

		m_portraitChaseCamera.transform.parent = gameObject.transform;
		m_landscapeChaseCamera.transform.parent = gameObject.transform;

		Echo.EchoSignalManager.Instance.SubscribeToSignal<string>("kShakeCamera", OnShakeCamera);

		if(Screen.height > Screen.width)
		{
			switchToPortrait();
		}
		else
		{
			switchToLandscape();
		}
		
	}


	void OnDestroy()
	{
		Echo.EchoSignalManager.Instance.UnsubscribeToSignal<string>("kShakeCamera", OnShakeCamera);
	}

	void switchToPortrait()
	{
		m_portraitChaseCamera.SetActive(true);
		m_landscapeChaseCamera.SetActive(false);
		m_isPortrait = true;
	}

	void switchToLandscape()
	{
		m_portraitChaseCamera.SetActive(false);
		m_landscapeChaseCamera.SetActive(true);
		m_isPortrait = false;
	}
	


	#endregion
	#region 
	// Update is called once per frame
	void Update() 
	{
		// A square screen matches neither branch, so whichever camera is active stays active.
		if(Screen.height > Screen.width)		// Check orientation and toggle camera prefabs to match orientation
		{
			if(!m_isPortrait)
				switchToPortrait();
		}
		else if(Screen.height < Screen.width)
		{
			if(m_isPortrait)
				switchToLandscape();
		}
	}

	/// <summary>
	/// Both cameras get the target, so a mid-run orientation switch keeps following the same
	/// object.
	/// </summary>
	public void SetTarget(GameObject _target)
	{
		m_portraitChaseCamera.GetComponent<Echo.CarChaseCamera>().SetTarget(_target);
		m_landscapeChaseCamera.GetComponent<Echo.CarChaseCamera>().SetTarget(_target);
	}

	public GameObject GetCurrentChaseCamera()
	{
		if(m_isPortrait)
			return m_portraitChaseCamera;
		else
			return m_landscapeChaseCamera;
	}	

	public Vector3 GetNormalizedScreenPosition(GameObject _obj)
	{
		Echo.CarChaseCamera chaseCam = GetCurrentChaseCamera().GetComponent<Echo.CarChaseCamera>();
		return chaseCam.GetObjectNormalizedScreenPosition(_obj);

	}

	public void StartShake(float shakeTime, float shakeMag, float shakePeriod, float shakeFadeOutTime)
	{
		Echo.CarChaseCamera chaseCam = GetCurrentChaseCamera().GetComponent<Echo.CarChaseCamera>();
		chaseCam.StartShake(shakeTime, shakeMag, shakePeriod, shakeFadeOutTime);
	}

	/// <summary>
	/// Fields are positional, so "2,0.5" gives time 2, magnitude 0.5, period 0.015 and fade 0. A
	/// field that is present but not parseable becomes 0 rather than its default, because
	/// float.TryParse writes 0 when it fails.
	/// </summary>
	public void OnShakeCamera(string args)
	{
		string[] parms = args.Split(',');
		float shakeTime = 1;
		if(parms.Length > 0)
			float.TryParse(parms[0], out shakeTime);
		
		float shakeMag=0.25f;
		if(parms.Length > 1)
			float.TryParse(parms[1], out shakeMag);
		
		float shakePeriod = 0.015f;
		if(parms.Length > 2)
			float.TryParse(parms[2], out shakePeriod);
		
		float shakeFadeOutTime = 0f;
		if(parms.Length > 3)
			float.TryParse(parms[3], out shakeFadeOutTime);	
		
		StartShake(shakeTime,shakeMag,shakePeriod, shakeFadeOutTime);
	}
		
	#endregion

}

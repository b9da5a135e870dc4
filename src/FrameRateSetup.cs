/*
 * Applies the inspector frame rate at start; two methods switch it to 30 or 60.
 */
using UnityEngine;

public class FrameRateSetup : MonoBehaviour 
{
    public int FrameRate;

    void Start () 
    {
		Application.targetFrameRate = FrameRate;
    }

    public void SetFrameRate30()
	{
		Application.targetFrameRate = 30;
	}

	public void SetFrameRate60()
	{
		Application.targetFrameRate = 60;
	}
}

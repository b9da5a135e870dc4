using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On a social car: each time FacebookManager shows the car, it asks for a friend's picture on the
/// car's image.
/// </summary>
public class SocialCarProfilePic : MonoBehaviour
{
	public FacebookManager Facebook;
	public Image ProfilePic;
	public int CarIndex;

	void OnEnable()
	{
		Facebook.ChangeProfilePic(ProfilePic, CarIndex);
	}
}

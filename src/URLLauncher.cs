/*
 * Passes a given URL to XPromoPlugin.OpenURL for opening.
 */
using UnityEngine;

public class URLLauncher : MonoBehaviour
{
	public void OpenLink( string url )
    {
        XPromoPlugin.OpenURL(url);
    }
}

// Stand-in for the AdMob ad plug-in: no ad server is reached; each call prints what it does.
using UnityEngine;

public class AdmobManager : MonoBehaviour
{
    public void ShowInterstitial()
    {
        Debug.Log("Ads: interstitial shown");
    }

    public void LoadInterstitial(bool show)
    {
        Debug.Log("Ads: next interstitial requested");
    }
}

/// <summary>The interstitial component that Move finds by name; it does nothing here.</summary>
public class AdmobVNTIS_Interstitial : MonoBehaviour
{
}

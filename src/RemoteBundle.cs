/*
 * Downloads an asset bundle, or takes it from the cache, using a URL built from a base URL, the
 * app version, the platform name and the bundle name, with data.version as the cache version. A
 * bundle that lacks any required asset is unloaded and dropped. An accepted bundle is stored in
 * bundle and reported through IsAvailable, which has no value until then. Download errors are only
 * logged.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using System;

public class RemoteBundle
{
    public RemoteBundleData data;
    public ReadOnlyReactiveProperty<bool> IsAvailable;
    public AssetBundle bundle;
    public Subject<bool> _available = new Subject<bool>();

    public RemoteBundle(RemoteBundleData data, bool fetchImmediately = true)
    {
        this.data = data;
        this.IsAvailable = _available.ToReadOnlyReactiveProperty();
        if(fetchImmediately) this.Fetch();
    }

    /// <summary>
    /// A slash is added only when it is missing, so base "cdn" or "cdn/" with version 1.2 on
    /// Android and bundle ui both give cdn/1.2/Android/ui.
    /// </summary>
    public static string toUrl (string baseUrl, string bundleName) {
        string url = baseUrl;
        if (!baseUrl.EndsWith("/"))
            url += "/";
        url += Application.version;
        url += "/";
        url += GetPlatformName();
        url += "/";
        url += bundleName;
        return url;
    }
    public string url() {
        var baseUrl = data.baseUrl;
        return RemoteBundle.toUrl(baseUrl, data.bundleName);
    }

    public void Fetch()
    {
        // IsAvailable only ever receives true; a rejected bundle or a failed load emits nothing.
        ObservableWWW.LoadFromCacheOrDownload(url(), data.version).Where(isValid)
            .Subscribe(ab =>
            {
                bundle = ab;
                _available.OnNext(true);
            }, e => Debuggable.debug(this,  "Unable to load remote resource: " + url()));
    }

    private bool isValid(AssetBundle ab)
    {
        // An empty requiredAssets list accepts any bundle; a rejected bundle is unloaded.
        var valid = data.requiredAssets.All(ab.Contains);
        if (!valid) ab.Unload(true);
        return valid;
    }

    public static string GetPlatformName()
    {
        return GetPlatformForAssetBundles(Application.platform);
    }

    private static string GetPlatformForAssetBundles(RuntimePlatform platform)
    {
        switch (platform)
        {
            case RuntimePlatform.Android:
                return "Android";
            case RuntimePlatform.IPhonePlayer:
                return "iOS";
            case RuntimePlatform.tvOS:
                return "tvOS";
            case RuntimePlatform.WebGLPlayer:
                return "WebGL";
            case RuntimePlatform.WindowsPlayer:
                return "Windows";
            case RuntimePlatform.OSXPlayer:
                return "OSX";
            // Platforms not listed here, such as the editors, map to null.
            default:
                return null;
        }
    }
}

/*
 * Opens a partner app if it is installed, and otherwise opens the cross-promo menu.
 */
using System;
using Zenject;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class XPromoButton : MonoBehaviour {

    [Inject]
    XPromoService xPromoService;

    [Tooltip("Either \'FA\', \'BA\', \'CA\' or \'SA\'")]
    [SerializeField]
    string m_xpromoApp;

    [SerializeField]
    string m_xpromoCampaign;

    [Inject] UIState uiState;

    bool m_isInstalled = false;

    void Start() {
        // Checks installation once at start and again on each pause change, so a player who
        // returns after installing the app sees it counted.
        UniRx.Observable.EveryApplicationPause()
            .StartWith(false)
            .Subscribe(_ => {
            m_isInstalled = XPromoPlugin.checkForExternalApp(m_xpromoApp);
        }).AddTo(this);
    }

    void show(bool show) {
        this.gameObject.SetActive(show);
    }

    public void OnButton() {
        if (this.m_isInstalled) {
            // Advances the service's app before leaving for the installed app.
            xPromoService.SetNextXPromoApp();
            XPromoPlugin.openAppOnDevice(this.m_xpromoApp, this.m_xpromoCampaign);
        } else {
            this.uiState.MenuOpen.Value = Menu.CrossPromo;
        }
    }

}

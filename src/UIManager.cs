/*
 * Loads the coin count from PlayerPrefs at Awake and shows it, publishes itself through the static
 * instance, and reports whether the pointer is over UI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public int currency;
    public Text currencyText;

    private void Awake()
    {
        instance = this;
        // A missing Currency key reads as 0, so a first run starts with no coins; currencyText
        // must already be set.
        currency = PlayerPrefs.GetInt("Currency");
        currencyText.text = currency.ToString();
    }

    public bool IsPointerOverUIObject()
    {
        return EventSystem.current.IsPointerOverGameObject();
    }

    public void NoAdsButton()
    {
        PlayerPrefs.SetInt("No Ads", 1);
        PlayerPrefs.Save();
    }
}

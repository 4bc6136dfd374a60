/*
 * SetPackageAppearance copies each field of a PackageVisualContent onto the card's image and
 * texts. It then hands the buy action and loading screen to the card's PaywallClickAction, whose
 * OnClick uses them later. The price arrives as ready text, and nothing here asks the store.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A sub-package card on the paywall: shows a package's picture, texts and price and sets up its
/// buy button.
/// </summary>
public class Package_Appearance : MonoBehaviour
{
    [SerializeField] private Image visualContent;
    [SerializeField] private Text title;
    [SerializeField] private Text buttonText;
    [SerializeField] private Text subtitle;
    [SerializeField] private Text priceValue;
    [SerializeField] private PaywallClickAction clickAction;

    public void SetPackageAppearance(PackageVisualContent content)
    {
        visualContent.sprite = content._pkg_visualContent;
        title.text = content._pkg_title;
        buttonText.text = content._pkg_buttonText;
        subtitle.text = content._pkg_subtitle;
        priceValue.text = content._pkg_priceValue;
        // This replaces the action and loading screen set in the inspector.
        clickAction.SetAction(content._pkg_clickAction, content.loadingScreen);
    }

    /// <summary>
    /// A plain data holder filled by whoever builds the card, with each field read once by
    /// SetPackageAppearance.
    /// </summary>
    public class PackageVisualContent
    {
        public Sprite _pkg_visualContent;
        public string _pkg_title;
        public string _pkg_buttonText;
        public string _pkg_subtitle;
        public string _pkg_priceValue;
        public PaywallClickAction.IAPButtonActions _pkg_clickAction;
        public IAPLoadingScreen loadingScreen;
    }
}

/*
 * Fills a label with two localized lines: the bundle version, then the web service address with
 * its scheme prefix and a fixed trailing path removed. The text is rebuilt each time the object is
 * enabled.
 */
using System;
using UnityEngine;

class HelpSupportDisplay : MonoBehaviour
{

    public UILabel Label;

    [SerializeField]
    private string VersionLocalizationKey;

    [SerializeField]
    private string ServerAddressLocalizationKey;

    private void Awake()
    {
        // Falls back to a UILabel on the same object when none is assigned in the inspector.
        if (this.Label == null)
        {
            this.Label = this.GetComponent<UILabel>();
        }
    }

    private void OnEnable()
    {
        if (this.Label != null)
        {
            string url = WebServiceRequest2.url;
            // The https prefix is 8 characters and http is 7. The suffix removal also cuts 8
            // characters, the length of the path it compares against.
            if (url.StartsWith("https://"))
            {
                url = url.Remove(0, 8);
            }
            if (url.StartsWith("http://"))
            {
                url = url.Remove(0, 7);
            }
            if (url.EndsWith("/zalvora"))
            {
                url = url.Remove(url.Length - 8, 8);
            }

            this.Label.text = String.Format("{0} {1}\n{2} {3}", Localization.Get(this.VersionLocalizationKey),
                                                                                  XCode.GetBundleVersion(),
                                                                                  Localization.Get(this.ServerAddressLocalizationKey),
                                                                                  url);
        }
    }
}

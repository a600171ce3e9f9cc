using UnityEngine;

/// <summary>
/// Attach this script to any object to be able to select the specified language.
/// </summary>

[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
    UIPopupList mList;

    void Start()
    {
        mList = GetComponent<UIPopupList>();

        if (Localization.knownLanguages != null)
        {
            mList.items.Clear();

            // The popup's items are replaced only when the language list exists; otherwise its
            // existing items stay.
            for (int i = 0, imax = Localization.knownLanguages.Length; i < imax; ++i)
                mList.items.Add(Localization.knownLanguages[i]);

            // Set after the list is filled so the current language matches an entry.
            mList.value = Localization.language;
        }

        EventDelegate.Add(mList.onChange, OnChange);
    }

    void OnChange()
    {
        // UIPopupList.current refers to the popup raising this change.
        Localization.language = UIPopupList.current.value;
    }
}

using UnityEngine;


[RequireComponent(typeof(UIPopupList))]
[AddComponentMenu("NGUI/Interaction/Language Selection")]
public class LanguageSelection : MonoBehaviour
{
	UIPopupList mList;
	
	void Start ()
	{
		mList = GetComponent<UIPopupList>();
		UpdateList();
		// Hooked after filling the list so setting the initial selection does not call back.
		mList.eventReceiver = gameObject;
		mList.functionName = "OnLanguageSelection";
	}
	
	
	void UpdateList ()
	{
		// If we have a valid localization object, extract the keys and put them in the list
		if (Localization.instance != null && Localization.instance.languages != null)
		{
			// Clear the dictionary of all previous values
			mList.items.Clear();
	
			// Extract all keys and add them to the list
			for (int i = 0, imax = Localization.instance.languages.Length; i < imax; ++i)
			{
				TextAsset ta = Localization.instance.languages[i];
				// Empty slots are skipped; entries use the asset name as the language name.
				if (ta != null) mList.items.Add(ta.name);
			}
			
			mList.selection = Localization.instance.currentLanguage;
		}
	}
	
	/// <summary>
	/// Invoked by name through functionName, so renaming breaks selection.
	/// </summary>
	void OnLanguageSelection (string language)
	{
		if (Localization.instance != null)
			Localization.instance.currentLanguage = language;
	}
}

/*
 * Maps device information onto small enums and strings used for choosing a language and for server
 * posts.
 */
using UnityEngine;

public class SystemInfoUnity {

	public enum Language {
		Japanese,
		English,
		French,
		German
	}

	public enum Platform {
		Unknown,
		iOS,
		Google,
		Amazon
	}

	public static Platform get_platform() {

		string device = SystemInfo.deviceModel;
		string system = SystemInfo.operatingSystem;
		// Any OS string containing Android gives Google and everything else gives iOS; Unknown and
		// Amazon are never returned here.
		if (system.Contains("Android")) {
			return Platform.Google;
		}
		
		return Platform.iOS;	
	}

	// Get the language set on device
	public static Language get_language() {	

		// Other device languages, such as Spanish, fall back to English.
		switch (Application.systemLanguage) {
		case SystemLanguage.Japanese:
			return Language.Japanese;
		case SystemLanguage.English:
			return Language.English;
		case SystemLanguage.French:
			return Language.French;
		case SystemLanguage.German:
			return Language.German;
		default:
			break;
		}
		return Language.English;		
	}

	public static string get_device() {
		return SystemInfo.deviceModel;
	}

	public static string get_os() {
		return SystemInfo.operatingSystem;
	}
}

/*
 * MonoBehaviour that boots the framework. Awake installs a certificate check, starts the time and
 * encryption singletons and then calls OnAwake. OnAwake registers the default panels, a Flick
 * action, the state manager, the atlas, the shader and the localizer. After that, Update drives
 * touch input, the time manager and the state manager once per frame, in that order.
 */
using UnityEngine;
using System;
#pragma warning disable 0414
#pragma warning disable 0162

using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

public class PMBackboneBase : MonoBehaviour {

	public UIAtlas atlas;
	public UIFont font_Japanese;
	public UIFont font_Latin;
	public Shader shader;

	public void install_default_panels() {
		PMManager.get_instance().add_pm_json("Panels/pm_feedback_send_message");
		PMManager.get_instance().add_pm_json("Panels/pm_feedback_thankyou");
		PMManager.get_instance().add_pm_json("Panels/pm_notification_list");
		PMManager.get_instance().add_pm_json("Panels/pm_notification_show_message");

		PMManager.get_instance().add_pm_json("Panels/pm_about");
		PMManager.get_instance().add_pm_json("Panels/pm_settings");
	}
	private void Awake() {
		// The lambda is appended to any existing callback, and for a multicast delegate the last
		// result counts, so a certificate passes only when there are no policy errors.
		ServicePointManager.ServerCertificateValidationCallback = (RemoteCertificateValidationCallback) Delegate.Combine(ServicePointManager.ServerCertificateValidationCallback, (RemoteCertificateValidationCallback) ((object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors policy_errors) =>
		{
			return policy_errors == SslPolicyErrors.None;
		}));

		TimeManager.get_instance ().start ();
		TimeManager.get_instance ().update ();
		encrypt_manager.get_instance ();
		OnAwake ();	
	}
	
	private void Update() {
		TouchSystem.Instance().Execute();
		TimeManager.get_instance ().update ();
		TimeManager.get_instance ().execute ();
		Backbone.StateManager.get_instance ().execute ();
	}
	
	/// <summary>
	/// Virtual, so a subclass override replaces all of this setup unless it calls the base method.
	/// </summary>
	public virtual void OnAwake() {	
		install_default_panels();
		initialize_touch();
		Backbone.StateManager.get_instance().init();
		PMManager.get_instance().set_atlas(atlas);
		PMManager.get_instance().set_shader(shader);

		initialize_localizer();

		// panelをすべて破壊.初期化します。
		if (application.initialize_all_panels_at_launch) {
			PMManager.get_instance().initialize_pm_panels();	
		}	
	}
	
	
	public void initialize_touch() {
		Flick flick = new Flick();
		TouchSystem.Instance ().AddAction (flick);
	}
		
	// 多言語をサポートしている仕様なので、それを初期化している
	public void initialize_localizer () {
		Debug.Log ("initialize_localizer");
		LocalizerNGUI localizer = LocalizerNGUI.get_instance ();
		
		// application.cs に指定されている言語のリソースに対して追加する
		foreach (string lang in application.supported_languages) {
			localizer.add_dictionary_from_resources (lang, "PMDictionary/");
			localizer.add_dictionary_from_resources (lang, "Dictionary/");
			localizer.add_dictionary_from_resources (lang, "Levels/");
			
			// フォントの指定
			if (lang == "Japanese") {
				localizer.add_font(lang, font_Japanese);				
			} else {
				localizer.add_font(lang, font_Latin);								
			}
		}

		// 言語デフォルト処理:
		string initial_language = SystemInfoUnity.get_language ().ToString();
		
		// Device language names come from the SystemInfoUnity enum, for example French; if that
		// name is unsupported, English is used when listed, otherwise the first supported entry.
		if (application.supported_languages.Contains(initial_language)) {
			localizer.set_language_code (initial_language);
		} else {
			if (application.supported_languages.Contains("English")) {
				localizer.set_language_code ("English");
			} else {
				localizer.set_language_code (application.supported_languages[0]);
			}
		}

		// アプリケーションレイヤで言語が固定される場合。
		// 上記処理がデフォルトですが、固定となるケースを気持ち実装しておきました。
		if (application.force_language_code != string.Empty) {
			localizer.set_language_code (application.force_language_code);
		}

		Debug.Log ("initialize_localizer completed");
	}
}

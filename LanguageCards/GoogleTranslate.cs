using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Web;

using System.Web.Script.Serialization;
using LanguageCards.Translation;

namespace LanguageCards {
	/// <summary>
	/// Defines a service that performs automated translation via Google's v1 AJAX API.
	/// </summary>
	public class GoogleTranslate : ITranslationService {
		/// <summary>
		/// Creates a translation service that leverages the specified referrer and API key.
		/// </summary>
		public GoogleTranslate(string referrer, string key) {
			this.Referrer = referrer;
			this.Key = key;
		}

		private readonly JavaScriptSerializer serializer = new JavaScriptSerializer();

		/// <summary>
		/// Gets the referrer name for the Google Translate request.
		/// </summary>
		public string Referrer {
			get;
			private set;
		}

		/// <summary>
		/// Gets the key for the Google Translate request.
		/// </summary>
		public string Key {
			get;
			private set;
		}

		static GoogleTranslate() {
			CompatibleLanguageMappings = new Dictionary<string, string>();
			CompatibleLanguageMappings.Add("zh-CHS", "zh-CN");
			CompatibleLanguageMappings.Add("zh-CHT", "zh-TW");
			CompatibleLanguageMappings.Add("pt", "pt-PT");
		}

		private class GoogleAjaxResponse<T> {
			public T responseData = default(T);
		}

		private class TranslationResponse {
			public string translatedText = string.Empty;
			public object responseDetails;
			public HttpStatusCode responseStatus = HttpStatusCode.OK;
		}
		
		private string TranslateText(string inputText, string fromLanguage, string toLanguage, string referrer, string key) {
			string request =
				string.Format("{0}?v=1.0&q={1}&langpair={2}|{3}",
				Properties.Settings.Default.GoogleTranslateUrl,
				HttpUtility.UrlEncode(inputText),
				fromLanguage.ToLowerInvariant(),
				toLanguage.ToLowerInvariant()
			);

			var webReq = (HttpWebRequest)WebRequest.Create(request);
			webReq.Referer = referrer;
			var webResp = (HttpWebResponse)webReq.GetResponse();

			string responseJson = new System.IO.StreamReader(webResp.GetResponseStream()).ReadToEnd();
			webResp.Close();

			var data = serializer.Deserialize<GoogleAjaxResponse<TranslationResponse>>(responseJson);
			if (data != null && data.responseData != null && data.responseData.responseStatus == HttpStatusCode.OK) {
				return data.responseData.translatedText;
			}
			else {
				// return empty string
				return string.Empty;
			}
		}

		// note that you can't compare two Cultures: http://msdn.microsoft.com/en-us/library/e2wt76x1.aspx
		private static readonly Dictionary<string, string> CompatibleLanguageMappings;

		/// <summary>
		/// Translates an input text to the specified language from the specified language.
		/// 
		/// Note that translations between languages can be limited. You may not receive translations
		/// for some language pairs.
		/// 
		/// Uses Google's AJAX Language API for translation.  No API key needed.
		/// </summary>
		/// <param name="inputText">Text to translate.</param>
		/// <param name="fromLanguage">The source language to translate from.</param>
		/// <param name="toLanguage">The destination language to translate to.</param>
		public string Translate(string inputText, CultureInfo fromLanguage, CultureInfo toLanguage) {
			if (fromLanguage == null) {
				throw new ArgumentNullException("fromLanguage");
			}
			if (toLanguage == null) {
				throw new ArgumentNullException("toLanguage");
			}
			var from = GetCompatibleLanguageName(fromLanguage);
			var to = GetCompatibleLanguageName(toLanguage);
			return TranslateText(inputText: inputText, fromLanguage: from, toLanguage: to, referrer: Referrer, key: Key);
		}

		/// <summary>
		/// Obtains the name of the language which is actually understood by GoogleTranslate. 
		/// If such a compatible language is not known, the ISO name of the specified language will be reported.
		/// </summary>
		private static string GetCompatibleLanguageName(CultureInfo language) {
			string name;
			// If this language has a special GoogleTranslate-recognized name, return it here
			if (CompatibleLanguageMappings.ContainsKey(language.Name)) {
				name = CompatibleLanguageMappings[language.Name];
			}
			else {
				name = language.TwoLetterISOLanguageName;
			}
			return name;
		}
	}
}

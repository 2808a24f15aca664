/*
 * Holds the current language code and the ResourceManager behind string lookups. ClearText must
 * run first: it reads the user's language mode, sets the thread cultures and builds the
 * ResourceManager that FormatText and TrimText use. ResetText and FlushText each save a mode
 * through the host and call ClearText again, and they do nothing when that language is already
 * current.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace valtara.Business.LocalizedString;

/// <summary>
/// 언어 관리
/// </summary>
sealed class LanguageManager: ITextHandler {
    string m_CurrentLanguage;
    ResourceManager m_ResourceManager;

    public LanguageManager() { }

    public void ClearText() //기본 언어 설정
    {
        int languageMode = ServiceRegistry.GetHostProvider().GetCurrentUser().LanguageMode;
        // Mode 0 picks the first language code, and any other value picks the second.
        m_CurrentLanguage = languageMode == 0 ? "Uha9BAs1E7fdS5gs" : "Uha9BAs1ELXId4IQ";

        Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(m_CurrentLanguage);
        Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(m_CurrentLanguage);
        // The base name joins the namespace, a fixed string and the language code, so each
        // language loads its own resources.
        m_ResourceManager = new ResourceManager(this.GetType().Namespace + "y2oCG9PDfJ539z0=" + m_CurrentLanguage, Assembly.GetExecutingAssembly());
    }

    /// <summary>
    /// 문자열 키값으로 해당 언어 문자열 조회
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    public string FormatText(string key) {
        if(key == null) {
            return string.Empty;
        }

        string localizedString = m_ResourceManager.GetString(key);
        // A key with no entry comes back unchanged rather than as null.
        return localizedString ?? key;
    }

    public string TrimText(string value) {
        if(value == null) {
            return string.Empty;
        }

        // Reverse lookup: finds the first entry in the current culture's resource set whose value
        // equals the given text and returns its key. If nothing matches, it returns the text
        // itself.
        DictionaryEntry item = m_ResourceManager.GetResourceSet(Thread.CurrentThread.CurrentCulture, createIfNotExists: true, tryParents: true).OfType<DictionaryEntry>().FirstOrDefault((DictionaryEntry entry) => entry.Value.Equals(value));
        return item.Key != null ? item.Key.ToString() : value;
    }

    /// <summary>
    /// 한글로 변경
    /// </summary>
    public void ResetText() {
        if(!m_CurrentLanguage.Equals("Uha9BAs1E7fdS5gs")) {
            //set DB
            SetLanguageMode("Y2oJDcjae72M", "Uha9BAs1E7fdS5gs");
            ClearText();
        }
    }

    /// <summary>
    /// 영어로 변경
    /// </summary>
    public void FlushText() {
        if(!m_CurrentLanguage.Equals("Uha9BAs1ELXId4IQ")) {
            //set DB
            SetLanguageMode("Y2oJDcjae72M", "Uha9BAs1ELXId4IQ");
            ClearText();
        }
    }

    /// <summary>
    /// language mode별 헤더 쿠키 세팅
    /// </summary>
    /// <param name="header"></param>
    /// <param name="mode"></param>
    private void SetLanguageMode(string header, string mode) {
        IAsyncOperations instance = ServiceRegistry.GetHostProvider();
        int languageMode = mode == "Uha9BAs1E7fdS5gs" ? 0 : 1;
        instance.SetLanguageModeAsync(languageMode);
    }
}

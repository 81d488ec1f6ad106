/*
 * Caches translations and languages in static lists and turns translation codes into text for a
 * language. LoadTranslations pulls both sets from the server through SyncJob and saves any
 * non-empty result to the local database. It then reloads both lists from that database, so the
 * stored copy is still used when the server returns nothing. Until the lists are filled, Translate
 * returns generated placeholder strings.
 */
using BrareMex.NetStd.Lockers.MobileApp.Jobs;
using BrareMex.NetStd.Lockers.PersistenceMobile.Core;
using BrareMex.NetStd.Lockers.PersistenceMobile.Job;

namespace BrareMex.NetStd.Lockers.MobileApp.Factories;

public class TranslationFactory
{
    /// <summary>
    /// Created on the first access of DatabaseJob and reused afterwards.
    /// </summary>
    private static DatabaseJob _databaseJob = null;
    public static DatabaseJob DatabaseJob
    {
        get
        {
            if (_databaseJob == null)
            {
                _databaseJob = new DatabaseJob();
            }
            return _databaseJob;
        }
    }

    private static List<Translation> translations = new();
    private static List<Language> languages = new();

    public static List<Language> GetLanguages()
    {
        return languages;
    }

    public static async Task LoadTranslations(bool force = false)
    {
        // Runs only when force is set or translations is null; the field starts as an empty list.
        if (translations == null || force)
        {
            var updatedTranslations = await new SyncJob().Get<Translation>(nameof(Translation), "Find");
            var updatedLanguages = await new SyncJob().Get<Language>(nameof(Language), "Find");

            if (updatedTranslations is not null && updatedTranslations.Count > 0)
            {
                DatabaseJob.Save(updatedTranslations);
            }
            translations = await DatabaseJob.Find<Translation>();

            if (updatedLanguages is not null && updatedLanguages.Count > 0)
            {
                DatabaseJob.Save(updatedLanguages);
            }
            languages = await DatabaseJob.Find<Language>();
        }
    }

    public static bool DatasExist
    {
        get
        {
            return translations != null && translations.Count > 0;
        }
    }

    /// <summary>
    /// Collects the code of every cached translation across all languages, so a code present in
    /// several languages appears once per language.
    /// </summary>
    public static List<string> GetTranslationCodes()
    {
        var ret = new List<string>();
        translations.ForEach(translation =>
        {
            ret.Add(translation.Code);
        });
        return ret;
    }

    public static string Translate(string translationCode)
    {
        var languageRef = UserFactory.GetLanguageId();
        if (string.IsNullOrEmpty(translationCode)) return string.Empty;
        // The language is matched by Id or by case-insensitive Code. Failing that, the default
        // session language is compared with lowercased codes. If neither is found, the code comes
        // back prefixed with bee_.
        Language language = languages.FirstOrDefault(d => d.Id == languageRef || d.Code.ToLower() == languageRef.ToLower());
        if (string.IsNullOrEmpty(language?.Id))
        {
            language = languages.FirstOrDefault(d => d.Code.ToLower() == Constants.DefaultLanguageSession);
            if (string.IsNullOrEmpty(language?.Id))
            {
                return "bee_" + translationCode;
            }
        }
        var text = translations?.FirstOrDefault(t => t.LanguageId == language.Id && t.Code.ToLower() == translationCode.ToLower())?.TranslationText;
        // Missing text falls back to the language code and the translation code joined by an
        // underscore and lowercased, so EN and Save give en_save.
        if (string.IsNullOrEmpty(text))
        {
            text = $"{language.Code}_{translationCode}".ToLower();
        }
        return text;
    }

    /// <summary>
    /// Resolves text the same way as the overload above, but for an explicit language Id or code
    /// instead of the current user's.
    /// </summary>
    public static string Translate(string languageId, string translationCode)
    {
        if (string.IsNullOrEmpty(translationCode)) return string.Empty;
        Language language = languages.FirstOrDefault(d => d.Id == languageId || d.Code.ToLower() == languageId.ToLower());
        if (string.IsNullOrEmpty(language?.Id))
        {
            language = languages.FirstOrDefault(d => d.Code.ToLower() == Constants.DefaultLanguageSession);
            if (string.IsNullOrEmpty(language?.Id))
            {
                return "bee_" + translationCode;
            }
        }
        var text = translations?.FirstOrDefault(t => t.LanguageId == language.Id && t.Code.ToLower() == translationCode.ToLower())?.TranslationText;
        if (string.IsNullOrEmpty(text))
        {
            text = $"{language.Code}_{translationCode}".ToLower();
        }
        return text;
    }
}

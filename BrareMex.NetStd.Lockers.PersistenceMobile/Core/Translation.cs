/*
 * Holds one translated text, tied to a language id, a code and a group code.
 */
namespace BrareMex.NetStd.Lockers.PersistenceMobile.Core
{
    public class Translation
    {
        public virtual string LanguageId { get; set; }
        public virtual string Code { get; set; }
        public virtual string TranslationText { get; set; }
        public virtual string TranslationGroupCode { get; set; }
    }
}

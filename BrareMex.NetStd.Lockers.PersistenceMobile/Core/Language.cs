/*
 * Holds a language record with an identifier, display name and code.
 */
namespace BrareMex.NetStd.Lockers.PersistenceMobile.Core
{
    public class Language
    {
        public virtual string Id { get; set; }

        public virtual string Name { get; set; }
        public virtual string Code { get; set; }
    }
}

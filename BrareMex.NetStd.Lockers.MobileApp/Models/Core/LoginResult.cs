/*
 * Holds a single login key string, set after construction.
 */
namespace BrareMex.NetStd.Lockers.MobileApp.Models.Core
{
    public class LoginResult
    {
        /// <summary>
        /// Virtual, so derived classes can override how it is stored.
        /// </summary>
        public virtual string LoginKey { get; set; }
        public LoginResult() { }
    }
}

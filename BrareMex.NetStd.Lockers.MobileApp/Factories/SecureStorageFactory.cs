/*
 * Thin static wrappers over Xamarin.Essentials SecureStorage that read and write string values by
 * key, with a boolean pair stored as text.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BrareMex.NetStd.Lockers.MobileApp.Factories;

public class SecureStorageFactory
{
    public static async Task<string?> Get(string key)
    {
        return await SecureStorage.GetAsync(key);
    }
    
    public static async Task<bool> GetBool(string key)
    {
        // A missing or unparsable value gives false; a value written by the bool Set overload
        // parses back, because bool.TryParse ignores case.
        if (bool.TryParse(await Get(key), out bool result))
        {
            return result;
        }
        
        return false;
    }
   
    public static async Task Set(string key, string value)
    {
        await SecureStorage.SetAsync(key, value);
    }
    
    public static async Task Set(string key, bool value)
    {
        await SecureStorage.SetAsync(key, value.ToString());
    }
}

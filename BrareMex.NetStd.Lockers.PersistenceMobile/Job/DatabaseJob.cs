/*
 * Stores lists of objects as JSON, one file per type in the user's documents folder, named after
 * the type's short name. The constructor ensures the Translation and Language files exist,
 * creating empty ones if needed. Save replaces a type's whole file with the serialized list, and
 * Find reads it back.
 */
using BrareMex.NetStd.Lockers.PersistenceMobile.Core;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace BrareMex.NetStd.Lockers.PersistenceMobile.Job
{
    public class DatabaseJob
    {
        public DatabaseJob()
        {
            CreateTable(typeof(Translation));
            CreateTable(typeof(Language));
        }

        void CreateTable(Type type)
        {
            var path = GetFilePath(type);
            // Disposing closes the handle File.Create opens, so later writes to the file are not
            // blocked.
            if(!File.Exists(path))
                File.Create(path).Dispose();
        }

        /// <summary>
        /// Written before it returns, so a Find issued right after Save reads the new file.
        /// </summary>
        public void Save<T>(List<T> datas)
        {
            File.WriteAllText(GetFilePath(typeof(T)), JsonConvert.SerializeObject(datas));
        }

        public async Task<List<T>> Find<T>() where T: new() 
        {
            var path = GetFilePath(typeof(T));
            if (File.Exists(path))
            {
                try
                {
                    return JsonConvert.DeserializeObject<List<T>>(await File.ReadAllTextAsync(path));
                }
                catch
                {
                    // A read or parse failure returns null, just as a missing file does, so
                    // callers cannot tell them apart.
                    return null; 
                }
            }
            return null;
        }

        private string GetFilePath(Type type) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), $"{type.Name}.json");
    }
}
